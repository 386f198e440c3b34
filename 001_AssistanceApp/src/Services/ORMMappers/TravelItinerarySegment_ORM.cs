/*
 * Stores one travel itinerary segment in the Travel table, copied from the SDK's
 * TravelItinerarySegment, and derives display strings from its raw columns. Dates are kept as
 * strings and parsed with Convert.ToDateTime each time a derived property is read, so the current
 * culture decides how they are read. SegmentType picks the supplier line, the date prefixes and
 * the icon. Ignore keeps every derived property except IsCompleted out of the table.
 */
using System;
using SQLite.Net.Attributes;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("Travel")]
    public class TravelItinerarySegment_ORM : Base_ORM
    {
        public TravelItinerarySegment_ORM() { }
        public TravelItinerarySegment_ORM(SELLATIA.MobileSDK.Model.TravelItinerarySegment item)
        {
            // The enum cast keeps the underlying value, so a value with no named member is still
            // stored and later falls to the default branches below.
            this.SegmentType = (SELLATIA.MobileSDK.Model.TravelSegmentType)item.segmentType;
            this.DepArr = item.depArr;
            this.Supplier = item.supplier;
            this.FlightNumber = item.flightNumber;
            this.OperatingAirline = item.operatingAirline;
            this.OperatingFlightNumber = item.operatingFlightNumber;
            this.ReservationCode = item.reservationCode;

            this.StartFacility = item.startFacility;
            this.StartDate = item.startDate;
            this.StartLocation = item.startLocation;

            this.EndDate = item.endDate;
            this.EndFacility = item.endFacility;
            this.EndLocation = item.endLocation;

        }

        public SELLATIA.MobileSDK.Model.TravelSegmentType SegmentType { get; set; }

        public string DepArr { get; set; }

        public string Supplier { get; set; }

        public string FlightNumber { get; set; }

        public string OperatingAirline { get; set; }

        public string OperatingFlightNumber { get; set; }

        public string ReservationCode { get; set; }

        public string StartDate { get; set; }

        public string StartFacility { get; set; }

        public string StartLocation { get; set; }

        public string EndDate { get; set; }

        public string EndFacility { get; set; }

        public string EndLocation { get; set; }
        /// <summary>
        /// Gives "StartLocation - EndLocation", for example "Paris - Rome", or only the start
        /// location when EndLocation is empty.
        /// </summary>
        [Ignore]
        public string DisplayTitle
        {
            get
            {
                string tripDisplay = StartLocation;

                if (!string.IsNullOrEmpty(EndLocation))
                    tripDisplay = string.Format("{0} - {1}", tripDisplay, EndLocation);

                return tripDisplay;
            }
        }
        /// <summary>
        /// Air segments add the flight number, so supplier "XY" with flight "123" gives "XY 123";
        /// other types show the supplier alone.
        /// </summary>
        [Ignore]
        public string SupplierDisplay
        {
            get
            {
                if (this.SegmentType == SELLATIA.MobileSDK.Model.TravelSegmentType.AIR)
                    return string.Format("{0} {1}", this.Supplier, this.FlightNumber);
                else
                    return this.Supplier;
            }
        }
        [Ignore]
        public string GroupingDate { 
            get
            {
                try
                {
                    // Drops the time so segments on the same day share a heading of day, short
                    // month and year; a StartDate that fails to parse gives an empty string.
                    return Convert.ToDateTime(StartDate).Date.ToString("dd MMM, yyyy");
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        [Ignore]
        public string StartDateDisplay
        {
            get
            {
                string formatedTime = this.StartDate;
                // Only non-empty values are reformatted, and there is no try here, so an
                // unparsable StartDate throws from this getter.
                if (!string.IsNullOrEmpty(this.StartDate))
                    formatedTime = Convert.ToDateTime(this.StartDate).ToString("dd MMM, yyyy hh:mm tt");

                var prefix = "";
                // Transport types get the departs phrase and hotels the check-in phrase; any other
                // type, such as HEADER or STOP, has no prefix.
                switch(SegmentType)
                {
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.AIR:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.GROUND:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.TRAIN:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.CAR:
                        prefix = string.Format("{0}: ", Phrases.Phrase_Travel_Departs);
                        break;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.HOTEL:
                        prefix = string.Format("{0}: ", Phrases.Phrase_Travel_Checkin);
                        break;
                }

                // For example, a hotel shows the check-in phrase, a colon and the formatted time;
                // an empty StartDate leaves only the prefix.
                return string.Format("{0}{1}", prefix, formatedTime);
            }
        }
        /// <summary>
        /// Mirrors StartDateDisplay for the end of the segment, with the arrives and check-out
        /// phrases and the same throw on an unparsable EndDate.
        /// </summary>
        [Ignore]
        public string EndDateDisplay
        {
            get
            {
                string formatedTime = this.EndDate;
                if (!string.IsNullOrEmpty(this.EndDate))
                    formatedTime = Convert.ToDateTime(this.EndDate).ToString("dd MMM, yyyy hh:mm tt");

                var prefix = "";
                switch (SegmentType)
                {
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.AIR:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.GROUND:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.TRAIN:
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.CAR:
                        prefix = string.Format("{0}: ", Phrases.Phrase_Travel_Arrives);
                        break;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.HOTEL:
                        prefix = string.Format("{0}: ", Phrases.Phrase_Travel_Checkout);
                        break;
                }

                return string.Format("{0}{1}", prefix, formatedTime);
            }
        }
        [Ignore]
        public string SegmentTypeImageSource
        {
            get
            {
                // Maps each segment type to its icon from AppImages; a type with no case here gets
                // an empty string.
                switch(SegmentType)
                {
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.AIR:
                        return AppImages.ICON_SegmentType_Air;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.HOTEL:
                        return AppImages.ICON_SegmentType_Hotel;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.GROUND:
                        return AppImages.ICON_SegmentType_Ground;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.CAR:
                        return AppImages.ICON_SegmentType_Car;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.TRAIN:
                        return AppImages.ICON_SegmentType_Train;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.HEADER:
                        return AppImages.ICON_SegmentType_Header;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.STOP:
                        return AppImages.ICON_SegmentType_Stop;
                    case SELLATIA.MobileSDK.Model.TravelSegmentType.MOBILE:
                        return AppImages.ICON_SegmentType_Mobile;
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// A segment counts as done from the day after its end date, or its start date when there
        /// is no end. An empty end date is treated the same as no end.
        /// </summary>
        public bool IsCompleted 
        {
            get
            {
                // Compares whole dates against the device's local day: a segment ending yesterday
                // counts as completed, and one ending today does not.
                if(string.IsNullOrEmpty(EndDate))
                    return Convert.ToDateTime(StartDate).Date <= DateTime.Now.Date.AddDays(-1);
                else
                    return Convert.ToDateTime(EndDate).Date <= DateTime.Now.Date.AddDays(-1);
            }
        }
    }
}
