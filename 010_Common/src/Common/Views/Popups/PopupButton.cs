using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// A button of a CalbedexPopup: its title, what it runs, and whether it is the primary (bold,
	/// coloured) or a destructive (red) choice.
	/// </summary>
	public class PopupButton : Button
	{
		bool _isPrimary;
		bool _isDestructive;

		public PopupButton()
		{
			BackgroundColor = Color.Transparent;
			UpdateLook();
		}

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public ICommand ClickedCommand
		{
			get { return Command; }
			set { Command = value; }
		}

		public bool IsPrimary
		{
			get { return _isPrimary; }
			set
			{
				_isPrimary = value;
				UpdateLook();
			}
		}

		public bool IsDestructive
		{
			get { return _isDestructive; }
			set
			{
				_isDestructive = value;
				UpdateLook();
			}
		}

		void UpdateLook()
		{
			FontAttributes = IsPrimary ? FontAttributes.Bold : FontAttributes.None;
			TextColor = IsDestructive ? Color.FromHex("#D0021B") : Color.FromHex("#0A7BC2");
		}
	}
}
