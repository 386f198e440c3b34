/*
 * Writes debug log events to the local cache and defines the row type stored in the DebugLog
 * table. Both LogDebug_Event overloads pass their arguments straight to
 * Service.LocalCache.InsertLogEntry and discard any exception, so logging never fails the caller.
 * They differ only in whether the caller supplies the timestamp.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Extensions;
using SELLATIA.MobileSDK;

namespace AssistanceApp.Services.Logging
{
    public class SQLiteLoggingService : ITraceLogger
    {
        public SQLiteLoggingService()
        {
        }

        public void LogDebug_Event(string clientKey, string debugMessage, DateTime created, Dictionary<string, string> data = null)
        {
            try
            {
                Service.LocalCache.InsertLogEntry(clientKey, debugMessage, created, data);
            }
            catch (Exception)
            {
            }
        }

        public void LogDebug_Event(string clientKey, string debugMessage, Dictionary<string, string> data = null)
        {
            try
            {
                Service.LocalCache.InsertLogEntry(clientKey, debugMessage, data);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The attribute binds rows to the table named DebugLog; the parameterless constructor lets the
    /// SQLite library create instances when reading rows.
    /// </summary>
    [Table("DebugLog")]
    public class CachedLogItem
    {
        public CachedLogItem()
        {
        }
        
        public CachedLogItem(string clientKey, string debugMessage, DateTime created, string data = "")
        {
            ClientKey = clientKey;
            DebugMessage = debugMessage;
            Data = data;
            Created = created;
        }

        /// <summary>
        /// Stamps the entry with DateTime.UtcNow; Data defaults to an empty string when omitted.
        /// </summary>
        public CachedLogItem(string clientKey, string debugMessage, string data = "") : this(clientKey, debugMessage, DateTime.UtcNow, data)
        {
        }

        public string ClientKey { get; set; }
        public string DebugMessage { get; set; }
        public string Data { get; set; }
        public DateTime Created { get; set; }
    }
}
