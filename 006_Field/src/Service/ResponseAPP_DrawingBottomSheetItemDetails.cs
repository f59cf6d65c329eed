/*
 * Carries an APP_DrawingBottomSheetItemDetails payload beside the call's result code, content
 * hash, time stamp and message, each a plain get/set property.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	/// <summary>
	/// One of several ResponseAPP_ classes with the same layout; only the Value type,
	/// APP_DrawingBottomSheetItemDetails, differs.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ResponseAPP_DrawingBottomSheetItemDetails : object {
		private RemoteResponseExecutionResultEnum resultField;
		
		private APP_DrawingBottomSheetItemDetails valueField;
		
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
		/// The item details object is kept by reference. It is null until assigned and is not
		/// checked against Result.
		/// </summary>
		public APP_DrawingBottomSheetItemDetails Value {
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
		/// Non-nullable DateTime, so absence shows as DateTime.MinValue rather than null.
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
		/// Free text, null when not sent.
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
