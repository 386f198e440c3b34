using System;
using System.Collections.Generic;

namespace AssistanceApp
{
    /// <summary>
    /// Local notification contract with settable key names for title, text and data. Show uses the
    /// "default" category when none is given and leaves metadata and time null when they are
    /// omitted.
    /// </summary>
    public interface ILocalNotificationService
    {
        string NotificationContentTitleKey { get; set; }
        string NotificationContentTextKey { get; set; }
        string NotificationContentDataKey { get; set; }
        void Show(string title, string message, string category = "default", Dictionary<string, string> metaData = null, DateTime? when = null);
    }
}
