/*
 * Three small message types, each carrying one value: a push notification payload, an arbitrary
 * object, or an alert id. Each has a parameterless constructor that leaves the value at its
 * default, null or 0, and a constructor that sets it.
 */
namespace AssistanceApp
{

    using SELLATIA.MobileSDK.Model.PushNotifications;

    /// <summary>
    /// Notification task message.
    /// </summary>
    public class NotificationTaskMessage
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>

        public NotificationTaskMessage() { }

        public NotificationTaskMessage(PushNotificationPayload payload)
        {
            Payload = payload;
        }

        /// <summary>
        /// Gets or sets the push notification payload.
        /// </summary>
        /// <value>The payload.</value>
        public PushNotificationPayload Payload { get; set; }
    }

    public class GenericTaskMessage
    {
        public GenericTaskMessage() { }

        public GenericTaskMessage(object parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// Typed as object, so a receiver must cast it to the type it expects.
        /// </summary>
        public object Parameter { get; set; }
    }


    public class AlertNotificationClickTask
    {
        public AlertNotificationClickTask()
        {

        }
        public AlertNotificationClickTask(int alertId)
        {
            AlertId = alertId;
        }

        public int AlertId { get; set; }
    }
  
}
