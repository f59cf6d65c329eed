// Stands in for Android.Resource of Mono.Android: the ids of Android's own resources.
using Android.Runtime;

namespace Android
{
	public sealed class Resource
	{
		public sealed class Attribute
		{
			public const int ActionBarSize = 16843499;
			public const int SelectableItemBackground = 16843534;
			public const int TextColorSecondary = 16842808;
			public const int TextColorPrimary = 16842806;
			public const int ColorAccent = 16843829;
		}

		public sealed class Color
		{
			public const int Transparent = 17170445;
			public const int White = 17170443;
			public const int Black = 17170444;
		}

		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
		}

		public sealed class Style
		{
			public const int ThemeDeviceDefaultDialog = 16974126;
		}
	}
}
