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
        ChatConference = 19,
        // Event kinds of the newer chat service the app switches on; appended so the values above keep
        // their numbers. The newer names of the same events are aliases: the chat service stores and
        // notifies Message/Established/End, the chat page lists ChatMessage/ChatEstablished/ChatEnd and
        // the cell selector draws bubbles for NewMessage/VisitorMessage.
        Established = ChatEstablished,
        Message = ChatMessage,
        End = ChatEnd,
        AddParticipantRequest = 23,
        ParticipantAdded = 24,
        ParticipantRemoved = 25,
        ParticipantDisconnect = 26,
        QueueEnter = 27,
        QueueExit = 28,
        Material = 29,
        Close = 30,
        Call = 31,
        NewMessage = ChatMessage,
        VisitorMessage = ChatMessage,
        TypingStarted = 34,
        TypingStopped = 35,
        CloseConversation = 36,
        System = 37,
        ChatUnavailable = 38,
        WaitingForAgent = 39,
        ChatTimeout = 40,
        FileTransferRequest = 41,
        FileTransferred = 42
    }
}
