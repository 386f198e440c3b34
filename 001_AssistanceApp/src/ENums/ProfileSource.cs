/*
 * Profile entry points numbered 0 to 4, with Settings as the default.
 */
namespace AssistanceApp.Enums
{
    public enum ProfileSource
    {
        Settings = 0,
        Login, 
        Checkin, 
        Chat,
        Overlay
    }
}
