/*
 * Each member takes its integer from a MembershipUpdateSource member, so casting between the two
 * enums keeps the same number.
 */
namespace AssistanceApp.Enums
{
    public enum ProfileChangeAuditType
    {
        UpdateLoginU1 = (int)MembershipUpdateSource.PromptOutDatedProfile, 
        UpdateLoginUserAction = (int)MembershipUpdateSource.UserInitiated,
        CreateUserProfileU1 = (int)MembershipUpdateSource.AddProfile, 
        CreateUserProfileUserAction = (int)MembershipUpdateSource.AddProfileUserInitiated
    }
}
