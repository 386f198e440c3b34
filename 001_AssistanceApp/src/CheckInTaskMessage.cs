/*
 * Wraps a string-to-int dictionary as a message payload; the parameterless constructor leaves Data
 * null.
 */
using System.Collections.Generic;
namespace AssistanceApp
{
    public class CheckInTaskMessage
    {
        public CheckInTaskMessage()
        {
        }

        public CheckInTaskMessage(Dictionary<string, int> data)
        {
            Data = data;
        }

        public Dictionary<string, int> Data { get; set; }

    }
}
