/*
 * Debug event logging keyed by client, with an overload that takes an explicit creation time;
 * extra data defaults to null.
 */
using System;
using System.Collections.Generic;

namespace AssistanceApp.Services.Logging
{
    public interface ITraceLogger
    {
        void LogDebug_Event(string clientKey, string debugMessage, Dictionary<string, string> data = null);

        void LogDebug_Event(string clientKey, string debugMessage, DateTime created, Dictionary<string, string> data = null);
    }
}
