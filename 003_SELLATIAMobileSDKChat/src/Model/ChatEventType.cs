using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SELLATIA.MobileSDK.Chat.Model
{
    /// <summary>
    /// The numeric values are fixed by position. Inserting a member would renumber every later one
    /// and break values that are stored or exchanged as integers.
    /// </summary>
    public enum ChatEventType
    {
        ChatRequestFail = 0,
        ChatRequestSuccess = 1,
        QueueUpdate = 2,
        ChatEstablished = 3,
        AgentDisconnect = 4,
        AgentTyping = 5,
        AgentNotTyping = 6,
        VisitorTyping = 7,
        ChatMessage = 8,
        ChatIdleTimeoutWarning = 9,
        ChatEnded = 10,
        FileTransferRequested = 11,
        FileAttachment = 12,
        MobileNotification = 13,
        ChatTransferred = 14,
        AgentJoinedConference = 15,
        AgentLeftConference = 16,
        CustomEvent = 17,
        /// <summary>
        /// ChatEnd (18) is separate from ChatEnded (10); handlers must treat them as two different
        /// events.
        /// </summary>
        ChatEnd = 18, // SELLATIA specific event, not a pre-defined Pon Cloud chat event
        ChatConference = 19
    }
}
