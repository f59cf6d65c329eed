/*
 * Lists product items from the product service. Each call sends the auth string given to the
 * constructor together with the requested product type.
 */
using System.Threading.Tasks;
using Common.Models;
using RalsaRo.RPC;

namespace Common.Services
{
    /// <summary>
    /// The product service that lists what the signed-in user may open.
    /// </summary>
    public class UnifiedProductServiceClient : BaseClient
    {
        readonly string auth;

        public UnifiedProductServiceClient(string auth, string serviceUrl) : base(serviceUrl, false)
        {
            this.auth = auth;
        }

        public Task<ResponseListProductItem> GetProductItemsAsync(ProductTypeEnum productType)
        {
            // The product type is sent as its enum member name, because of ToString, not as its
            // number.
            var command = new CommandBuilder("GetProductItems", 1)
                .AddArgumentSimple("auth", auth)
                .AddArgumentSimple("productType", productType.ToString());
            return SendCommandAsync<ResponseListProductItem>(command);
        }
    }
}
