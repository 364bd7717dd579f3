/*
 * Defines a response type adding nothing to BaseApiResult but a parameterless constructor.
 */
using Hydra.Sdk.Backend.Response;

namespace PSUANetUtils.COM.Classes
{
    class ConnectionResponse : BaseApiResult
    {
        public ConnectionResponse() : base()
        {
        }
    }
}
