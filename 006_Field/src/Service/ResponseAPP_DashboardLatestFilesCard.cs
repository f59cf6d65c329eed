/*
 * A response wrapper for an APP_DashboardLatestFilesCard. It keeps the card with the result code,
 * content hash, time stamp and message of the call.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Mirrors RemoteResponse's four members plus Value but is not derived from it, so each
	/// response type is handled on its own.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_DashboardLatestFilesCard : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_DashboardLatestFilesCard valueField;
		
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
		/// Null until assigned. Unlike the other members, it carries no optional marking.
		/// </summary>
		public APP_DashboardLatestFilesCard Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
		
		/// <summary>
		/// Stored as given and not recomputed from Value.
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
