/*
 * Holds the server's heartbeat settings in one of two modes, chosen by the constructor that is
 * called. Constant mode calls its function once during construction and keeps the result as
 * ConstantHeartbeatMessage for every client. Client-dependent mode keeps a function that takes a
 * client Guid and produces a message per client. Only the members of the chosen mode are set, so
 * users must check HeartbeatMode before using them.
 */
using System;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Communication
{
    /// <summary>
    /// Konfiguration für die heartbeat Funktion des SocketServers
    /// </summary>
    public class HeartbeatConfiguration
    {
        /// <summary>
        /// Konstruktor für die HeartbeatConfiguration mit einer client unabhängigen konstanten Nachricht.
        /// </summary>
        /// <param name="interval">Zeit in Millisekunden, bis ein Heartbeat an die Applikation gesendet wird</param>
        /// <param name="constantHeartbeat">Die Funktion die bei Ablauf des Timers ausgeführt wird und die nachricht zurückliefert, die immer an alle Clients gesendet wird</param>
        public HeartbeatConfiguration(int interval, Func<ReadOnlyMemory<byte>> constantHeartbeat)
        {
            // ClientDependentHeartbeat stays null in this mode.
            HeartbeatMode = eHeartbeatMode.Constant;
            Interval = interval;
            ConstantHeartbeat = constantHeartbeat;
            // The function runs here, during construction, so it must be ready to produce its
            // message before the configuration exists; later heartbeats can reuse this one stored
            // message.
            ConstantHeartbeatMessage = new ReadOnlyMemoryOwner<byte>(constantHeartbeat());
        }

        /// <summary>
        /// Konstruktor für die HeartbeatConfiguration mit einer client abhängigen konstanten Nachricht.
        /// </summary>
        /// <param name="interval">Zeit in Millisekunden, bis ein Heartbeat an die Applikation gesendet wird</param>
        /// <param name="clientDependentHeartbeat">Die Funktion die bei Ablauf des Timers ausgeführt wird und die nachricht zurückliefert, um jeden Client einzeln anzusprechen</param>
        public HeartbeatConfiguration(int interval, Func<Guid, ReadOnlyMemory<byte>> clientDependentHeartbeat)
        {
            // ConstantHeartbeat and ConstantHeartbeatMessage stay null in this mode.
            HeartbeatMode = eHeartbeatMode.ClientDependent;
            Interval = interval;
            // Interval is stored as given, in milliseconds, without a range check.
            ClientDependentHeartbeat = clientDependentHeartbeat;
        }

        /// <summary>
        /// Die Heartbeat-Methode, konstant oder client-abhängig
        /// </summary>
        public eHeartbeatMode HeartbeatMode { get; }

        /// <summary>
        /// Zeit in Millisekunden, bis ein Heartbeat an die Applikation gesendet wird
        /// </summary>
        public int Interval { get; }

        /// <summary>
        /// Die Funktion die bei Ablauf des Timers aufgerufen wird (konstanter Heartbeat)
        /// </summary>
        public Func<ReadOnlyMemory<byte>> ConstantHeartbeat { get; }

        /// <summary>
        /// Die Funktion die bei Ablauf des Timers pro Client aufgerufen wird (Client-abhängiger Heartbeat)
        /// </summary>
        public Func<Guid, ReadOnlyMemory<byte>> ClientDependentHeartbeat { get; }

        /// <summary>
        /// Die einmalig erzeugte Nachricht des konstanten Heartbeats
        /// </summary>
        public IReadOnlyMemoryOwner<byte> ConstantHeartbeatMessage { get; }
    }
}
