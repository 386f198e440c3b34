/*
 * Lists access token kinds; None is zero, the default value.
 */
namespace SELLATIA.MobileSDK
{
	public enum AccessTokenType
	{
		None = 0,
		DeviceToken = 1,
		UserToken = 2,
		Server = 3
	}
}
