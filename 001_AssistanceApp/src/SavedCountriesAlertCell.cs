namespace AssistanceApp
{
	/// <summary>
	/// Alert row of the saved-countries list; the title names the alert's country.
	/// </summary>
	public class SavedCountriesAlertCell : AlertCellBase
	{
		public SavedCountriesAlertCell() : base()
		{
			ShowCountry = true;
			ShowDisclosure = false;
			DrawCell();
		}
	}
}
