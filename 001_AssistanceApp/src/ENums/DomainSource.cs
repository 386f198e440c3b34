/*
 * Two explicitly numbered values, UniqueDomain 0 and NonUniqueDomain 1.
 */
namespace AssistanceApp.Enums
{
    public enum DomainSource
    {
        UniqueDomain = 0,
        NonUniqueDomain = 1
    }
}
