using System;
using System.Linq;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A round badge with a user's initials in a colour that follows from the name.
	/// </summary>
	public class UserAvatar : ContentView
	{
		public static readonly BindableProperty UserNameProperty =
			BindableProperty.Create(nameof(UserName), typeof(string), typeof(UserAvatar), null, propertyChanged: (b, o, n) => ((UserAvatar)b).Update());

		static readonly Color[] s_Colors =
		{
			CalbedexColors.CalbedexGreen, CalbedexColors.CalbedexBlue, CalbedexColors.Orange, CalbedexColors.BlueDark, CalbedexColors.Red, CalbedexColors.GrayDark
		};

		readonly Label InitialsLabel;
		readonly Frame Circle;

		public string UserName { get { return (string)GetValue(UserNameProperty); } set { SetValue(UserNameProperty, value); } }

		public string Initials { get; private set; }

		public UserAvatar()
		{
			InitialsLabel = new Label { TextColor = Color.White, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
			Circle = new Frame { Padding = 0, WidthRequest = 40, HeightRequest = 40, CornerRadius = 20, HasShadow = false, Content = InitialsLabel };
			Content = Circle;
			Update();
		}

		/// <summary>
		/// The first letters of the first and last word of the name, in capitals.
		/// </summary>
		public static string GetInitials(string name)
		{
			var words = (name ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return string.Empty;
			var initials = words.Length == 1 ? words[0].Substring(0, 1) : words[0].Substring(0, 1) + words.Last().Substring(0, 1);
			return initials.ToUpperInvariant();
		}

		/// <summary>
		/// The same name always gets the same colour.
		/// </summary>
		public static Color GetColor(string name)
		{
			var sum = (name ?? string.Empty).Sum(c => (int)c);
			return s_Colors[sum % s_Colors.Length];
		}

		void Update()
		{
			if (InitialsLabel == null)
				return;
			Initials = GetInitials(UserName);
			InitialsLabel.Text = Initials;
			Circle.BackgroundColor = GetColor(UserName);
		}
	}
}
