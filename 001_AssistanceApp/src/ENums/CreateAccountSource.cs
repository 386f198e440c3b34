/*
 * Two values with implicit numbers: CreateAccount is 0 and CompleteProfile is 1.
 */
namespace AssistanceApp.ENums
{
    public enum CreateAccountSource
    {
        CreateAccount,
        CompleteProfile
    }
}
