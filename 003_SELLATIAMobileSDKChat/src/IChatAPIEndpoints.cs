using SELLATIA.MobileSDK.Chat.Model;
using Refit;
using System.Threading.Tasks;

namespace SELLATIA.MobileSDK.Chat
{
    /// <summary>
    /// Refit builds the HTTP client from this interface. Parameters marked AliasAs("universal_id")
    /// with no route placeholder go out as query-string values.
    /// </summary>
    internal interface IChatAPIEndpoints
    {
        /// <summary>
        /// Checks the agent avaliability
        /// </summary>
        /// <returns>The agent avaliability.</returns>
        [Get("/agents")]
        Task<AgentsResponse> CheckAgentAvailability([AliasAs("universal_id")] string universalId);

        /// <summary>
        /// Start the conversation
        /// </summary>
        /// <returns>The conversation.</returns>
        /// <param name="universalId">Universal identifier.</param>
        /// <param name="ConversationRequest">Conversation request.</param>
        [Post("/conversations")]
        Task<ConversationResponse> InitiateConversation([AliasAs("universal_id")] string universalId, [Body] ConversationRequest ConversationRequest);

        /// <summary>
        /// Connect the conversation
        /// </summary>
        /// <returns>The conversation.</returns>
        /// <param name="universalId">Universal identifier.</param>
        /// <param name="ConversationRequest">Conversation request.</param>
        [Put("/conversations")]
        Task<ConversationResponse> ConnectToConversation([AliasAs("universal_id")] string universalId, [Body] ConversationRequest ConversationRequest);

        /// <summary>
        /// Gets the conversation by session I.
        /// </summary>
        /// <returns>The conversation by session I.</returns>
        /// <param name="universalId">Universal identifier.</param>
        /// <param name="conversationSessionId">Conversation session identifier.</param>
        [Get("/conversations")]
        Task<GetConversationResponse> GetConversationBySessionID([AliasAs("universal_id")] string universalId, [AliasAs("conversationSessionId")] string conversationSessionId);

        /// <summary>
        /// Gets the conversation.
        /// </summary>
        /// <returns>The conversation.</returns>
        /// <param name="conversationId">Conversation identifier.</param>
        /// <param name="universalId">Universal identifier.</param>
        [Get("/conversations/{conversationId}")]
        Task<GetConversationResponse> GetConversation(string conversationId, [AliasAs("universal_id")] string universalId);

        /// <summary>
        /// Gets the conversations.
        /// </summary>
        /// <returns>The conversations.</returns>
        /// <param name="universalId">Universal identifier.</param>
        /// <param name="getEvents">Get events.</param>
        [Get("/conversations")]
        Task<GetConversationsResponse> GetConversations([AliasAs("universal_id")] string universalId, [AliasAs("getEvents")] string getEvents);

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="sessionId">Session identifier.</param>
        /// <param name="sessionToken">Session token.</param>
        /// <param name="sessionKey">Session key.</param>
        /// <param name="sequence">Sequence.</param>
        /// <param name="messageRequest">Message request.</param>
        /// <param name="universalId">Universal identifier.</param>
        [Post("/messages")]
        Task<string> SendMessage(
               [Header("X-SESSION-ID")] string sessionId,
               [Header("X-SESSION-TOKEN")] string sessionToken,
               [Header("X-SESSION-KEY")] string sessionKey,
               [Header("X-SEQUENCE")] int sequence,
               [Body] PostMessageRequest messageRequest, 
               [AliasAs("universal_id")]  string universalId);


        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <returns>The messages.</returns>
        /// <param name="sessionId">Session identifier.</param>
        /// <param name="sessionToken">Session token.</param>
        /// <param name="sessionKey">Session key.</param>
        /// <param name="messageSequence">Message sequence.</param>
        /// <param name="universalId">Universal identifier.</param>
        [Get("/messages")]
        Task<GetChatEventsResponse> GetMessages(
            [Header("X-SESSION-ID")] string sessionId,
            [Header("X-SESSION-TOKEN")] string sessionToken,
            [Header("X-SESSION-KEY")] string sessionKey,
            [Header("X-MESSAGES-SEQUENCE")] int messageSequence,
            [AliasAs("universal_id")]  string universalId);

            
        /// <summary>
        /// Uploads the file to case.
        /// </summary>
        /// <returns>The file to case.</returns>
        /// <param name="conversationId">Conversation identifier.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="file">File.</param>
        /// <param name="universalId">Universal identifier.</param>
        [Multipart]
        [Post("/file?universal_id={universalId}")]
        Task<string> UploadFileToCase(string universalId, [AliasAs("\"conversationId\"")] string conversationId, [AliasAs("\"fileName\"")] string fileName,
                                  [AliasAs("\"file\"")] StreamPart file);

        /// <summary>
        /// Submits the survey.
        /// </summary>
        /// <returns>The survey.</returns>
        /// <param name="universalId">Universal identifier.</param>
        /// <param name="surveryDetail">Survery detail.</param>
        [Post("/surveys")]
        Task<string> SubmitSurvey([AliasAs("universal_id")] string universalId, [Body] SurveyDetail surveryDetail);
    }
}
