/*
 * Logging contract: formatted info and warning messages, and errors that take only an exception.
 */
using System;

namespace SELLATIA.MobileSDK.Chat
{
    public interface ILog
    {
        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(Exception exception);
    }
}
