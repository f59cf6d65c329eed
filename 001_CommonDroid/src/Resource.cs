namespace Common.Droid
{
    /// <summary>
    /// The resource ids of the Common.Droid files. As a Xamarin.Android library's Resource class takes the ids of the
    /// app it is built into, this one reads those of FieldApp.droid.Resource, whose nested classes it inherits.
    /// </summary>
    public class Resource : global::FieldApp.droid.Resource
    {
    }
}
