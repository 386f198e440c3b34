/*
 * Two user states, with NewUser as 0 and the default value.
 */
namespace AssistanceApp.Enums
{
    public enum UserSource
    {
        NewUser = 0,
        LoggedUser
    }
}
