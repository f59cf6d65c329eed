/*
 * Lists the ways a task list cache can be scoped: folder, custom task filter, room, zone or 3D
 * element.
 */
using Common.Helpers.Json;
using Field.Service;
using Common.Services.Auth;
using Common.Utilities;
using Common.Helpers;
using Field.Models;
using Common.Strings;
using Common.Models;
using Field.Services;

namespace Field.Caching
{
    public enum TaskListCacheMode
    {
        Folder,
        CustomTaskFilter,
        Room,
        Zone,
        Element3D,
    }
}
