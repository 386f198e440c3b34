/*
 * Members without a number continue from Android = 2, so WindowsPhone is 3 and NetCore is 5.
 */
namespace AssistanceApp.Enums
{
    public enum Platform
    {
        Unknown = 0,

        iOS = 1,

        Android = 2,

        WindowsPhone,

        WindowUniversal,

        NetCore 

    }
}
