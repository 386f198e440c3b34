using System;
using System.Threading.Tasks;
using SELLATIA.MobileSDK.Chat.Extensions;
using SELLATIA.MobileSDK.Chat.Model;

namespace SELLATIA.MobileSDK.Chat
{
	/// <summary>
	/// Entry point of the chat SDK. The token getter is asked for the user access token before
	/// every request, so a refreshed token is picked up without a new client.
	/// </summary>
	public class SELLATIAChatClient
	{
		public SELLATIAChatClient(Func<Task<string>> getAccessToken)
		{
			getAccessToken.AssertIsNotNull(nameof(getAccessToken));
			Services = new ChatDataService(getAccessToken);
		}

		public ChatDataService Services { get; }

		/// <summary>
		/// The session of the current conversation, or null before one was started or set.
		/// </summary>
		public SessionInfo GetCurrentSessionInfo()
		{
			return Services.CurrentSessionInfo;
		}

		/// <summary>
		/// Resumes a saved session; later message calls use its session and sequences.
		/// </summary>
		public void SetCurrentSessionInfo(SessionInfo sessionInfo)
		{
			Services.CurrentSessionInfo = sessionInfo;
		}
	}
}
