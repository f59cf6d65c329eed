namespace BimServer.Shared.Xamarin.Model
{
    /// <summary>
    /// A BIM server access token as the mobile API hands it out. The app passes the token text
    /// itself (UserData.Auth); this type is only named.
    /// </summary>
    public class AccessToken
    {
    }
}
