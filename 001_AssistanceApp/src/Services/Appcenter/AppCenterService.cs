/*
 * Starts App Center with Analytics and Crashes, and forwards handled exceptions and named events
 * to it, each with optional string properties. The constructor stores the App Center key string,
 * and Init passes it to AppCenter.Start. Each tracking method catches any exception the SDK throws
 * and sends it to LogManager, so a reporting failure never reaches the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace AssistanceApp.Services.Appcenter
{
    using Analytics = Microsoft.AppCenter.Analytics.Analytics;

    public class AppCenterService
    {
        private readonly string appcenterKeys;
        
        public AppCenterService(string appcenterKeys)
        {
            this.appcenterKeys = appcenterKeys;
        }
        public void Init()
        {
            // AppCenter.Configured prevents a second Start when Init runs more than once; the
            // debug line is written either way.
            if (!AppCenter.Configured)
            {
                AppCenter.Start(appcenterKeys, typeof(Analytics), typeof(Crashes));
            }           
            LogManager.ShowDebug("AppCenterService: Initialize Service", false);
        }

        /// <summary>
        /// Reports a handled exception with optional properties; if the SDK call fails, the failure
        /// only goes to the debug log.
        /// </summary>
        public void Track_App_Exception(Exception exception, Dictionary<string, string> data = null)
        {
            try
            {
                Crashes.TrackError(exception, data);
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex);
            }
        }
        /// <summary>
        /// Sends a custom event named EventName; SDK failures go to LogManager.LogException instead
        /// of the caller.
        /// </summary>
        public void Track_App_Event(string EventName, Dictionary<string, string> data = null)
        {
            try
            {
                Analytics.TrackEvent(EventName, data);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "", null);
            }
        }
        /// <summary>
        /// Sends the fixed event name "LogDebug" with the given properties, so all debug data
        /// arrives as one event type.
        /// </summary>
        public void LogDebug_Event(Dictionary<string, string> data = null)
        {
            try
            {
                Analytics.TrackEvent("LogDebug", data);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "", null);
            }
        }


    }
}
