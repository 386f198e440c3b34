/*
 * Platform analytics back end that AnalyticsService resolves through DependencyService on each
 * call. Initialize takes a user id, events and screen views take optional labels, values or
 * parameters, and SetUserProperty receives the Yes/No flags and language values.
 */
using System.Collections.Generic;

namespace AssistanceApp.Services.Analytics
{
    public interface IAnalyticsImplementation
    {
        void Initialize(string userId);
        void SendEvent(string eventName);
        void SendEvent(string eventName, string eventLabel);
        void SendEvent(string eventName, string eventLabel, string eventValue);
        void SendEvent(string eventName, Dictionary<string, object> parameters);
        void SetUserProperty(string propertyName, string propertyValue);
        void LogScreenView(string screenName);
        void LogScreenView(string screenName, string parameterName, string parameterValue);
        void LogException(string message);
    }
}
