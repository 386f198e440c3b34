/*
 * Read-only contract supplying a device identifier string to shared code.
 */
namespace AssistanceApp
{
    public interface IDevice
    {
        string DeviceId { get; }
    }
}
