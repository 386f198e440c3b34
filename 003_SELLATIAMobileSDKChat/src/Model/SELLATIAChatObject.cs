namespace SELLATIA.MobileSDK.Chat.Model
{
	/// <summary>
	/// Common base of the chat model objects.
	/// </summary>
	public class SELLATIAChatObject
	{
	}
}
