/*
 * Contract that returns an Android View for a given FormEntry.
 */
using Android.Views;
using Common.Controls.Form;

namespace Common.Droid.Controls.FormEntries
{
    public interface IAppSpecificFormEntryResolver
    {
        View GetView(FormEntry entry);
    }
}
