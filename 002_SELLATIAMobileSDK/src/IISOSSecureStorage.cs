/*
 * Contract for saving, reading, checking and removing string values by key, with a write-only
 * PassKey.
 */
namespace SELLATIA.MobileSDK
{
    public interface IISOSSecureStorage
	{
		string PassKey {set;}
		string GetSecureData(string key, string defaultValue = null);	
		bool RemoveSecureData(string key);
		bool SaveSecureData(string key, string value);
		bool SecureDataExists(string key);
    }
}
