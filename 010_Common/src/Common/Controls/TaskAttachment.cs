using System;
using Common.Controls.Form;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A linked task as a small tile: its status icon in the task's colour and its number, in a
	/// frame outlined in the task's stroke colour. A tap hands the task to <see cref="Clicked"/>.
	/// </summary>
	public class TaskAttachment : ContentView
	{
		/// <summary>
		/// Runs with the task when the tile is tapped (more handlers can be added with +=).
		/// </summary>
		public Action<TaskAttachmentData> Clicked;

		public TaskAttachmentData Task { get; }

		public TaskAttachment(TaskAttachmentData task)
		{
			Task = task;

			var icon = new Image { Source = "TaskAttachmentStatus.png", WidthRequest = 16, HeightRequest = 16, VerticalOptions = LayoutOptions.Start };
			icon.SetTintColor(task.IconColor);
			var label = new Label { Text = task.IdentificationField, FontSize = 18, TextColor = CalbedexColors.Black, VerticalTextAlignment = TextAlignment.Center };

			Content = new Frame
			{
				BorderColor = task.StrokeColor,
				HasShadow = false,
				CornerRadius = 4,
				Padding = new Thickness(6, 4),
				Margin = new Thickness(0, 0, 8, 0),
				Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Children = { icon, label } },
			};

			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(Task)) });
		}
	}
}
