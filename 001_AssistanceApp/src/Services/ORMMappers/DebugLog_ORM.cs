/*
 * Maps the DebugLog table of debug messages tied to a client key, with optional extra data and a
 * creation time.
 */
using System;
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("DebugLog")]
    public class DebugLog_ORM : Base_ORM
    {
        public DebugLog_ORM() { }
        public DebugLog_ORM(string clientKey, string debugMessage, DateTime created, string data = "")
        {
            this.ClientKey = clientKey;
            this.DebugMessage = debugMessage;
            this.Data = data;
            this.Created = created;
        }
        /// <summary>
        /// Stamps Created with the current UTC time when the caller gives none.
        /// </summary>
        public DebugLog_ORM(string clientKey, string debugMessage, string data = "") :
        this(clientKey, debugMessage, DateTime.UtcNow, data)
        {

        }

        /// <summary>
        /// LogID has only a getter that returns the current UTC ticks, so its value depends on when
        /// it is read, not on when the entry was made.
        /// </summary>
        [PrimaryKey]
        public long LogID { get { return DateTime.UtcNow.Ticks; } }
        public string ClientKey { get; set; }
        public string DebugMessage { get; set; }
        public string Data { get; set; }
        public DateTime Created { get; set; }
    }
}
