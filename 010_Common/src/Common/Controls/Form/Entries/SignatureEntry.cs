using System;
using Common.Utilities;
using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A signature row: shows the stored or newly drawn signature with the signer's name, or a
	/// button to add one.
	/// </summary>
	public class SignatureEntry : FormEntry<SignatureData>
	{
		public string ButtonText { get; set; }
		public bool CanNavigate { get; set; }
		public Action Clicked { get; set; }
		public Action SignatureImageClicked { get; set; }

		public bool HasNewSignature
		{
			get { return !string.IsNullOrWhiteSpace(Value?.Data?.EditedImagePathTemp); }
		}

		public bool HasSignature
		{
			get { return HasNewSignature || !string.IsNullOrWhiteSpace(Value?.RemoteFile); }
		}

		public override bool HasValue
		{
			get { return HasSignature; }
		}

		public SignatureEntry()
		{
		}

		public SignatureEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public void OnClicked()
		{
			if (CanNavigate)
				Clicked?.Invoke();
		}

		public void OnSignatureImageClicked()
		{
			if (!IsReadOnly)
				SignatureImageClicked?.Invoke();
		}
	}
}
