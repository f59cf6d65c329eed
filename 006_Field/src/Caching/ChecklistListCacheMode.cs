/*
 * Lists the ways a checklist list cache can be scoped: folder, room, zone, 3D element or custom
 * filter.
 */
using Field.Service;
using Xamarin.Forms;
using Common.Helpers.Network;
using Common.Utilities;
using Common.Strings;
using Field;
using Field.Models;
using BimServer.Model.Item;
using Common.Services.Auth;

namespace Field.Caching
{
    public enum ChecklistListCacheMode
    {
        Folder, Room, Zone, Element3D, CustomFilter
    }
}
