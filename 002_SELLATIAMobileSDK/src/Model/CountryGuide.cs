using System.Collections.Generic;
using System.Linq;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// A country's guide: its ordered sections and the root pages of each category. The SDK
	/// tags each section's type and fills the root URLs.
	/// </summary>
	public class CountryGuide
	{
		public List<CountryGuideSection> Sections { get; set; }
		public string CountryGuideRootURL { get; set; }
		public string MedicalRootURL { get; set; }
		public string SecurityRootURL { get; set; }
		public string TravelRootURL { get; set; }
		public string CityRootURL { get; set; }

		public List<CountryGuideSection> MedicalSections
		{
			get { return SectionsOfType("M"); }
		}

		public List<CountryGuideSection> SecuritySections
		{
			get { return SectionsOfType("S"); }
		}

		public List<CountryGuideSection> TravelSections
		{
			get { return SectionsOfType("T"); }
		}

		List<CountryGuideSection> SectionsOfType(string sectionType)
		{
			return Sections?.Where(s => s.SectionType == sectionType).ToList();
		}

		/// <summary>
		/// The guide's language id for an app locale: its language part in lower case, e.g.
		/// "fr-FR" gives "fr"; no locale gives "en".
		/// </summary>
		public static string GetCountryGuideLanguage(string locale)
		{
			if (string.IsNullOrEmpty(locale))
			{
				return "en";
			}
			return locale.Split('-', '_')[0].ToLowerInvariant();
		}
	}

	public class CountryGuideSection
	{
		public int SectionID { get; set; }
		public string Title { get; set; }
		public string URL { get; set; }
		/// <summary>
		/// Set by the SDK: "O" overview (the first section), "M" medical, "S" security, "T" travel.
		/// </summary>
		public string SectionType { get; set; }
	}

	public class GetCountryGuideRequest
	{
		public int deviceId { get; set; }
		public int tssCountryId { get; set; }
		public int countryId { get; set; }
		public string locale { get; set; }
		public string membershipId { get; set; }
		public string membershipType { get; set; }
	}
}
