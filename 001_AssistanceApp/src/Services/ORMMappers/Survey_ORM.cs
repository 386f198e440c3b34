/*
 * Stores a chat survey's ID and status in the ChatSurveys table, linked to its conversation by the
 * ConversationId foreign key, and converts the row back to the SDK's SurveyDetail.
 */
using SELLATIA.MobileSDK.Chat.Model;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("ChatSurveys")]
    public class Survey_ORM
    {
        public Survey_ORM() { }
        public Survey_ORM(string conversationId, SELLATIA.MobileSDK.Chat.Model.SurveyDetail detail)
        {
            this.ConversationId = conversationId;
            this.SurveyId = detail.SurveyId;
            this.SurveyStatus = detail.SurveyStatus;
        }
        /// <summary>
        /// SurveyId alone is the key, independent of ConversationId.
        /// </summary>
        [PrimaryKey]
        public string SurveyId { get; set; }
        [ForeignKey(typeof(Conversation_ORM))]
        public string ConversationId { get; set;}
        public SELLATIA.MobileSDK.Chat.Model.SurveyStatus SurveyStatus { get; set; }

        public SurveyDetail ToAPIObject
        {
            get
            {
                // Only the ID and status are carried back; ConversationId is left out.
                return new SurveyDetail() { SurveyId = this.SurveyId, SurveyStatus = this.SurveyStatus };
            }
        }
    }
}
