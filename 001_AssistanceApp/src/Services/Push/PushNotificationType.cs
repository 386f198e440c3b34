/*
 * Push states numbered 0 to 7 implicitly, so the default value is Terminated, not Unknown.
 */
namespace AssistanceApp.Services.Push
{
    public enum PushNotificationType
    {
        Terminated,
        Foreground,
        BackgroundiOS,
        BackgroundAndroid,
        TerminatedAndroid,
        TerminatediOS,
        Background,
        Unknown
    }
}
