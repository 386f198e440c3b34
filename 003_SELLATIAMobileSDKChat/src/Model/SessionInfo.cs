/*
 * Per-conversation session state: the Session, the conversation id, the last update time, and
 * separate counters for events and messages.
 */
using System;

namespace SELLATIA.MobileSDK.Chat.Model
{
    public class SessionInfo
    {
        /// <summary>
        /// Starts the event sequence at 2 and messages at -1.
        /// </summary>
        public SessionInfo()
        {
            Sequence = 2;
            MessageSequence = -1;
        }
        public Session Session { get; set; }

        public int MessageSequence { get; set; }

        public int Sequence { get; set; }

        public string ConversationId { get; set; }

        public DateTime LastUpdatedTime { get; set; }
    }
}
