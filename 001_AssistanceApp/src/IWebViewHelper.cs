/*
 * Read-only contract giving a base path string for web view content.
 */
namespace AssistanceApp
{
    public interface IWebViewHelper
    {
        string BasePath { get; }
    }
}
