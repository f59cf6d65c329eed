/*
 * Declares a HeadingEntry subclass whose only addition is a public integer field, HoldPointID.
 */
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using MiraTro.Shared;
using MiraTro.Shared.Model;
using BimServer.BimServerData;
using Common;
using Common.Extensions;
using Common.Controls.Form;
using Model;
using Field.Views;

namespace Field.Views
{
    public class HoldPointHeadingEntry : HeadingEntry
    {
        /// <summary>
        /// Starts at zero and the empty constructor leaves it there, so any other value has to be
        /// assigned by the caller.
        /// </summary>
        public int HoldPointID = 0;
        public HoldPointHeadingEntry()
        {
        }
    }
}
