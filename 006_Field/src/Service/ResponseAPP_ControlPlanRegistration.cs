/*
 * Wraps one APP_ControlPlanRegistration returned by a remote call, together with result code,
 * content hash, time stamp and message.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Shares RemoteResponse's members by repetition, not inheritance, so it cannot be passed where
	/// a RemoteResponse is expected.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ControlPlanRegistration : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ControlPlanRegistration valueField;
		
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
		/// The registration payload is kept by reference. Changing the object obtained from this
		/// getter changes what every holder of this wrapper sees.
		/// </summary>
		public APP_ControlPlanRegistration Value {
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
		/// Null when the response carries no message.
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
