/*
 * Registers an empty Android implementation of IFieldUtils with the DependencyService.
 */
using Field.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(Field.Droid.DependencyServices.FieldUtils_Droid))]
namespace Field.Droid.DependencyServices
{
    public class FieldUtils_Droid : IFieldUtils
    {
    }
}
