/*
 * Extends the NLog logger with level-named methods that tag each event with an id and, when set,
 * an environment name held in a static shared by all instances. Every public method checks its
 * level's enabled flag first, so no event is built for a disabled level. Exception overloads go
 * through AddLogEventInfo, and the Ext variants without an exception go through
 * AddLogEventInfoExt; both are virtual and end in Log.
 */
using NLog;
using System;

namespace BeldeVel.Core.Logging
{
    public class ExtendedLogger : Logger
    {
        #region Public Static Functions

        /// <summary>
        /// Static, so one value applies to every ExtendedLogger; events logged while it is null or
        /// empty carry no Environment property.
        /// </summary>
        public static string Environment { get; set; }

        #endregion

        #region Public Functions

        public void Trace(Exception exception, string id, string message)
        {
            if (IsTraceEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Trace);
            }
        }

        public void TraceExt(string id, string message)
        {
            if (IsTraceEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Trace);
            }
        }

        public void Debug(Exception exception, string id, string message)
        {
            if (IsDebugEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Debug);
            }
        }

        public void DebugExt(string id, string message)
        {
            if (IsDebugEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Debug);
            }
        }

        public void Info(Exception exception, string id, string message)
        {
            if (IsInfoEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Info);
            }
        }

        public void InfoExt(string id, string message)
        {
            if (IsInfoEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Info);
            }
        }

        public void Warn(Exception exception, string id, string message)
        {
            if (IsWarnEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Warn);
            }
        }

        public void WarnExt(string id, string message)
        {
            if (IsWarnEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Warn);
            }
        }

        public void Error(Exception exception, string id, string message)
        {
            if (IsErrorEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Error);
            }
        }

        public void ErrorExt(string id, string message)
        {
            if (IsErrorEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Error);
            }
        }

        public void Fatal(Exception exception, string id, string message)
        {
            if (IsFatalEnabled)
            {
                AddLogEventInfo(exception, id, message, LogLevel.Fatal);
            }
        }

        public void FatalExt(string id, string message)
        {
            if (IsFatalEnabled)
            {
                AddLogEventInfoExt(id, message, LogLevel.Fatal);
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Builds an event at the given level, named after this logger, with the exception attached
        /// for layouts to render, then logs it.
        /// </summary>
        protected virtual void AddLogEventInfo(Exception Exception, string id, string message, LogLevel level)
        {
            var logEventInfo = new LogEventInfo(level, Name, null, message, new object[0], Exception);
            // EventId is set even when id is null, so the key is always present on the event.
            logEventInfo.Properties["EventId"] = id;
            // Environment is read at log time, so changing it affects later events from all
            // loggers.
            if (!String.IsNullOrEmpty(Environment))
            {
                (logEventInfo.Properties)["Environment"] = Environment;
            }
            // Log sends the prepared event through the targets configured for this logger.
            Log(logEventInfo);
        }

        /// <summary>
        /// Follows the same steps as AddLogEventInfo but uses the message-only constructor, so the
        /// event carries no exception.
        /// </summary>
        protected virtual void AddLogEventInfoExt(string id, string message, LogLevel level)
        {
            var logEventInfo = new LogEventInfo(level, Name, message);
            (logEventInfo.Properties)["EventId"] = id;
            if (!String.IsNullOrEmpty(Environment))
            {
                (logEventInfo.Properties)["Environment"] = Environment;
            }
            Log(logEventInfo);
        }
        #endregion
    }
}
