/*
 * Describes one file linked to a description. It holds a name, an absolute and a relative URL, an
 * optional upload id, the S3FileID string, a thumbnail URL and an optional description-field id.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class RemoteDescriptionFile : object {
		
		private string fileNameField;
		
		private string fileUrlField;
		
		/// <summary>
		/// FileUrl and RelativeFileUrl are stored separately and never derived from each other, so
		/// they can disagree.
		/// </summary>
		private string relativeFileUrlField;
		
		/// <summary>
		/// Nullable: null marks a file with no upload id, distinct from 0.
		/// </summary>
		private System.Nullable<int> uploadIDField;
		
		private string s3FileIDField;
		
		private string thumbnailUrlField;
		
		private System.Nullable<int> propertyDescriptionFieldIDField;
		
		public string FileName {
			get {
				return this.fileNameField;
			}
			set {
				this.fileNameField = value;
			}
		}
		
		public string FileUrl {
			get {
				return this.fileUrlField;
			}
			set {
				this.fileUrlField = value;
			}
		}
		
		public string RelativeFileUrl {
			get {
				return this.relativeFileUrlField;
			}
			set {
				this.relativeFileUrlField = value;
			}
		}
		
		public System.Nullable<int> UploadID {
			get {
				return this.uploadIDField;
			}
			set {
				this.uploadIDField = value;
			}
		}
		
		public string S3FileID {
			get {
				return this.s3FileIDField;
			}
			set {
				this.s3FileIDField = value;
			}
		}
		
		public string ThumbnailUrl {
			get {
				return this.thumbnailUrlField;
			}
			set {
				this.thumbnailUrlField = value;
			}
		}
		
		/// <summary>
		/// The only member here marked optional through DataMemberAttribute. If nothing assigns it,
		/// it stays null.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public System.Nullable<int> PropertyDescriptionFieldID {
			get {
				return this.propertyDescriptionFieldIDField;
			}
			set {
				this.propertyDescriptionFieldIDField = value;
			}
		}
	}
}
