/*
 * Survey result for one conversation, with id, status and optional rating, recommendation and
 * feedback strings.
 */
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class SurveyDetail 
	{
		[JsonProperty(PropertyName = "conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty(PropertyName = "surveyId")]
        public string SurveyId { get; set; }

        [JsonProperty(PropertyName = "surveyStatus")]
        public SurveyStatus SurveyStatus { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore omits these three fields when they are null on output and
        /// leaves them untouched when the JSON holds null; contactForFurtherInfo has no such
        /// setting.
        /// </summary>
        [JsonProperty(PropertyName = "rating", NullValueHandling = NullValueHandling.Ignore)]
        public string Rating { get; set; }

        [JsonProperty(PropertyName = "likelyToRecommend", NullValueHandling = NullValueHandling.Ignore)]
        public string LikelyToRecommend { get; set; }

        [JsonProperty(PropertyName = "feedback", NullValueHandling = NullValueHandling.Ignore)]
        public string Feedback { get; set; }

        [JsonProperty(PropertyName = "contactForFurtherInfo")]
        public string ContactForFurtherInfo { get; set; }        
          
	}
}
