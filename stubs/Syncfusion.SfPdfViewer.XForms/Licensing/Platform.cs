// Stands in for Syncfusion.Licensing's Platform: the product family a licence is checked for.
namespace Syncfusion.Licensing
{
    public enum Platform
    {
        Xamarin,
        FileFormats,
        WindowsForms,
        WPF,
        ASPNET,
        Blazor
    }
}
