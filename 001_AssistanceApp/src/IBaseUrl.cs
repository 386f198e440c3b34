/*
 * Read-only contract exposing two path strings, MapHtmlPath and AlertDetailHTML.
 */
namespace AssistanceApp
{
    public interface IBaseUrl
    {
        string MapHtmlPath { get; }
        string AlertDetailHTML { get; }
    }
}
