using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Common.BimEngine;

namespace BIMProxy
{
    /// <summary>
    /// Loads the element filters of the 3D viewer. The app supplies where the saved filters come
    /// from; the site's base filter comes from the BIM proxy.
    /// </summary>
    public abstract class ElementFilterManagerBase
    {
        /// <summary>
        /// The site's base filter: succ gets its descriptor and the filter, or (null, null) when the
        /// site has none.
        /// </summary>
        public virtual void GetBaseFilter(ProxyClient client, int siteid, Action<Exception, XElement> err, Action<string, ViewElementFilter> succ)
        {
            client.BeginElementFilterGetBase(siteid, err, filter => succ(filter?.Descriptor, filter));
        }

        public abstract void GetOnlineFilterIDs(ProxyClient client, int basebuildingid, Action<IEnumerable<(int filterId, int filterRevision)>> succ);

        public abstract void Preload(ProxyClient client, int buildingbaseid, Response3DContext context, Action<List<ElementFilterGroup>> succ, List<ManualResetEvent> mres = null);
    }
}
