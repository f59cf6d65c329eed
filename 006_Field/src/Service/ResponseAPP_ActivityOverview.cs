/*
 * A response wrapper for an APP_ActivityOverview value. It stores the result code, payload,
 * content hash, time stamp and message as plain properties.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ActivityOverview : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ActivityOverview valueField;
		
		private string contentHashField;
		
		private System.DateTime timeStampField;
		
		private string messageField;
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public RemoteResponseExecutionResultEnum Result {
			get {
				return this.resultField;
			}
			set {
				this.resultField = value;
			}
		}
		
		/// <summary>
		/// Holds the overview object by reference, so edits made through it are seen by every
		/// holder of this wrapper.
		/// </summary>
		public APP_ActivityOverview Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
		
		/// <summary>
		/// The hash is stored as an opaque string. This class neither computes it nor checks it
		/// against Value.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public string ContentHash {
			get {
				return this.contentHashField;
			}
			set {
				this.contentHashField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		/// <summary>
		/// Stays null when no message is supplied.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public string Message {
			get {
				return this.messageField;
			}
			set {
				this.messageField = value;
			}
		}
	}
}
