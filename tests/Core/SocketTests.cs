/*
 * Runs the socket layer over loopback: ServerSocket with optional heartbeats and TLS against the
 * library's clients, a client wrapper exchanging gzipped JSON frames, a request sender, a
 * server-side message queue and the throttling helpers. Events arrive on other threads, so results
 * go into concurrent queues or locked builders, and the tests mostly wait with Until. The TLS
 * tests make a throwaway self-signed certificate by running openssl.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using BeldeVel.Core.NETStandard;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Serialization;
using Xunit;

namespace BeldeVel.Tests.Core;

public class SocketTests
{
    /// <summary>
    /// Binding port 0 makes the OS pick a free port, which is read back before the listener stops
    /// so the server under test can take it.
    /// </summary>
    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Polls every 20 ms until the condition holds, throwing TimeoutException once the deadline has
    /// passed, 5000 ms by default; a condition that is already true returns at once.
    /// </summary>
    internal static async Task Until(Func<bool> condition, int timeoutMs = 5000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("condition not met in time");
            await Task.Delay(20);
        }
    }

    private static ReadOnlyMemoryOwner<byte> Bytes(string text) => new(Encoding.UTF8.GetBytes(text));

    private static ServerSocket StartServer(int port, string heartbeat, bool useSsl = false, X509Certificate2 certificate = null)
    {
        // A null heartbeat means no HeartbeatConfiguration, and a null certificate means no
        // provider; the test fails unless the server starts.
        var server = new ServerSocket(port, heartbeat == null ? null : new HeartbeatConfiguration(100, () => Encoding.UTF8.GetBytes(heartbeat)),
            useSsl, certificate == null ? null : new CertificateProvider(certificate), -1, 100, 50);
        Assert.True(server.StartServer());
        return server;
    }

    private sealed class CertificateProvider(X509Certificate2 certificate) : IX509CertificateProvider
    {
        public X509Certificate GetCertificate() => certificate;
    }

    [Fact]
    public async Task ServerAndClientSocketTalkBothWaysKeepAliveOnHeartbeatsAndReconnectAfterADrop()
    {
        var port = FreePort();
        using var server = StartServer(port, "HB\n");
        var received = new ConcurrentQueue<string>();
        var connected = new ConcurrentQueue<Guid>();
        var disconnected = 0;
        server.MessageReceived += (_, e) => received.Enqueue(Encoding.UTF8.GetString(e.Message.ToArray()));
        server.ClientConnected += (_, e) => connected.Enqueue(e.ClientId);
        server.ClientDisconnected += (_, _) => Interlocked.Increment(ref disconnected);

        var client = new ClientSocket(new SocketConnectionInformation("127.0.0.1", port, false), 1000, true, Encoding.UTF8);
        var clientText = new StringBuilder();
        // The handler runs on another thread, so the builder is locked here and wherever it is
        // read.
        client.HandleDataReceived += (_, data) => { lock (clientText) clientText.Append(Encoding.UTF8.GetString(data.ToArray())); };
        try
        {
            Assert.True(client.ConnectToSocket());
            await Until(() => connected.Count == 1);
            Assert.True(client.SendData(Encoding.UTF8.GetBytes("hello\n")) > 0);
            await Until(() => received.Any(m => m.Contains("hello")));

            Assert.Equal(eServerSocketSendResult.Success, await server.SendData(Bytes("world\n"), connected.Single()));
            // An unknown client id is reported as NoClientFound instead of failing.
            Assert.Equal(eServerSocketSendResult.NoClientFound, await server.SendData(Bytes("x"), Guid.NewGuid()));
            await Until(() => { lock (clientText) return clientText.ToString().Contains("world"); });

            // Heartbeats every 100 ms keep the 1000 ms client timeout from firing.
            await Task.Delay(1500);
            // Still being Connected, having received HB and having only one ClientConnected
            // together show that no timeout or reconnect happened during the wait.
            Assert.Equal(eSocketConnectionStatus.Connected, client.ConnectionStatus);
            lock (clientText) Assert.Contains("HB", clientText.ToString());
            Assert.Single(connected);

            // A drop by the server is reported there, and the client connects again.
            server.DisconnectClient(connected.Single());
            // The client's reconnect appears as a second ClientConnected.
            await Until(() => disconnected == 1 && connected.Count == 2);
        }
        finally
        {
            client.EndConnection();
        }
    }

    /// <summary>
    /// A self-signed certificate for localhost, made with openssl (Mono has no CertificateRequest).
    /// </summary>
    internal static X509Certificate2 MakeCertificate()
    {
        // A GUID-named temp folder keeps runs apart and is deleted in finally, after the
        // certificate bytes are already in memory.
        var dir = Path.Combine(Path.GetTempPath(), "p003cert" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // Makes a 2048-bit RSA key without a passphrase and a self-signed CN=localhost
            // certificate valid for two days.
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {dir}/k.pem -out {dir}/c.pem -subj /CN=localhost -days 2");
            // Packs both into a PKCS#12 file with the -passout password, using SHA1 and 3DES for
            // key, certificate and MAC in place of openssl's defaults.
            Run("openssl", $"pkcs12 -export -out {dir}/c.pfx -inkey {dir}/k.pem -in {dir}/c.pem -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return new X509Certificate2(File.ReadAllBytes($"{dir}/c.pfx"), "test", X509KeyStorageFlags.Exportable);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    private static void Run(string file, string arguments)
    {
        using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true });
        // Reading standard error to the end before WaitForExit keeps the child from blocking on a
        // full pipe; any non-zero exit code fails the test.
        process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    private sealed class TrustingClientSocketAsync(SocketConnectionInformation information, X509Certificate expected)
        : ClientSocketAsync(information, 5000)
    {
        /// <summary>
        /// Accepts the certificate only when its hash equals the expected one, whatever policy
        /// errors the default check found for the self-signed root.
        /// </summary>
        protected override bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            => certificate.GetCertHashString() == expected.GetCertHashString();
    }

    [Fact]
    public async Task TlsServerSocketServesATrustingClientAndSslTcpClientRefusesAnUntrustedCertificate()
    {
        var certificate = MakeCertificate();
        var port = FreePort();
        // With TLS on but no certificate provider the server refuses to start, and the next line
        // can still bind the same port.
        Assert.False(new ServerSocket(port, null, true, null, -1).StartServer());
        using var server = StartServer(port, null, true, certificate);
        var received = new ConcurrentQueue<string>();
        server.MessageReceived += (_, e) => received.Enqueue(Encoding.UTF8.GetString(e.Message.ToArray()));

        var sslClient = new SslTcpClient(new SocketConnectionInformation("localhost", port, true), 0, 0);
        // Without a trust override the self-signed certificate is rejected, and the status becomes
        // ConnectionFailedToInitiate.
        Assert.False(sslClient.ConnectToSocket());
        Assert.Equal(eSocketConnectionStatus.ConnectionFailedToInitiate, sslClient.ConnectionStatus);

        var client = new TrustingClientSocketAsync(new SocketConnectionInformation("localhost", port, true), certificate);
        // The hash check lets this client accept the certificate that SslTcpClient refused; the
        // server then reads the decrypted text.
        Assert.True(await client.ConnectToSocketAsync());
        Assert.True(await client.SendDataAsync(Encoding.UTF8.GetBytes("secret\n")) > 0);
        await Until(() => received.Any(m => m.Contains("secret")));
        await client.EndConnectionAsync();
        Assert.Equal(eSocketConnectionStatus.NotConnected, client.ConnectionStatus);
    }

    [Fact]
    public async Task ServerDeliversWhatClientsSentBeforeTheyClosed()
    {
        var port = FreePort();
        using var server = StartServer(port, null);
        var received = new ConcurrentQueue<string>();
        var disconnected = 0;
        server.MessageReceived += (_, e) => received.Enqueue(Encoding.UTF8.GetString(e.Message.ToArray()));
        server.ClientDisconnected += (_, _) => Interlocked.Increment(ref disconnected);
        // Each raw client writes its six bytes, such as "bye 0\n", and is disposed at once, so the
        // server must deliver data that arrived just before the close.
        for (var i = 0; i < 5; i++)
            using (var client = new TcpClient("127.0.0.1", port)) client.GetStream().Write(Encoding.UTF8.GetBytes($"bye {i}\n"), 0, 6);
        await Until(() => disconnected == 5);
        // Clients run concurrently, so messages are sorted before comparing, and each must arrive
        // whole in a single event.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => $"bye {i}\n"), received.OrderBy(m => m));
    }

    [Fact]
    public async Task SslTcpClientKeepsReadingAfterADataHandlerSlowerThanItsTimeout()
    {
        var certificate = MakeCertificate();
        var port = FreePort();
        using var server = StartServer(port, "HB\n", true, certificate);
        // Mono's TLS trusts the PEM files here, named by OpenSSL's subject hash (of CN=localhost).
        var trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
        var anchor = Path.Combine(Directory.CreateDirectory(trust).FullName, "ce275665.0");
        // The PEM is the base64 of the raw certificate bytes between the standard markers; the
        // file is removed in finally.
        File.WriteAllText(anchor, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData) + "\n-----END CERTIFICATE-----\n");
        var client = new SslTcpClient(new SocketConnectionInformation("localhost", port, true), 1000, 0);
        var calls = 0;
        // Only the first call sleeps, 1600 ms against the 1000 ms timeout; the 100 ms heartbeats
        // keep data coming, so a second call shows that reading went on.
        client.HandleDataReceived += (_, _) => { if (Interlocked.Increment(ref calls) == 1) Thread.Sleep(1600); };
        try
        {
            Assert.True(client.ConnectToSocket());
            // 4000 ms covers the 1600 ms sleep plus the next heartbeat.
            await Until(() => calls > 1, 4000);
        }
        finally
        {
            client.EndConnection();
            File.Delete(anchor);
        }
    }

    public record Lap(string Car, double Seconds);

    [Fact]
    public async Task WrapperReceivesGzippedJsonFramesSkipsHeartbeatsSendsTypedMessagesAndReconnects()
    {
        var port = FreePort();
        using var server = StartServer(port, "HB\n");
        var serializer = new GzippedJsonSerializer<Lap>(new JsonSerializerOptions());
        var clients = new ConcurrentQueue<Guid>();
        var received = new ConcurrentQueue<Lap>();
        var buffer = new StringReceiveBuffer("\n");
        server.ClientConnected += (_, e) => clients.Enqueue(e.ClientId);
        server.MessageReceived += (_, e) =>
        {
            // A chunk can hold several frames or part of one, so every complete frame is drained
            // and disposed after decoding.
            buffer.ReceiveData(e.Message);
            while (buffer.TryReadMessage(out var frame)) using (frame) received.Enqueue(serializer.Deserialize(frame.Memory));
        };

        // Uses the server's delimiter and serializer; the heartbeat text is given without its
        // delimiter.
        var wrapper = new ClientSocketAsyncWrapper<Lap>(new ClientSocket2WrapperInitializationObject<Lap>
        {
            SocketConnectionInformation = new SocketConnectionInformation("127.0.0.1", port, false),
            TimeoutDuration = 2000,
            Delimiter = "\n",
            HeartbeatMessage = "HB",
            MessageSerializer = serializer
        });
        try
        {
            wrapper.Start();
            await Until(() => clients.Count == 1 && wrapper.ConnectionStatus == eSocketConnectionStatus.Connected);
            await server.SendData(serializer.Serialize(new Lap("7", 91.25), "\n"u8), clients.Single());
            await Until(() => wrapper.ReceiveQueue.Count == 1);
            // The 300 ms wait lets several heartbeats arrive, so still finding only the one Lap
            // shows they were not queued.
            await Task.Delay(300);
            // GetReceiveMessages returns the queued messages and empties the queue.
            Assert.Equal(new[] { new Lap("7", 91.25) }, wrapper.GetReceiveMessages());
            Assert.Empty(wrapper.ReceiveQueue);

            // The wrapper serializes and frames this Lap, and the server-side buffer above decodes
            // it.
            await wrapper.SendDataAsync(new Lap("12", 88.5));
            await Until(() => received.Count == 1);
            Assert.Equal(new Lap("12", 88.5), received.Single());

            // After a drop by the server the wrapper flushes and connects again by itself.
            server.DisconnectClient(clients.Single());
            await Until(() => clients.Count == 2 && wrapper.ConnectionStatus == eSocketConnectionStatus.Connected, 10000);
        }
        finally
        {
            await wrapper.DisconnectAsync();
        }
    }

    [Fact]
    public async Task RequestSenderGetsOneReplyAndReportsAServerThatIsNotThere()
    {
        var port = FreePort();
        using var server = StartServer(port, "HB\n");
        // Echo server: replies on the same client with re: and the request text, trailing newline
        // removed, framed with a newline.
        server.MessageReceivedAsync += async (_, e) =>
            await server.SendData(Bytes("re:" + Encoding.UTF8.GetString(e.Message.ToArray()).TrimEnd('\n') + "\n"), e.ClientId);
        var previous = SynchronizationContext.Current;
        // A plain context is current while the first sender is built, unlike the second, which is
        // made on a pool thread; the earlier context is restored in finally.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            var results = new ConcurrentQueue<ClientSocketRequestResult>();
            var sender = new ClientSocketRequestSender(new SocketConnectionInformation("127.0.0.1", port, false), 5000, "\n", "HB");
            // Built on a pool thread, which has no synchronization context.
            var nowhere = await Task.Run(() => new ClientSocketRequestSender(new SocketConnectionInformation("127.0.0.1", FreePort(), false), 2000, "\n", "HB"));
            await sender.Send(Encoding.UTF8.GetBytes("ping"), results.Enqueue);
            await Until(() => results.Count == 1);
            // The 300 ms wait checks that the callback ran only once; the reply holds re:ping with
            // its delimiter stripped.
            await Task.Delay(300);
            var reply = Assert.Single(results);
            Assert.Equal(eClientSocketRequestResultState.Completed, reply.ClientSocketRequestResultState);
            Assert.Equal("re:ping", Encoding.UTF8.GetString(reply.ReceivedData.ToArray()));

            // Sending again replaces the earlier request and is answered too.
            var second = new ConcurrentQueue<ClientSocketRequestResult>();
            await sender.Send(Encoding.UTF8.GetBytes("pong"), second.Enqueue);
            await Until(() => second.Count == 1);
            Assert.Equal((eClientSocketRequestResultState.Completed, "re:pong"), (second.Single().ClientSocketRequestResultState, Encoding.UTF8.GetString(second.Single().ReceivedData.ToArray())));

            var failed = new ConcurrentQueue<ClientSocketRequestResult>();
            // Nothing listens on this fresh port, so the callback reports CouldNotConnect.
            await nowhere.Send(Encoding.UTF8.GetBytes("ping"), failed.Enqueue);
            await Until(() => failed.Count == 1);
            Assert.Equal(eClientSocketRequestResultState.CouldNotConnect, failed.Single().ClientSocketRequestResultState);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    [Fact]
    public async Task ServerQueueReleasesWholeMessagesPerClientInOrderOnItsTimer()
    {
        var port = FreePort();
        using var server = StartServer(port, null);
        // The queue splits each client's data on newline and raises one AsyncQueueTimerTick per
        // complete message.
        var queue = new AsyncSocketServerQueue(100, server, "\n");
        var ticks = new ConcurrentQueue<AsyncQueueTimerTickEventArgs>();
        queue.AsyncQueueTimerTick += (_, e) => ticks.Enqueue(e);
        using var client = new TcpClient("127.0.0.1", port);
        var stream = client.GetStream();
        // a and b are complete and give two ticks; the trailing c is held until d\n completes it
        // as cd.
        stream.Write(Encoding.UTF8.GetBytes("a\nb\nc"), 0, 5);
        await Until(() => ticks.Count == 2);
        stream.Write(Encoding.UTF8.GetBytes("d\n"), 0, 2);
        await Until(() => ticks.Count == 3);
        Assert.Equal(new[] { "a", "b", "cd" }, ticks.Select(t => t.Data));
        // All three came from one TcpClient, so they share one client id.
        Assert.Single(ticks.Select(t => t.ClientId).Distinct());
    }

    [Fact]
    public async Task ThrottledSenderDelaysTheSendThatFillsTheBatchWindow()
    {
        // Allows 10 bytes per 400 ms window: the first 6 bytes go at once, but 6 more would make
        // 12, so the second send waits for the next window, at least 350 ms in all.
        var sender = new ThrottledSender(new ServerSocketOptions { MaxBatchSizeInBytes = 10, SendTimerInterval = 400 });
        var stream = new MemoryStream();
        var watch = System.Diagnostics.Stopwatch.StartNew();
        await sender.SendThrottledAsync(stream, new byte[6], CancellationToken.None);
        var first = watch.ElapsedMilliseconds;
        await sender.SendThrottledAsync(stream, new byte[6], CancellationToken.None);
        Assert.True(first < 200, $"first send took {first} ms");
        Assert.True(watch.ElapsedMilliseconds >= 350, $"second send took {watch.ElapsedMilliseconds} ms");
        // Both sends reach the stream despite the wait.
        Assert.Equal(12, stream.Length);
        // An already-cancelled token throws OperationCanceledException or a subclass such as
        // TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => sender.SendThrottledAsync(stream, new byte[1], new CancellationToken(true)));
    }

    [Fact]
    public async Task BackoffThrottlerDelaysEachClientPastItsFreeRequestsUpToTheCeiling()
    {
        // Each client gets two calls without delay; after that the delay grows, about 200 ms for
        // the third call and 300 ms, the ceiling, for the fourth.
        var throttler = new BeldeVel.Core.NETStandard.Helpers.BackoffThrottler(2, TimeSpan.FromSeconds(30), TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(300), TimeSpan.FromMinutes(1));
        // The work completes at once, so the elapsed time is the throttler's delay.
        async Task<long> Time(string client)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            await throttler.ExecuteAsync(client, () => Task.CompletedTask);
            return watch.ElapsedMilliseconds;
        }
        // && runs the second call only if the first was fast; a slow first call fails the
        // assertion anyway.
        Assert.True(await Time("a") < 150 && await Time("a") < 150);
        Assert.InRange(await Time("a"), 180, 290);
        Assert.InRange(await Time("a"), 280, 600);
        // Client b keeps its own count, so its first call is not delayed.
        Assert.True(await Time("b") < 150);
        // A whitespace-only client id is rejected.
        await Assert.ThrowsAsync<ArgumentException>(() => throttler.ExecuteAsync(" ", () => Task.CompletedTask));
    }
}
