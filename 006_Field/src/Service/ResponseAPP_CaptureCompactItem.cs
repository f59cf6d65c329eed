/*
 * Wraps one APP_CaptureCompactItem returned remotely, along with result code, content hash, time
 * stamp and message, all as plain get/set properties.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Has the same five-member shape as the other ResponseAPP_ classes, and only the Value type
	/// differs. None of these classes share a base class other than object.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_CaptureCompactItem : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_CaptureCompactItem valueField;
		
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
		/// Unlike the four metadata members, Value carries no optional marking. It is still null if
		/// never set.
		/// </summary>
		public APP_CaptureCompactItem Value {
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
		
		/// <summary>
		/// Message text, null if absent.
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
