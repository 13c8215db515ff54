/*
 * Marks a request method with the duration warning and the log levels it is meant to be logged
 * at. Nothing reads the marks, so the attribute only takes them.
 */
namespace BeldeVel.ApiClientWrapper
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RequestDetails : Attribute
    {
        public enum eLogLevel
        {
            Overview,
            HttpOnly,
            RequestContent,
            ResponseContent
        }

        /// <param name="durationWarning">a DurationWarning.eWarning, or null for none</param>
        public RequestDetails(object durationWarning, eLogLevel[] logLevels)
        {
        }
    }

    public static class DurationWarning
    {
        public enum eWarning
        {
            Default
        }
    }
}
