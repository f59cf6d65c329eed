/*
 * Static product choice; IsFreeBIM and ProductName are recomputed from Product on every read.
 */
using Common.Utilities;

namespace Field.Models
{
    internal static class ProductSettings
    {
        public static Product Product;

        public static bool IsFreeBIM => Product == Product.FreeBim; 
        public static string ProductName => IsFreeBIM ? "Brightbeam BIM Viewer" : "Brightbeam";
    }
}
