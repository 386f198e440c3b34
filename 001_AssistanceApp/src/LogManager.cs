/*
 * Static logging front end. LogException merges device debug info with caller data, sends the
 * result with the exception to AppCenter, and then writes a debug line. Every ShowDebug overload
 * funnels into LogDebugTrace. Before Service is initialized, LogDebugTrace buffers lines in
 * LogCache and persists them as JSON in app settings. Once Service is initialized, it replays the
 * stored lines to DebugLogger (a SQLiteLoggingService by default) and then writes the current line
 * keyed by device id. Exceptions inside logging are swallowed.
 */
using SELLATIA.MobileSDK.Exceptions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

using ExpressMapper;

using AssistanceApp.Services.Logging;

using Newtonsoft.Json;
using Plugin.Settings;

namespace AssistanceApp {
    public static class LogManager
    {
        const string SettingsKey_LogCache = "LogCache";
        public static ITraceLogger DebugLogger { get; set; }
        /// <summary>
        /// Adds DetailedErrorMessage only when device info is non-empty and the caller did not
        /// supply that key. Caller entries then overwrite device entries. At most the first 20
        /// entries are sent. When device info is empty and customData is null, a null dictionary is
        /// tracked.
        /// </summary>
        public static void LogException (Exception ex, string detailedErrorMessage = "", Dictionary<string, string> customData = null) {
            try {

                var customValues = Service.GetDeviceDebugInfo();
                // An empty dictionary is turned into null so the customData branch builds a fresh
                // dictionary.
                if (customValues != null && customValues.Count == 0) {
                    customValues = null;
                }

                if (!string.IsNullOrEmpty(detailedErrorMessage)) {
                    if (customValues != null) {
                        if (customData == null || !customData.ContainsKey("DetailedErrorMessage")) {
                            customValues.Add("DetailedErrorMessage", detailedErrorMessage);

                        }
                    }
                }

                if (customData != null) {
                    customValues = customValues ?? new Dictionary<string, string>();
                    foreach (var item in customData){
                        // A custom value replaces a device info value with the same key.
                        customValues[item.Key] = item.Value;
                    }      
                }

                // AppCenter Analytics
                Service.AppCenterService.Track_App_Exception(ex, customValues?.Take(20).ToDictionary(item => item.Key,
                                    item=> item.Value));
                
                // Goes through the formatting overload, so the exception text and message fill the
                // two placeholders.
                ShowDebug("{0} : {1} ", ex.ToString(), detailedErrorMessage);

            } catch (Exception) {
            }

        }

        /// <summary>
        /// Wraps the message in a new Exception with no detailed message.
        /// </summary>
        public static void LogException(string errorMessage, Dictionary<string, string> customData = null) {
            LogException(new Exception(errorMessage), "", customData);
        }

		/// <summary>
		/// logString is used as a format string; if its braces do not match args, string.Format
		/// throws here before anything is logged.
		/// </summary>
		public static void LogException( string logString, params object[] args ) {
			string messageString = string.Format( logString, args );
			LogException( new Exception ("LegacyHandler App Error"), messageString );
		}

     
		public static void ShowDebug( string debugString, params object[] args ) {
            LogDebug( string.Format( debugString, args ) );
		}

		public static void ShowDebugWithExtraData(string debugString, params object[] args) {
			LogDebug(string.Format(debugString, args), true);
		}


		public static void ShowDebug( string debugString, bool includeExtraInfo = false) {
			LogDebug( debugString, includeExtraInfo );
		}

		public static void ShowDebug( Exception ex ) {
			LogDebug( ex.ToDetailedString() );
		}
			
		public enum LoggingLevel { Normal, Debug, Trace };
		public static LoggingLevel LogLevel{ get; set; }


	  
		/// <summary>
		/// Forwards unchanged to LogDebugTrace.
		/// </summary>
		static void LogDebug(string debugString, bool includeExtraInfo = false) {

            LogDebugTrace( debugString, includeExtraInfo );

        }

        /// <summary>
        /// In-memory buffer of lines written before Service is initialized.
        /// </summary>
        public static List<CachedLogItem> LogCache { get; set; }

        /// <summary>
        /// Each read reloads LogCache from the stored JSON when that value is non-empty; otherwise
        /// it returns LogCache as it stands.
        /// </summary>
        static List<CachedLogItem> SavedLogCache
        {
            get
            {
                // Saved in App Settings - as we didn't have a DB when this logging event happens
                var settingsData = CrossSettings.Current.GetValueOrDefault(SettingsKey_LogCache, null);
                if (!string.IsNullOrEmpty(settingsData))
                {
                    LogCache = JsonConvert.DeserializeObject<List<CachedLogItem>>
                        (settingsData);
                }

                return LogCache;
            }
        }


        /// <summary>
        /// Creates DebugLogger lazily on first use. Lines written before initialization go only to
        /// the cache. Lines written after initialization are preceded by a replay of whatever
        /// SavedLogCache returns.
        /// </summary>
        static void LogDebugTrace(string debugString, bool includeExtraInfo = false) {

            if (DebugLogger == null)
            {
                DebugLogger = new SQLiteLoggingService();
            }

            try {

                // The whole list is re-serialized on each call, so the stored JSON grows by one
                // item per line until it is replayed.
                if (!Service.Initialized) {

                    // We have no DB on intitial load, save somewhere to log on return

                    if (LogCache == null)
                    {
                        LogCache = new List<CachedLogItem>();
                    }

                    LogCache.Add(new CachedLogItem
                    {
                        DebugMessage = debugString,
                        Created = DateTime.UtcNow
                    });

                    var jsonData = JsonConvert.SerializeObject(LogCache);
                    CrossSettings.Current.AddOrUpdateValue(SettingsKey_LogCache, jsonData);
                    return;
                }

                var eventSource = Service.LocalCache.Settings.DeviceId.ToString();

                // SavedLogCache is read twice here, so the stored JSON is deserialized twice.
                if (SavedLogCache != null)
                {
                    // We have stored logs List<CachedLogItem> 
                    foreach ( var item in SavedLogCache)
                    {
                        DebugLogger.LogDebug_Event(eventSource, item.DebugMessage, item.Created);
                    }

                    // Service.Settings.CachedLog is stored under the same LogCache key, so this
                    // leaves SavedLogCache null and the stored lines are replayed only once.
                    Service.Settings.CachedLog = null;
                }

                // Device info is attached only when asked for, as ShowDebugWithExtraData does.
                Dictionary<string, string> extraInfo = null;
                if (includeExtraInfo) {
                    extraInfo = Service.GetDeviceDebugInfo();
                }

                DebugLogger.LogDebug_Event(eventSource, debugString, extraInfo);

            } catch (Exception ex) {
                // Hack, but we still want to try and log it
                try {
                    // Falls back to logging just the exception message; if this also throws, the
                    // error is dropped.
                    var eventSource = Service.LocalCache.Settings.DeviceId.ToString();
                    DebugLogger.LogDebug_Event(eventSource, ex.Message);
                } catch (Exception) {
                }
            }

        }

    }
}
