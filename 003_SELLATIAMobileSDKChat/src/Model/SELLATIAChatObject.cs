namespace SELLATIA.MobileSDK.Chat.Model
{
	/// <summary>
	/// Common base of the chat model objects; it adds no members.
	/// </summary>
	public class SELLATIAChatObject
	{
	}
}
