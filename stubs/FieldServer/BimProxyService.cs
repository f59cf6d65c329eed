// Stands in for the BIM proxy (BIMProxy.ProxyClient's server, EntryPoints/Mobile/BIMProxy.aspx): the site behind a
// project's site rights. The seed's projects have a site each (site ID and site rights ID are the project's ID); its
// buildings, drawings, rooms and 3D model files are served in BimProxyService.Buildings.cs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BIMProxy;

namespace FieldServer
{
	public partial class BimProxyService : RpcService
	{
		ServerProject project;

		public BimProxyService(ServerData data) : base(data)
		{
		}

		/// <summary>
		/// Every command carries the session's auth and the site rights ID of a project the user is a member of.
		/// </summary>
		protected override void BeginCommand(MethodInfo method, IReadOnlyDictionary<string, XElement> arguments)
		{
			var user = Data.FindSession(Read<string>(arguments, "auth")) ?? throw new CommandFailure(UnknownAuthentication, "unrecognized auth");
			var siteRightsID = Read<int>(arguments, "siteRightsID");
			project = Data.FindProject(siteRightsID);
			if (project?.Member(user) == null)
				throw new CommandFailure(AccessViolation, "no access to site rights " + siteRightsID);
		}

		void CheckSite(int siteID)
		{
			if (siteID != project.ID)
				throw new CommandFailure(AccessViolation, "no access to site " + siteID);
		}

		public ViewSiteRight SiteRightsGet()
		{
			return new ViewSiteRight { ID = project.ID, SiteID = project.ID };
		}

		public ViewSite SiteGet(int siteID)
		{
			CheckSite(siteID);
			return new ViewSite { ID = project.ID, Name = project.Name, IsMetric = true };
		}

		/// <summary>
		/// No GIS mapping is set up for the seed's sites (no tag, so the app fetches no grid).
		/// </summary>
		public string CacheTagGISMappingGet(int siteID)
		{
			CheckSite(siteID);
			return null;
		}

		public List<ViewBuildingTransform> BuildingTransformGetForSite(int siteID)
		{
			CheckSite(siteID);
			return new List<ViewBuildingTransform>();
		}
	}
}
