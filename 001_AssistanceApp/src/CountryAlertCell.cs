namespace AssistanceApp
{
	/// <summary>
	/// Alert row of one country's alert list.
	/// </summary>
	public class CountryAlertCell : AlertCellBase
	{
		public CountryAlertCell() : base()
		{
			ShowDisclosure = false;
			DrawCell();
		}
	}
}
