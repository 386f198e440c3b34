/*
 * Wraps a service result: success flag, ErrorResponse details, IdentityTokens in ReturnValue and
 * an untyped ReturnValueList.
 */
using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;


namespace SELLATIA.MobileSDK.Model
{
    public class RefreshTokenResponse
    {
        public bool IsSuccess { get; set; }
        public ErrorResponse ErrorResponse { get; set; }
        public IdentityTokens ReturnValue { get; set; }
        public object ReturnValueList { get; set; }
    }
}
