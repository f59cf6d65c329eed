// Stands in for Xamarin.Forms.ExportImageSourceHandlerAttribute of Xamarin.Forms.Platform.Android: registers a image source handler for an element type.
using System;

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
	{
		public ExportImageSourceHandlerAttribute (Type handler, Type target)
			: base (handler, target)
		{
		}
	}
}
