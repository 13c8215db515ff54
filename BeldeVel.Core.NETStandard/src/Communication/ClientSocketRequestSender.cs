/*
 * Sends one delimited request over a new client socket and reports one outcome through a callback
 * posted to the synchronization context captured at construction, or to the thread pool when
 * there is none. Send ends any earlier request, connects, and writes the payload with the
 * delimiter appended. Replies come into the data handler, which splits the byte stream into
 * delimited messages, skips heartbeat messages and treats the first other message as the reply.
 * The outcome paths call Cancel, which unhooks the handlers, closes the socket and clears the
 * receive buffer, so that socket's later events are no longer handled.
 */
using BeldeVel.Core.NETStandard.Async;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication
{
    public class ClientSocketRequestSender
    {
        /// <summary>
        /// Every result is posted through this context, so the callback runs on the context that
        /// was current when the sender was built, or on the thread pool when none was.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        private ClientSocketAsync _socket;
        private Action<ClientSocketRequestResult> _receiveCallback;
        private readonly ReadOnlyMemory<byte> _delimiter;
        /// <summary>
        /// Collects bytes across DataReceived calls until a delimiter completes a message; a
        /// partial message stays here until more bytes arrive.
        /// </summary>
        private readonly StringReceiveBuffer _stringReceiveBuffer;
        private readonly ReadOnlyMemory<byte> _heartbeatMessage;
        /// <summary>
        /// Stays false until this request's connect attempt has returned, so status changes raised
        /// while connecting are ignored.
        /// </summary>
        private bool _hasConnected;
        private readonly SocketConnectionInformation _socketConnectionInformation;
        private readonly int _timeoutDuration;

        public ClientSocketRequestSender(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration, string delimiter, string heartbeatMessage)
        {
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            _delimiter = System.Text.Encoding.UTF8.GetBytes(delimiter);
            _heartbeatMessage = System.Text.Encoding.UTF8.GetBytes(heartbeatMessage);
            _socketConnectionInformation = aSocketConnectionInformation;
            _timeoutDuration = aTimeoutDuration;
            _stringReceiveBuffer = new StringReceiveBuffer(delimiter);
        }

        /// <summary>
        /// After a connect attempt, any status other than Connected ends the request with Failed.
        /// </summary>
        private async Task _socket_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (!_hasConnected)
            {
                // if there was an error connecting, it is handled in the ConnectToSocketAsync method
                // if we cancel it should be Failed
                return;
            }

            if (e.ConnectionStatus != eSocketConnectionStatus.Connected)
            {
                await Cancel().ConfigureAwait(false);

                _syncContext.Post(_ =>
                {
                    _receiveCallback?.Invoke(new ClientSocketRequestResult(eClientSocketRequestResultState.Failed, null));
                }, null);
            }
        }

        private async Task _socket_DataReceived(object sender, ReadOnlyMemory<byte> e)
        {
            _stringReceiveBuffer.ReceiveData(e);

            // One network chunk can hold several delimited messages, or only part of one.
            while (_stringReceiveBuffer.TryReadMessage(out var messageOwner) == true)
            {
                using (messageOwner)
                {
                    // Heartbeat messages are compared byte for byte and skipped; the first other
                    // message is taken as the reply.
                    if (!messageOwner.Memory.Span.SequenceEqual(_heartbeatMessage.Span))
                    {
                        // Cancel runs before the callback is posted, so messages that follow on
                        // this socket are no longer handled.
                        await Cancel().ConfigureAwait(false);
                        var data = messageOwner.Memory.ToArray(); // needed because messageOwner will be disposed after the using block

                        _syncContext.Post(_ =>
                        {
                            _receiveCallback?.Invoke(new ClientSocketRequestResult(eClientSocketRequestResultState.Completed, data));
                        }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns once the request has been written, not when the reply arrives; the outcome
        /// arrives later through receiveCallback. Calling it again ends the earlier request and
        /// replaces its callback.
        /// </summary>
        public async Task Send(ReadOnlyMemory<byte> data, Action<ClientSocketRequestResult> receiveCallback)
        {
            await Cancel().ConfigureAwait(false);

            _receiveCallback = receiveCallback;
            _hasConnected = false;

            _socket = new ClientSocketAsync(_socketConnectionInformation, _timeoutDuration);
            _socket.HandleDataReceived += _socket_DataReceived;
            _socket.ConnectionStatusChanged += _socket_ConnectionStatusChanged;

            try
            {
                var connectionSuccess = await _socket.ConnectToSocketAsync().ConfigureAwait(false);

                _hasConnected = true;

                if (connectionSuccess == false)
                {
                    await Cancel().ConfigureAwait(false);

                    _syncContext.Post(_ =>
                    {
                        _receiveCallback?.Invoke(new ClientSocketRequestResult(eClientSocketRequestResultState.CouldNotConnect, null));
                    }, null);

                    return;
                }

                // With a 5-byte payload and a 1-byte delimiter, this builds a 6-byte array whose
                // last byte is the delimiter.
                var dataWithDelimiter = new byte[data.Length + _delimiter.Length];
                data.CopyTo(dataWithDelimiter);
                _delimiter.CopyTo(dataWithDelimiter.AsMemory(data.Length));

                var dataLength = await _socket.SendDataAsync(dataWithDelimiter).ConfigureAwait(false);
                // A write that reports zero bytes sent is treated as a failed request.
                if (dataLength == 0)
                {
                    await Cancel().ConfigureAwait(false);

                    _syncContext.Post(_ =>
                    {
                        _receiveCallback?.Invoke(new ClientSocketRequestResult(eClientSocketRequestResultState.Failed, null));
                    }, null);

                    return;
                }
            }
            catch (Exception)
            {
                _syncContext.Post(_ =>
                {
                    _receiveCallback?.Invoke(new ClientSocketRequestResult(eClientSocketRequestResultState.Failed, null));
                }, null);
            }
        }

        /// <summary>
        /// Can be called when no request is in flight. Handlers are removed before the connection
        /// is ended, so a status change raised while closing is not reported as Failed.
        /// </summary>
        public async Task Cancel()
        {
            if (_socket != null)
            {
                _socket.ConnectionStatusChanged -= _socket_ConnectionStatusChanged;
                _socket.HandleDataReceived -= _socket_DataReceived;
                await _socket.EndConnectionAsync().ConfigureAwait(false);
            }

            // Clearing the buffer keeps leftover bytes of one request from being joined to the
            // next request's reply.
            _stringReceiveBuffer.Clear();
        }
    }

    public class ClientSocketRequestResult
    {
        /// <summary>
        /// Failure results pass null here, which becomes an empty ReceivedData.
        /// </summary>
        public ClientSocketRequestResult(eClientSocketRequestResultState clientSocketRequestResultState, ReadOnlyMemory<byte> receivedData)
        {
            ClientSocketRequestResultState = clientSocketRequestResultState;
            ReceivedData = receivedData;
        }

        public eClientSocketRequestResultState ClientSocketRequestResultState { get; }
        public ReadOnlyMemory<byte> ReceivedData { get; }
    }
}
