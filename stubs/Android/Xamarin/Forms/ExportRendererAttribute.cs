// Stands in for Xamarin.Forms.ExportRendererAttribute of Xamarin.Forms.Platform.Android: registers a renderer for an element type.
using System;

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute (Type handler, Type target)
			: base (handler, target)
		{
		}
	}
}
