/*
 * Calling contract whose MakeCall takes a phone number and returns an int.
 */
namespace AssistanceApp.Services
{
    public interface IVOIPService
    {
        int MakeCall(string phoneNumber);
    }
}
