/*
 * Carries an APP_ActivityItemsForZone payload beside the standard response metadata: result code,
 * content hash, time stamp and message.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Repeats RemoteResponse's members plus Value instead of inheriting from it, so it must be
	/// handled as its own type.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ActivityItemsForZone : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ActivityItemsForZone valueField;
		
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
		/// Nothing links Value to Result here, so a null Value can sit beside any result code.
		/// </summary>
		public APP_ActivityItemsForZone Value {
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
		/// Non-nullable DateTime: a response without a time stamp reads DateTime.MinValue.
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
