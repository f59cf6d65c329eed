/*
 * Renders CameraShutterButton as a clickable native layout with the shutter icon. Each click runs
 * the element's Command. The click handler is removed before it is attached again and on dispose.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.CameraShutterButton), typeof(Common.Droid.CustomRenderers.CameraShutterButtonRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CameraShutterButtonRenderer : ViewRenderer<CameraShutterButton, CameraShutterButton_Android>
	{
		bool IsDisposed;
		CameraShutterButton_Android CurrentControl;
		CameraShutterButton CurrentElement;

		public CameraShutterButtonRenderer(Context context) : base(context)
		{
		}
		
		protected override void OnElementChanged(ElementChangedEventArgs<CameraShutterButton> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				// Removes the click handler added for the previous element, so one tap never runs
				// the command twice.
				Detach();
				CurrentElement = e.NewElement;
				if (Control == null)
				{
					CurrentControl = new CameraShutterButton_Android(Context);
					SetNativeControl(CurrentControl);
				}

				CurrentControl.Click += Control_Clicked;
			}
		}

		void Control_Clicked(object sender, EventArgs e)
		{
			// The command is read at click time, so later changes to the element's Command take
			// effect without rewiring. It is executed with a null parameter.
			ICommand command = Element.Command as ICommand;
			if (command != null)
			{
				command.Execute(null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			// Guards against a second Dispose, so the handler is removed and base disposal runs
			// only once.
			IsDisposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			if (CurrentControl != null)
			{
				CurrentControl.Click -= Control_Clicked;
			}
		}
	}
}
