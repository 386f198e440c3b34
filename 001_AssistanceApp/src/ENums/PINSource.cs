/*
 * Eleven PIN flow steps numbered 0 to 10 in declared order, with Create as the default.
 */
namespace AssistanceApp.Enums
{
    public enum PINSource
    {
        Create = 0,
        ReEnter,
        Verification,
        ChangeEnterCurrentPIN,
        ChangeCreateNewPIN,
        ChangeConfirmNewPIN,
        ForgotCreateNewPIN,
        ForgotConfirmNewPIN,
        UpdateSecurityQuestion,
        SetCreateNewPIN,
        SetConfirmNewPIN
    }
}
