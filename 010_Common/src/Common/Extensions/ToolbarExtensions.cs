using System.Windows.Input;
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ToolbarExtensions
    {
        /// <summary>
        /// The command run when the title in a page's navigation bar is tapped (e.g. to pick
        /// another project or folder); the platform's navigation renderer makes the title tappable
        /// when a page has one.
        /// </summary>
        public static readonly BindableProperty ToolbarTitleCommandProperty =
            BindableProperty.CreateAttached("ToolbarTitleCommand", typeof(ICommand), typeof(ToolbarExtensions), null);

        public static void SetToolbarTitleCommand(this Page page, ICommand command)
        {
            page.SetValue(ToolbarTitleCommandProperty, command);
        }

        public static ICommand GetToolbarTitleCommand(this Page page)
        {
            return (ICommand)page.GetValue(ToolbarTitleCommandProperty);
        }

        public static bool HasToolbarTitleCommand(this Page page)
        {
            return page.GetToolbarTitleCommand() != null;
        }

        /// <summary>
        /// The button that closes a page: "Close", shown first in the bar (on the left) with
        /// <paramref name="showOnLeft"/>; the general close button (<paramref name="isGeneral"/>) is
        /// the cross icon.
        /// </summary>
        public static ExtendedToolbarItem CreateCloseButton(ICommand command, bool showOnLeft = false, bool isGeneral = false)
        {
            var item = new ExtendedToolbarItem
            {
                Text = L.T("Close"),
                Order = ToolbarItemOrder.Primary,
                Priority = showOnLeft ? -1 : 0,
                Command = command,
                AutomationId = "CloseButton",
            };
            if (isGeneral)
                item.IconImageSource = "Close.png";
            return item;
        }
    }
}
