/*
 * Service reply listing security questions, with success flag, status code and error details.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;


namespace SELLATIA.MobileSDK.Model
{
    public class SecurityQuestionResponse
    {
        public ErrorResponse ErrorResponse;
        /// <summary>
        /// Maps the JSON key ReturnValueList onto this field.
        /// </summary>
        [JsonProperty("ReturnValueList")]
        public List<SecurityQuestion> SecurityQuestion;
        public bool IsSuccess { get; set; }
        public string StatusCode { get; set; }
    }
}
