/*
 * Holds the server logging options as plain settable properties with no logic or validation, so
 * every combination of flags is accepted as set.
 */
namespace BeldeVel.Core.NETStandard.Logging
{
    using System;
    using System.Collections.Generic;
    using NLog.Config;


    public class ServerLoggingOptions
    {
        public string LogFolderName { get; set; }

        public string SoftwareId { get; set; }
        public string Environment { get; set; }
        public string SourceId { get; set; }

        /// <summary>
        ///     Determines if API logging is enabled.
        /// </summary>
        public bool EnableApiLogging { get; set; }

        /// <summary>
        ///     This configures which metrics events should as to be always logged for system
        ///     administration purposes. When API logging is disabled, only the metrics specified here will be logged.
        /// </summary>
        public IList<string> ApiMetricWhitelistWhenApiLoggingDisabled { get; set; }

        public bool EnableLogFileLogging { get; set; }

        /// <summary>
        /// This is the only setting that defaults to something other than false or null: it starts
        /// at -1.
        /// </summary>
        public long ArchiveAboveSize { get; set; } = -1;

        public bool EnableConsoleLogging { get; set; }
        public bool EnableMetricFileLogging { get; set; }
        public bool EnableMetricDebuggerLogging { get; set; }

        public bool EnableDebuggerLogging { get; set; }

        public bool EnableInternalLogging { get; set; }

        public bool ValidateEventIdsToApi { get; set; }

        /// <summary>
        /// Receives the NLog LoggingConfiguration; it stays null unless a caller assigns it.
        /// </summary>
        public Action<LoggingConfiguration> CustomizeConfigAction { get; set; }
        public bool FormatConsoleForCloudWatch { get; set; }
    }
}
