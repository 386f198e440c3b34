/*
 * Detail payload for one chat message, holding its text, sender id, agent id and raw sender type
 * string. The computed Type classifies the message from IsGuest, the "type" string and UserId.
 * SenderName uses that class to show own messages as "Me".
 */
using System;
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatMessage : ChatEventDetailBase
	{
        public ChatMessage()
        {
            
        }

        /// <summary>
        /// Copies only UserId, Text, Timestamp and sender name; ChatMessageSender, IsGuest and
        /// AgentId keep their defaults. Type on the copy therefore depends on UserId alone, and an
        /// own message's name is copied as "Me".
        /// </summary>
        public ChatMessage(ChatMessage message)
        {
            UserId = message.UserId;
            Text = message.Text;
            Timestamp = message.Timestamp;
            SenderName = message.SenderName;
        }

        [JsonProperty(PropertyName = "id")]
        public string UserId { get; set; }

        public bool IsGuest { get; set; }

	    public enum MessageType
		{ Me, Agent,Guest, Survey, Visitor, System }

        [JsonIgnore]
	    public MessageType Type
	    {
	        // Checks run in order: IsGuest wins, then the sender string, then UserId. For example,
	        // sender "System" with an empty UserId gives Agent, and with a UserId it gives Me.
	        get
	        {
	            if (IsGuest)
				{
					return MessageType.Guest;
				}
	            switch (ChatMessageSender)
	            {
					case "Agent":
	                    return MessageType.Agent;

                    case "Visitor":
	                    return MessageType.Me;

                    case "Survey":
	                    return MessageType.Survey;
	            }
	            if (string.IsNullOrEmpty(UserId))
	            {
	                return MessageType.Agent;
	            }

	            return MessageType.Me;
	        }
	    }

        [JsonProperty(PropertyName = "type")]
        public string ChatMessageSender { get; set; }

        [JsonProperty(PropertyName = "agentId")]
        public string AgentId { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonIgnore]
        public DateTime Timestamp { get; set; }

	    [JsonProperty(PropertyName = "name")]
	    public string SenderName
	    {
	        get
	        {
	            if (Type == MessageType.Me)
	            {
	                return "Me";
	            }
	            return _SenderName;
	        }
	        set { _SenderName = value; }
	    }

	    private string _SenderName;
	}
}
