/*
 * State shared by the message-level socket wrappers: the framing (a delimiter and a heartbeat
 * frame to skip), the message serializer, and the queue that received messages go to. The
 * initialization object carries what a wrapper needs to build its socket.
 */
using BeldeVel.Core.NETStandard.Extensions;
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Communication
{
    public class ClientSocket2WrapperInitializationObject<TMessage>
    {
        public SocketConnectionInformation SocketConnectionInformation { get; set; }

        /// <summary>
        /// Milliseconds without data after which the socket ends the connection; 0 means no limit.
        /// </summary>
        public int TimeoutDuration { get; set; }

        public string Delimiter { get; set; } = "\n";

        public string HeartbeatMessage { get; set; } = "";

        public ISocketMessageSerializer<TMessage> MessageSerializer { get; set; }

        public bool ResetConnectionIfMessageDeserializationFailure { get; set; }
    }

    public abstract class ClientSocket2WrapperBase<TMessage>
    {
        protected static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
        protected bool _isConnected;
        protected readonly StringReceiveBuffer _receiveBuffer;
        protected readonly ReadOnlyMemory<byte> _heartbeatMessage;
        protected readonly ISocketMessageSerializer<TMessage> _messageSerializer;
        protected readonly bool _resetConnectionIfMessageDeserializationFailure;

        protected ClientSocket2WrapperBase(ClientSocket2WrapperInitializationObject<TMessage> initObject)
        {
            _receiveBuffer = new StringReceiveBuffer(initObject.Delimiter);
            _heartbeatMessage = System.Text.Encoding.UTF8.GetBytes(initObject.HeartbeatMessage);
            _messageSerializer = initObject.MessageSerializer;
            _resetConnectionIfMessageDeserializationFailure = initObject.ResetConnectionIfMessageDeserializationFailure;
        }

        public ConcurrentQueue<TMessage> ReceiveQueue { get; } = new();

        public List<TMessage> GetReceiveMessages() => ReceiveQueue.ToListAndClear();
    }
}
