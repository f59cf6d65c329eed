// Stands in for the unified product service (Common.Services.UnifiedProductServiceClient's server): the projects the
// user behind an auth may open.
using System.Linq;
using Common.Models;
using Common.Services;
using Field.Service;

namespace FieldServer
{
	public class ProductService : RpcService
	{
		public ProductService(ServerData data) : base(data)
		{
		}

		public ResponseListProductItem GetProductItems(string auth, string productType)
		{
			var user = Data.FindSession(auth) ?? throw new CommandFailure(UnknownAuthentication, "unrecognized auth");
			if (productType != nameof(ProductTypeEnum.Field))
				return new ResponseListProductItem { Value = new System.Collections.Generic.List<ProductItem>() };
			return new ResponseListProductItem
			{
				Value = Data.ProjectsOf(user).Select(p => new ProductItem
				{
					ItemId = p.ID.ToString(),
					SoldUnitId = "0",
					Name = p.Name,
					HasFreeBim = p.Modules.Contains(CalbedexFieldModuleEnum.FreeBim),
				}).ToList(),
			};
		}
	}
}
