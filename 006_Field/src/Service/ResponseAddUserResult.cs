/*
 * Wraps an APP_GroupAddUserResult from a remote call with the call's result code, content hash,
 * time stamp and message.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Named ResponseAddUserResult but typed on APP_GroupAddUserResult for its Value. Otherwise its
	/// members match the ResponseAPP_ classes.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAddUserResult : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_GroupAddUserResult valueField;
		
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
		/// Null until assigned and held by reference; not checked against Result.
		/// </summary>
		public APP_GroupAddUserResult Value {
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
		
		/// <summary>
		/// Non-nullable, so absence reads as DateTime.MinValue.
		/// </summary>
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
		/// Null when no message is sent.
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
