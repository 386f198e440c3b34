/*
 * Maps the Clinic table of clinic contact and location details. It adds two display-only
 * properties marked Ignore, so SQLite stores no column for them. CountryName looks the country up
 * in Service.LocalCache by CountryID, and DisplayTitle joins that name with the clinic name.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Clinic")]
    public class Clinic_ORM : Base_ORM
    {
        public int ClinicID { get; set; }
        public string ClinicName { get; set; }
        public int CountryID { get; set; }
        public string CityName { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneNotes { get; set; }
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
        public string Address { get; set; }
        public string Hours { get; set; }
        public string Services { get; set; }
        [Ignore]
        public string DisplayTitle { 
            get { 
                try
                {
                    // For example, country "Kenya" and clinic "Central" give "Kenya, Central"; any
                    // exception from the country lookup yields an empty title.
                    return string.Format("{0}, {1}", CountryName, ClinicName);
                }
                catch (Exception)
                {
                    return "";
                }
            } 
        }
        [Ignore]
        public string CountryName 
        {
            get
            {
                // Reads the cache on every access; an exception here is only caught when this is
                // reached through DisplayTitle.
                return Service.LocalCache.GetCountry(CountryID).CountryName;
            }
        }
    }
}
