/*
 * Models a push notification body with an aps block plus query, alert and badge strings, and reads
 * single values from query treated as JSON.
 */
using System;
using Newtonsoft.Json;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;

namespace SELLATIA.MobileSDK.Model.PushNotifications
{
    public class PushNotificationPayload : ApiObject
    {
        public PushNotificationPayload()
            : base()
        {
            // Created here so aps is never null after construction.
            aps = new APS();
        }
        public APS aps { get; set; }
        public string query { get; set; }
        public string alert { get; set; }
        public string badge { get; set; }


        /// <summary>
        /// Parses query on each call and selects queryParm as a JSON path, so {"id":"5"} with "id"
        /// gives "5"; a missing path yields null, while bad or null JSON logs and returns "".
        /// </summary>
        public string GetQueryParamValue(string queryParm)
        {
            try
            {
                var obj = JObject.Parse(query);
                return (string)obj.SelectToken(queryParm);
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex.Message);
                return "";
            }
         }
    }


    public class APS
    {
        public string alert { get; set; }
        public string category { get; set; }
        public int badge { get; set; }
        public string sound { get; set; }
    }
}
