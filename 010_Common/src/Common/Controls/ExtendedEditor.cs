using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// An editor whose Android underline can be left out.
	/// </summary>
	public class ExtendedEditor : Editor
	{
		public static readonly BindableProperty ShowUnderlineAndroidProperty = BindableProperty.Create(nameof(ShowUnderlineAndroid), typeof(bool), typeof(ExtendedEditor), true);

		public bool ShowUnderlineAndroid { get { return (bool)GetValue(ShowUnderlineAndroidProperty); } set { SetValue(ShowUnderlineAndroidProperty, value); } }
	}
}
