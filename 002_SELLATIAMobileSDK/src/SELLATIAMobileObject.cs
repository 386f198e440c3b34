namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// Base of the SDK model objects.
	/// </summary>
	public class SELLATIAMobileObject
	{
	}

	/// <summary>
	/// Base of the objects that arrive from the API as they are (push payloads).
	/// </summary>
	public class ApiObject
	{
	}
}
