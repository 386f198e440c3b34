namespace SELLATIA.MobileSDK.Model
{
    public enum TravelSegmentType
	{
		/// <summary>
		/// Only Ground is numbered, so the rest follow on: Air is 2 and Header is 8. Zero names no
		/// member, yet it is the default value.
		/// </summary>
		Ground = 1, Air, Train, Car, Hotel, Stop, Mobile, Header,
		/// <summary>
		/// Upper-case names of the same values.
		/// </summary>
		GROUND = Ground, AIR = Air, TRAIN = Train, CAR = Car, HOTEL = Hotel, STOP = Stop, MOBILE = Mobile, HEADER = Header
	}
}
