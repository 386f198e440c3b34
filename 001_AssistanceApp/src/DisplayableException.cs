/*
 * Exception type carrying only a message, passed straight to Exception.
 */
using System;

namespace AssistanceApp
{
    public class DisplayableException : Exception
    {
        public DisplayableException(string message) : base(message)
        {
        }
    }
}
