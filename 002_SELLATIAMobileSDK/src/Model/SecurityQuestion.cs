/*
 * One security question for a user name: text, type and answer, serialized under these exact
 * property names.
 */
using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;

namespace SELLATIA.MobileSDK.Model
{
    public class SecurityQuestion
    {
        public string UserName { get; set; }
        public string QuestionText { get; set; }
        public string QuestionType { get; set; }
        public string answer { get; set; }
    }
}
