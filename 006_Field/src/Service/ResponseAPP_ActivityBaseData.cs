/*
 * Wraps an APP_ActivityBaseData result from a remote call with its outcome code, content hash,
 * time stamp and message. The members are independent get/set properties with no logic.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ActivityBaseData : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ActivityBaseData valueField;
		
		private string contentHashField;
		
		private System.DateTime timeStampField;
		
		private string messageField;
		
		/// <summary>
		/// Marked optional. When not supplied it keeps the enum's zero value, which this class does
		/// not interpret.
		/// </summary>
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
		/// The payload is the one member without the optional marking. It is held by reference and
		/// is null until assigned.
		/// </summary>
		public APP_ActivityBaseData Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
		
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
