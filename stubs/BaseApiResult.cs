// Stand-in for the VPN SDK's base API result type, which is not available here.
namespace Hydra.Sdk.Backend.Response
{
    /// <summary>
    /// Base of the SDK's API responses.
    /// </summary>
    public class BaseApiResult
    {
    }
}
