/*
 * Stores a chat conversation in the Conversation table and converts it to and from the chat SDK's
 * Conversation. The constructor copies the conversation fields and wraps each chat event and
 * survey in ChatEvent_ORM and Survey_ORM rows tagged with the conversation ID; ToAPIObject
 * reverses this. Events and Surveys are one-to-many relations that cascade on all operations, so
 * SQLite-Net Extensions' child-aware calls save, load and delete them together with the parent.
 */
using System;
using System.Collections.Generic;
using SELLATIA.MobileSDK.Chat.Model;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Conversation")]
    public class Conversation_ORM
    {
        public Conversation_ORM() { }
        public Conversation_ORM(SELLATIA.MobileSDK.Chat.Model.Conversation c)
        {
            this.ConversationId = c.ConversationId;
            this.NewCaseId = c.NewCaseId;
            this.CaseNumber = c.CaseNumber;
            this.Subject = c.Subject;
            this.Status = c.Status;
            this.CreatedDate = c.CreatedDate;
            this.CloseDate = c.CloseDate;
            this.AgentId = c.AgentId;
            this.LastTranscriptEndTime = c.LastTranscriptEndTime;

            // Null SDK lists become empty lists, so Events and Surveys are not null after this
            // constructor.
            List<ChatEvent_ORM> c_events = new List<ChatEvent_ORM>();
            if (c.ChatEvents != null)
            {
                foreach (SELLATIA.MobileSDK.Chat.Model.ChatEvent ce in c.ChatEvents)
                {
                    c_events.Add(new ChatEvent_ORM(ce, c.ConversationId));
                }
            }
            this.Events = c_events;

            this.Surveys = new List<Survey_ORM>();
            if (c.Surveys != null)
            {
                foreach (SELLATIA.MobileSDK.Chat.Model.SurveyDetail sd in c.Surveys)
                {
                    // Uses this.ConversationId, already copied from c above, so each survey row
                    // points at this conversation.
                    this.Surveys.Add(new Survey_ORM(this.ConversationId, sd));
                }
            }


        }

        /// <summary>
        /// The SDK conversation ID is the key, so storing the same conversation again targets the
        /// same row.
        /// </summary>
        [PrimaryKey]
        public string ConversationId { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ChatEvent_ORM> Events { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Survey_ORM> Surveys { get; set; }

        public string CaseNumber { get; set; }
        public string NewCaseId { get; set; }
        public string Subject { get; set; }
        public string CloseDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public string AgentId { get; set; }
        public DateTime LastTranscriptEndTime { get; set; }

        public ConversationStatus Status { get; set; }

        /// <summary>
        /// Ignore stops SQLite from treating this computed SDK object as a column.
        /// </summary>
        [Ignore]
        public SELLATIA.MobileSDK.Chat.Model.Conversation ToAPIObject
        {
            get
            {
                List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> c_events = new List<SELLATIA.MobileSDK.Chat.Model.ChatEvent>();
                List<SELLATIA.MobileSDK.Chat.Model.SurveyDetail> sd = new List<SELLATIA.MobileSDK.Chat.Model.SurveyDetail>();

                if (Events != null)
                {
                    // Sorts the stored Events list in place by TimeStamp, so the SDK object gets
                    // events oldest first and the ORM list stays in that order afterwards.
                    Events.Sort((x, y) => x.TimeStamp.CompareTo(y.TimeStamp));
                    foreach (ChatEvent_ORM ce in Events)
                    {
                        c_events.Add(ce.ToAPIObject);
                    }
                }
                // A null Events or Surveys list yields an empty SDK list, not null.
                if (Surveys != null)
                {
                    foreach (Survey_ORM es in Surveys)
                    {
                        sd.Add(es.ToAPIObject);
                    }
                }

                // Each read builds a new SDK object holding new event and survey objects, so
                // changing them does not touch the stored rows.
                SELLATIA.MobileSDK.Chat.Model.Conversation c = new SELLATIA.MobileSDK.Chat.Model.Conversation()
                {
                    ConversationId = this.ConversationId,
                    ChatEvents = c_events,
                    NewCaseId = this.NewCaseId,
                    Subject = this.Subject,
                    Status = this.Status,
                    CreatedDate = this.CreatedDate,
                    CloseDate = this.CloseDate,
                    AgentId = this.AgentId,
                    CaseNumber = this.CaseNumber,
                    Surveys = sd,
                    LastTranscriptEndTime = this.LastTranscriptEndTime
                };
                return c;
            }
        }

    }
}
