using System.Threading.Tasks;

namespace Common.DependencyServices
{
    /// <summary>
    /// Opens a login page in the browser and completes when the app is called back.
    /// </summary>
    public interface ILoginAuthenticator
    {
        Task<LoginAuthenticatorResult> AuthenticateAsync(string url);
    }
}
