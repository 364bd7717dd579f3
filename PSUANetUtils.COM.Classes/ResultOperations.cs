/*
 * Holds an operation's numeric result, extended text and optional API response.
 */
using Hydra.Sdk.Backend.Response;

namespace PSUANetUtils.COM.Classes
{
    class ResultOperations
    {
        public uint Result = 0;
        public string ExtendedResult = string.Empty;
        public BaseApiResult ResponseObject;
    }
}
