/*
 * Location contract: IPosition holds a latitude and longitude pair that is fetched asynchronously,
 * alongside synchronous checks for device, app and always-on location.
 */
using System.Threading.Tasks;

namespace AssistanceApp.Services
{
    public interface IPosition
    {
        double Latitude { get; set; }
        double Longitude { get; set; }
    }

    public interface IISOSLocationService
    {
        Task<IPosition> GetPositionAsync();

        bool IsDeviceLocationEnabled();

        bool IsAppLocationEnabled();

        bool IsAppLocationAlwaysEnabled();
    }
}
