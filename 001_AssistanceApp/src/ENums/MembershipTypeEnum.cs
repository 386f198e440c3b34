/*
 * Numbering starts at 1, so a default value of 0 matches no member.
 */
namespace AssistanceApp.ENums
{
    public enum MembershipTypeEnum
    {
        Okta = 1,
        TT = 2,
        SponsoredTraveller = 3
    }
}
