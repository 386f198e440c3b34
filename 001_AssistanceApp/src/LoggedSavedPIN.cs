/*
 * Pairs an individual ID with a PIN as two settable strings.
 */
namespace AssistanceApp
{
	public class LoggedSavedPIN
	{
        public string IndividualID { get; set; }
        public string PIN { get; set; }
	}
}
