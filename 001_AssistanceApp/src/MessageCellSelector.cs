/*
 * Chooses a list template for each ChatEvent. NewMessage and VisitorMessage events get
 * ChatViewCell, and every other event type gets ChatSystemMessageCell. For chat messages, a
 * non-visitor sender that has a name is marked as a guest when it is absent from the registered
 * primary agents. The result is written back into the event. While no agent is registered, IsGuest
 * is left untouched.
 */
using System.Collections.Generic;
using SELLATIA.MobileSDK.Chat.Model;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class MessageCellSelector : DataTemplateSelector
    {
        readonly DataTemplate chatDataTemplete;
        readonly DataTemplate updateMessageTemplete;
        List<string> primaryAgent;
        public MessageCellSelector()
        {
            primaryAgent = new List<string>();
            // Both templates are built once and shared by all items.
            chatDataTemplete = new DataTemplate(typeof(ChatViewCell));
            updateMessageTemplete = new DataTemplate(typeof(ChatSystemMessageCell));

        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var message = item as ChatEvent;
            if (message.EventType == ChatEventType.NewMessage || message.EventType == ChatEventType.VisitorMessage)
            {
                var chatMessage = message.GetEventDetailAsObject<ChatMessage>();
                if (chatMessage.Type != ChatMessage.MessageType.Visitor &&
                   !string.IsNullOrEmpty(chatMessage.SenderName) && primaryAgent.Count > 0)
                {
                    // For example, with primary agents ["Ann"], a message from "Bob" gets IsGuest
                    // true and one from "Ann" gets false.
                    chatMessage.IsGuest = !primaryAgent.Contains(chatMessage.SenderName);
                }
                // The message is stored back so later reads of the event detail see the IsGuest
                // value.
                message.SetEventDetailAsObject(chatMessage);
                return chatDataTemplete;
            }
            else
                return updateMessageTemplete;
        }

        public void AddPrimaryAgent(string name)
        {
            // Duplicate names are ignored, so the debug log fires once per name.
            if (!primaryAgent.Contains(name))
            {
                primaryAgent.Add(name);
                LogManager.ShowDebug("Primary Agent added : {0}", name);
            }
        }

    }
}
