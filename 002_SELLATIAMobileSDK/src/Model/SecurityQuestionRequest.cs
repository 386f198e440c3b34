/*
 * Same fields as SecurityQuestion plus an integer deviceId; names serialize as declared, so
 * deviceId and answer stay lower-case.
 */
using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;

namespace SELLATIA.MobileSDK.Model
{
    public class SecurityQuestionRequest
    {
        public int deviceId { get; set; }
        public string UserName { get; set; }
        public string QuestionText { get; set; }
        public string QuestionType { get; set; }
        public string answer { get; set; }
    }
}
