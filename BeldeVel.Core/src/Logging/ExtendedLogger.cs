/*
 * Extends the NLog logger with one pair of methods per level that takes an event id. One method of
 * each pair takes an exception and the Ext method does not; both check whether the level is
 * enabled and then build a LogEventInfo through the protected helpers below. Every event carries
 * the id as its EventId property, and when the static Environment value is set it also carries an
 * Environment property, so all loggers of this type tag their events the same way. The helpers are
 * virtual, so a subclass can change how events are built while the public level methods stay the
 * same.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using NLog;

namespace BeldeVel.Core.Logging;

/// <summary>
/// Makes the debugger step over these wrappers, so stepping into a log call continues in the caller
/// instead of inside the logger.
/// </summary>
[DebuggerStepThrough]
public class ExtendedLogger : Logger
{
    ///<summary>
    /// Debugging, used at design time only
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void Trace(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        // Checking the level first means a disabled level never allocates the LogEventInfo or its
        // property dictionary; the params array is still created at the call site.
        if (IsTraceEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Trace, args);
        }
    }

    ///<summary>
    /// Debugging, used at design time only
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void TraceExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        // The Ext variants are for calls without an exception; through AddLogEventInfoExt they
        // produce events with the same properties as the other overloads.
        if (IsTraceEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Trace, args);
        }
    }


    ///<summary>
    /// Debugging, used at design time only
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void Debug(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsDebugEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Debug, args);
        }
    }

    ///<summary>
    /// Debugging, used at design time only
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void DebugExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsDebugEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Debug, args);
        }
    }


    ///<summary>
    /// Normal application flow log statements
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void Info(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsInfoEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Info, args);
        }
    }

    ///<summary>
    /// Normal application flow log statements
    ///</summary>
    [MessageTemplateFormatMethod("message")]
    public void InfoExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsInfoEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Info, args);
        }
    }

    /// <summary>
    /// Warn statements
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void Warn(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsWarnEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Warn, args);
        }
    }


    /// <summary>
    /// Warn statements
    /// </summary>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void WarnExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsWarnEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Warn, args);
        }
    }

    /// <summary>
    /// Any error which is fatal to the operation, but not to the service or application (e.g. can't open a file).
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void Error(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsErrorEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Error, args);
        }
    }

    /// <summary>
    /// Any error which is fatal to the operation, but not to the service or application (e.g. can't open a file).
    /// </summary>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void ErrorExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsErrorEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Error, args);
        }
    }

    /// <summary>
    /// Any very severe error that will leave the application in an unstable state and probably doom the application.
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void Fatal(Exception? exception, string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsFatalEnabled)
        {
            AddLogEventInfo(exception, id, message, LogLevel.Fatal, args);
        }
    }

    /// <summary>
    /// Any very severe error that will leave the application in an unstable state and probably doom the application.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    [MessageTemplateFormatMethod("message")]
    public void FatalExt(string id, [Localizable(false)] string message, params object?[] args)
    {
        if (IsFatalEnabled)
        {
            AddLogEventInfoExt(id, message, LogLevel.Fatal, args);
        }
    }

    /// <summary>
    /// Shared by every ExtendedLogger in the process; null or empty means no Environment property
    /// is attached, so set it before logging starts if early events need the tag.
    /// </summary>
    public static string? Environment { get; set; }

    /// <summary>
    /// The message is a message template rendered with the factory's default culture, and args fill
    /// its holes in order, e.g. "URL not reachable: {AUrl}" with one argument yields an AUrl value;
    /// a null exception simply leaves the event without one.
    /// </summary>
    protected virtual void AddLogEventInfo(Exception? exception, string id, string? message, LogLevel level, params object?[] args)
    {
        LogEventInfo eventInfo = new(level, Name, Factory.DefaultCultureInfo, message, args, exception)
        {
            Properties = { ["EventId"] = id },
        };

        // set Environment - this is not allowed to set to empty oder null string via config file
        if (!string.IsNullOrEmpty(Environment))
        {
            eventInfo.Properties["Environment"] = Environment;
        }

        // Hands the prepared event to NLog under this logger's name, so the configured rules and
        // targets decide where it goes.
        Log(eventInfo);
    }

    /// <summary>
    /// Mirrors AddLogEventInfo without the exception; keep the two in step so that both kinds of
    /// call tag events identically.
    /// </summary>
    protected virtual void AddLogEventInfoExt(string id, string message, LogLevel level, params object?[] args)
    {
        LogEventInfo eventInfo = new(level, Name, Factory.DefaultCultureInfo, message, args)
        {
            Properties = { ["EventId"] = id },
        };

        // set Environment
        if (!string.IsNullOrEmpty(Environment))
        {
            eventInfo.Properties["Environment"] = Environment;
        }

        Log(eventInfo);
    }
}
