using System;
using System.Windows.Input;

namespace Common.Controls
{
	/// <summary>
	/// An extra icon button of a drawing callout or bottom sheet; <see cref="Command"/> wins over
	/// <see cref="Click"/>.
	/// </summary>
	public class DrawingCalloutButton
	{
		public string Image { get; set; }
		public string Text { get; set; }
		public Action Click { get; set; }
		public ICommand Command { get; set; }

		public void Invoke()
		{
			if (Command != null)
			{
				if (Command.CanExecute(null))
					Command.Execute(null);
			}
			else
			{
				Click?.Invoke();
			}
		}
	}
}
