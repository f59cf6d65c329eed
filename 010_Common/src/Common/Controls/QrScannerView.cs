using System;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The camera picture of the QR scanner. The platform's renderer reports each code it reads
	/// through OnQrScanResult, which raises QrScanned, and listens to FlashOnOffHandler.
	/// </summary>
	public class QrScannerView : View
	{
		/// <summary>Asks the renderer to switch the flash.</summary>
		public event EventHandler FlashOnOffHandler;

		/// <summary>A code was read; the text it holds.</summary>
		public event EventHandler<string> QrScanned;

		public void TurnFlashOnOff()
		{
			FlashOnOffHandler?.Invoke(this, EventArgs.Empty);
		}

		public void OnQrScanResult(object sender, string result)
		{
			if (!string.IsNullOrEmpty(result))
			{
				QrScanned?.Invoke(this, result);
			}
		}
	}
}
