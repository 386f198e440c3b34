/*
 * Default is 0, so an uninitialized HelpSource equals Default.
 */
namespace AssistanceApp.Enums
{
    public enum HelpSource
    {
        Default = 0,
        ForgotSecurityAnswer
    }
}
