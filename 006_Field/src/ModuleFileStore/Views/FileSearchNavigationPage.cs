/*
 * Gives the file search screen its own navigation stack by wrapping a root page in an
 * ExtendedNavigationPage subtype that adds no behavior.
 */
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Xamarin.Forms;

namespace Field.ModuleFileStore.Views
{
	public class FileSearchNavigationPage : ExtendedNavigationPage
	{
		public FileSearchNavigationPage(Page root) : base(root) { }
	}
}
