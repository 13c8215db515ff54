/*
 * Options that ServerClientInfo reads for each connected client: UseSsl with Certificate turns on
 * the TLS handshake, a positive MaxBatchSizeInBytes selects the throttled sender, and a non-zero
 * MaxSendQueueSizeInBytes makes senders wait while the queue is full. The properties are
 * init-only, so a configured instance does not change while clients use it.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace BeldeVel.Core.NETStandard.Communication
{
    /// <summary>
    /// The defaults turn throttling, TLS and the queue limit off; MaxBatchSizeInBytes values of
    /// zero or below also mean no throttling.
    /// </summary>
    public record ServerSocketOptions()
    {
        /// <summary>
        /// Indicates whether to use SSL/TLS for secure communication.
        /// </summary>
        public bool UseSsl { get; init; } = false;

        /// <summary>
        /// Maximum size of a batch in bytes that will be send at once. -1 is no limit.
        /// </summary>
        public int MaxBatchSizeInBytes { get; init; } = -1;

        /// <summary>
        /// Interval for the send timer in milliseconds.
        /// </summary>
        public int SendTimerInterval { get; init; } = 500;

        /// <summary>
        /// Interval for the monitor clients timer in milliseconds.
        /// </summary>
        public int MonitorClientsTimerInterval { get; init; } = 2000;

        /// <summary>
        /// Maximum size of the send queue in bytes. Zero means no limit.
        /// </summary>
        public ulong MaxSendQueueSizeInBytes { get; init; } = 0ul;

        /// <summary>
        /// The X509 Certificate Object or null if SSL is not used.
        /// </summary>
        public X509Certificate Certificate { get; init; } = null;

        /// <summary>
        /// The port number in which the server is running.
        /// </summary>
        public int PortNumber { get; init; } = 0;

        /// <summary>
        /// Schnittstelle zur Definition der Serverseitigen Heartbeat-Konfig (generisch)
        /// </summary>
        public HeartbeatConfiguration HeartbeatConfiguration { get; init; }
    }
}
