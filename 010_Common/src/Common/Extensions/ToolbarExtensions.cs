using System.Windows.Input;
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ToolbarExtensions
    {
        /// <summary>
        /// The button that closes a page: "Close", or a cross icon with <paramref name="useIcon"/>;
        /// shown first in the bar with <paramref name="isFirst"/>.
        /// </summary>
        public static ExtendedToolbarItem CreateCloseButton(ICommand command, bool useIcon = false, bool isFirst = false)
        {
            var item = new ExtendedToolbarItem
            {
                Text = L.T("Close"),
                Order = ToolbarItemOrder.Primary,
                Priority = isFirst ? -1 : 0,
                Command = command,
                AutomationId = "CloseButton",
            };
            if (useIcon)
                item.IconImageSource = "Close.png";
            return item;
        }
    }
}
