/*
 * Defines message types for starting, stopping and reporting cancellation of chat polling, plus a
 * status message that can carry optional text; only the status message holds data.
 */
namespace AssistanceApp
{
	public class StartChatPollingTaskMessage
	{
		public StartChatPollingTaskMessage()
		{
		}
	}

	public class StopChatPollingTaskMessage
	{
		public StopChatPollingTaskMessage()
		{
		}
	}

	public class CancelledChatPollingTaskMessage
	{
		public CancelledChatPollingTaskMessage()
		{
		}
	}

	public class ChatPollingStatusMessage
	{
		public ChatPollingStatusMessage()
		{
		}

		public ChatPollingStatusMessage(string message)
		{
			Message = message;
		}

		public string Message { get; set; }
	}


}
