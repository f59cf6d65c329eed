// Stands in for Xamarin.Forms.Platform.Android.IVisualElementRenderer: a native view that renders a Forms element.
using System;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable, IDisposable
	{
		VisualElement Element { get; }
		VisualElementTracker Tracker { get; }
		AViewGroup ViewGroup { get; }
		AView View { get; }
		event EventHandler<VisualElementChangedEventArgs> ElementChanged;
		event EventHandler<System.ComponentModel.PropertyChangedEventArgs> ElementPropertyChanged;
		SizeRequest GetDesiredSize (int widthConstraint, int heightConstraint);
		void SetElement (VisualElement element);
		void SetLabelFor (int? id);
		void UpdateLayout ();
	}
}
