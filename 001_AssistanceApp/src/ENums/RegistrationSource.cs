/*
 * Registration entry points numbered 0 to 6, with Settings as the default.
 */
namespace AssistanceApp.Enums
{
    public enum RegistrationSource
    {
        Settings = 0,
        Login, 
        Checkin, 
        Chat,
        TravelItinerary,
        MembershipId,
        CompleteProfile
    }
}
