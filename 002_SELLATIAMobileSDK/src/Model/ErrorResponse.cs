using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;



namespace SELLATIA.MobileSDK.Model
{
    /// <summary>
    /// Error details that sit inside a service response; ErrorCode holds values such as those in
    /// SELLATIAMobileErrorCodes.
    /// </summary>
    public class ErrorResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorSummary { get; set; }
        public string ErrorLink { get; set; }
        public string ErrorId { get; set; }
    }
}
