/*
 * Three reachability states numbered 0 to 2, with NotReachable as the default.
 */
namespace AssistanceApp.Enums
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }
}
