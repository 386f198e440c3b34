/*
 * EnableAutoEmergency is 0, so the default value is EnableAutoEmergency, not NONE.
 */
namespace AssistanceApp.ENums
{
    public enum PushSettingsSource
    {
        EnableAutoEmergency, 
        NONE
    }
}
