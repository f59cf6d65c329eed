/*
 * Reports the outcome of a remote call without a payload: a result code, plus an optional content
 * hash, time stamp and message.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// The ResponseAPP_ classes repeat these four members and add a Value, but they do not derive
	/// from this class. Code typed to RemoteResponse cannot receive them.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class RemoteResponse : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private string contentHashField;
		
		/// <summary>
		/// A plain DateTime, so a missing time stamp reads DateTime.MinValue, not null.
		/// </summary>
		private System.DateTime timeStampField;
		
		private string messageField;
		
		public RemoteResponseExecutionResultEnum Result {
			get {
				return this.resultField;
			}
			set {
				this.resultField = value;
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
