namespace AssistanceApp.Enums
{
    public enum CheckInSource
    {
        /// <summary>
        /// The "sourceId" sent to the check-in page; 4 is the prompted check-in push that
        /// MessagingHandlers.ShowCheckInPage tests for.
        /// </summary>
        AlertPushNotifcation = 4
    }
}
