/*
 * Loads a building base's element filters from the service and arranges them into a tree of filter
 * groups for the 3D view. On success, Preload builds four top-level groups. Personal and shared
 * filters are flat lists. Group filters get one child per named group. Work-package filters get
 * one child per package, each holding its own filters and activity children. Each service filter
 * becomes a view filter through an XML round trip. GetOnlineFilterIDs reuses Preload and keeps
 * only each flattened filter's ID and revision.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BIMProxy;
using Common;
using Common.BimEngine;
using Common.Utilities;
using RalsaRo.Xml;
using Field.Service;
using Field.Services;
using ViewElementFilter = BIMProxy.ViewElementFilter;

namespace Field.Models
{
    public class ElementFilterManager : ElementFilterManagerBase
    {
        private static readonly Serializer Serializer = new Serializer();

        public override void GetBaseFilter(ProxyClient client, int siteid, System.Action<System.Exception, XElement> err, System.Action<string, ViewElementFilter> succ)
        {
            base.GetBaseFilter(client, siteid, err, succ);
        }

        public override void GetOnlineFilterIDs(ProxyClient client, int basebuildingid, System.Action<IEnumerable<(int filterId, int filterRevision)>> succ)
        {
            // No context and no wait handle are passed, so completion reaches the caller only
            // through succ.
            Preload(client, basebuildingid, null, filterGroups =>
            {
                succ(ElementFilterGroup.Flatten(filterGroups).Select(f => (f.ID, f.Revision)).ToList());
            });
        }

        public override void Preload(ProxyClient client, int buildingbaseid, Response3DContext context, System.Action<List<ElementFilterGroup>> succ, List<ManualResetEvent> mres = null)
        {
            // If mres is given, a new unsignalled handle is added to it and set after succ runs on
            // either outcome, so a caller can wait on several Preload calls together.
            ManualResetEvent mre = null;
            if (mres is object)
            {
                mre = new ManualResetEvent(false);
                mres.Add(mre);
            }
           // The first callback is the failure path: succ receives null instead of a list, then
           // the handle is released.
           Field.Services.WS.Field.BeginGetElementFilters(buildingbaseid, (ex, xe) => { succ(null); mre?.Set(); }, (ResponseAPP_ElementFilters res) =>
           {
               var filters = res.Value;

               // The filters under activities carry the WorkPackage filter type, while their
               // containing groups are typed Activity. The per-group children under Group get no
               // Type.
               var filterGroups = new List<ElementFilterGroup>
               {
                   new ElementFilterGroup
                   {
                       Name = L.T("Personal (pl)"),
                       Filters = filters.PersonalFilters.Select(f => ToBimFilter(f, (int)ElementFilterType.Personal)).ToList(),
                       Type = (int)ElementFilterType.Personal,
                   },

                   new ElementFilterGroup
                   {
                       Name = L.T("Shared"),
                       Filters = filters.GlobalFilters.Select(f => ToBimFilter(f, (int)ElementFilterType.Shared)).ToList(),
                       Type = (int)ElementFilterType.Shared,
                   },

                   new ElementFilterGroup
                   {
                       Name = L.T("Group"),
                       Children = filters.GroupFilters.Select(gf => new ElementFilterGroup
                       {
                           Name = gf.Name,
                           Filters = gf.Filters.Select(f => ToBimFilter(f, (int)ElementFilterType.Group)).ToList(),
                       }).ToList(),
                       Type = (int)ElementFilterType.Group,
                   },

                   new ElementFilterGroup
                   {
                       Name = L.T("Work package"),
                       Children = filters.WorkPackageFilters.Select(wpf => new ElementFilterGroup
                       {
                           Name = wpf.Name,
                           Children = wpf.ActivityFilters.Select(gf => new ElementFilterGroup
                           {
                               Name = gf.Name,
                               Filters = gf.Filters.Select(f => ToBimFilter(f, (int)ElementFilterType.WorkPackage)).ToList(),
                               Type = (int)ElementFilterType.Activity,
                           }).ToList(),
                           Filters = wpf.Filters.Select(f => ToBimFilter(f, (int)ElementFilterType.WorkPackage)).ToList(),
                           Type = (int)ElementFilterType.WorkPackage,
                       }).ToList(),
                       Type = (int)ElementFilterType.WorkPackage
                   }
               };
               succ(filterGroups);
               mre?.Set();
           });
        }

        /// <summary>
        /// Serialises the service filter to XML and reads it back as a ViewElementFilter, so both
        /// types must share the same XML shape.
        /// </summary>
        private static ElementFilter3D ToBimFilter(APP_ElementFilter filter, int type)
        {
            var xe = Serializer.Serialize(filter.Filter);
            var viewFilter = Serializer.Deserialize<ViewElementFilter>(xe);
            return new ElementFilter3D { Filter = viewFilter, Type = type };
        }
    }
}
