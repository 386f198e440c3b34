/*
 * NONE is 2; the default value 0 is NavigateToRegister, not NONE.
 */
namespace AssistanceApp.Enums
{
    public enum TCNavigationEnum
    {
        NavigateToRegister = 0, 
        NavigateToHomeAutoEnableCheckIn,
        NONE
    }
}
