/*
 * Tab change sources: NoAction is 0 and the remaining four values are numbered 1 to 4.
 */
namespace AssistanceApp.Enums
{
    public enum ChangeTabSource
    {
        NoAction = 0,
        SecurityQuestion, 
        PINVerification,
        PopUPClose,
        Notification
    }
}
