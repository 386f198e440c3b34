namespace AssistanceApp.Enums
{
    public enum MembershipUpdateSource
    {
        /// <summary>
        /// Update type ids sent with a profile change audit log, starting at 1. U1/CP is the
        /// prompt for an outdated or incomplete profile; UserInitiated is the user's own change.
        /// </summary>
        PromptOutDatedProfile = 1,
        UserInitiated = 2,
        AddProfile = 3,
        AddProfileUserInitiated = 4
    }
}
