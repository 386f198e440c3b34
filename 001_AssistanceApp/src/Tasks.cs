/*
 * Message types for the sync task. Only SyncStatusMessage carries data: optional text, set through
 * its constructor or its property.
 */
namespace AssistanceApp
{
    public class StartSyncTaskMessage { }
    public class StopSyncTaskMessage { }
    public class CancelledSyncTaskMessage { }
    public class SyncStatusMessage {
        public SyncStatusMessage() {
        }

        public SyncStatusMessage(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }
}
