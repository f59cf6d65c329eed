/*
 * Wraps an APP_ElementFilters payload with the call's result code, content hash, time stamp and
 * message as independent properties.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Repeats RemoteResponse's members rather than inheriting them, so it cannot be used where a
	/// RemoteResponse is expected.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_ElementFilters : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_ElementFilters valueField;
		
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
		/// Lacks the optional marking the other members have. It is null until assigned.
		/// </summary>
		public APP_ElementFilters Value {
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
		/// The field is not nullable, so a missing time stamp reads as DateTime.MinValue.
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
