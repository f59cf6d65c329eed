/*
 * Wraps an APP_ChecklistConfiguration payload with the call's result code, content hash, time
 * stamp and message as independent properties.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Matches RemoteResponse's structure plus a Value but is not a subclass of it, so shared
	/// handling has to go through the individual properties.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ChecklistConfiguration : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ChecklistConfiguration valueField;
		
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
		/// Null until assigned. Whether Value is filled is not tied to Result anywhere in this
		/// class.
		/// </summary>
		public APP_ChecklistConfiguration Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
		
		/// <summary>
		/// The hash text is kept unchanged, and this class never derives it.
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
