/*
 * Holds a Uri alongside a separate text string for it.
 */
using System;

namespace SELLATIA.MobileSDK.Chat.Model
{
    public class CustomEventMetaData
    {
        public Uri Uri { get; set; }
        
        public string UriText { get; set; }
    }
}
