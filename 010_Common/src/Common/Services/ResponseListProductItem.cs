/*
 * The reply to the product-item call: the items and a message.
 */
using System.Collections.Generic;
using Common.Models;

namespace Common.Services
{
    public class ResponseListProductItem
    {
        public List<ProductItem> Value { get; set; }
        public string Message { get; set; }
    }
}
