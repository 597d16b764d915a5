// Stand-in for the game's server endpoints: one HTTP listener on 127.0.0.1 for the encrypted API
// (POST /api/), the asset host and picture URLs (GET) and the WebSocket, startable in-process by
// tests (new Server().Start() ... Stop()) or as the program. The address comes from the environment
// variable SLOTS_SERVER (default http://127.0.0.1:5080); only its port is used, the listener is
// always bound to the loopback address. Any Host header is accepted, as the client's WWW and
// WebSocket stand-ins keep the original one.
//
// API protocol (the mirror of the client's RequestCryptography): form fields data, key, finger_print
// (base64): key = AES-256 key, data = IV(16) || AES-CBC-PKCS7(UTF-8 query JSON), finger_print =
// SHA-256(query JSON); the reply is {"data", "finger_print"} made the same way with the same key.
// A form with data and no key (analytics) is plain JSON, answered {"status": 1}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using LitJson;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public partial class Server
    {
        public const string AddressVariable = "SLOTS_SERVER";
        public const string DefaultAddress = "http://127.0.0.1:5080";

        private readonly object _sync = new object();
        private readonly int _port;
        private readonly Random _random;
        private WebApplication _app;
        private Timer _timer;
        private readonly List<SocketClient> _sockets = new List<SocketClient>();
        private readonly List<ReceivedRequest> _requests = new List<ReceivedRequest>();
        private readonly List<string> _downloads = new List<string>();
        private readonly List<string> _socketMessages = new List<string>();
        private readonly Queue<int[]> _nextStops = new Queue<int[]>();
        private readonly Queue<KeyValuePair<string, int>> _forcedStatus = new Queue<KeyValuePair<string, int>>();

        /// <param name="address">http://127.0.0.1:PORT; null reads SLOTS_SERVER. Port 0 picks a free port.</param>
        /// <param name="seed">seed of the server's random numbers (stops, bonus and wheel results).</param>
        public Server(string address = null, int? seed = null)
        {
            address = address ?? Environment.GetEnvironmentVariable(AddressVariable);
            if (string.IsNullOrEmpty(address)) address = DefaultAddress;
            _port = new Uri(address).Port;
            _random = seed.HasValue ? new Random(seed.Value) : new Random();
        }

        /// <summary>The address the server answers on, e.g. http://127.0.0.1:5080 (known after Start).</summary>
        public string Address { get; private set; }

        /// <summary>Added to the clock, so tests and the Player's clock line can move time on (timers, daily bonus, wheel, offers).</summary>
        public TimeSpan TimeOffset { get; set; }

        public DateTime Now { get { return DateTime.UtcNow + TimeOffset; } }

        public void Start()
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, _port));
            _app = builder.Build();
            _app.UseWebSockets();
            _app.Run(HandleAsync);
            _app.StartAsync().GetAwaiter().GetResult();

            var addresses = _app.Services.GetService(typeof(Microsoft.AspNetCore.Hosting.Server.IServer)) as Microsoft.AspNetCore.Hosting.Server.IServer;
            var bound = addresses == null ? null : addresses.Features.Get<IServerAddressesFeature>();
            Address = bound != null && bound.Addresses.Count > 0
                ? bound.Addresses.First().TrimEnd('/')
                : "http://127.0.0.1:" + _port;
            _timer = new Timer(_ => Tick(), null, 1000, 1000);
        }

        public void Stop()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
            SocketClient[] sockets;
            lock (_sync) sockets = _sockets.ToArray();
            foreach (var s in sockets) s.Outbox.Writer.TryComplete();
            foreach (var s in sockets)
            {
                try { s.Socket.Abort(); } catch (Exception) { }
            }
            if (_app != null)
            {
                _app.StopAsync().GetAwaiter().GetResult();
                _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
            _app = null;
        }

        /// <summary>Leaves signals to the host process (the program handles them, tests keep theirs).</summary>
        private class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancel) { return Task.CompletedTask; }
            public Task StopAsync(CancellationToken cancel) { return Task.CompletedTask; }
        }

        #region What tests read and set
        /// <summary>Every API request received so far, in order (analytics included, Encrypted false).</summary>
        public ReceivedRequest[] Requests { get { lock (_sync) return _requests.ToArray(); } }

        public ReceivedRequest[] RequestsOf(string action)
        {
            lock (_sync) return _requests.Where(r => r.Action == action).ToArray();
        }

        /// <summary>Every GET path served so far (bundles, manifests, pictures).</summary>
        public string[] Downloads { get { lock (_sync) return _downloads.ToArray(); } }

        /// <summary>Every WebSocket text message received so far.</summary>
        public string[] SocketMessages { get { lock (_sync) return _socketMessages.ToArray(); } }

        /// <summary>The stops of the next spin (any player); queue several calls for several spins.</summary>
        public void SetNextStops(params int[] stops)
        {
            lock (_sync) _nextStops.Enqueue(stops);
        }

        /// <summary>The next wheel-of-fortune cell (0..19); null is random.</summary>
        public int? NextWheelIndex { get; set; }

        /// <summary>The next bonus picks: true wins, false loses; empty is random.</summary>
        public Queue<bool> NextBonusPicks { get; } = new Queue<bool>();

        /// <summary>The next paid spin starts the mini game (else every MiniGameSpins-th paid spin of a player does).</summary>
        public bool NextMiniGame { get; set; }

        /// <summary>Answers the next request (of the action given, or any) with this status, e.g. 101 or 102.</summary>
        public void ForceStatus(int status, string action = null)
        {
            lock (_sync) _forcedStatus.Enqueue(new KeyValuePair<string, int>(action, status));
        }

        /// <summary>The next GET whose path ends so is answered 500 (a failed download).</summary>
        public string FailDownload { get; set; }

        /// <summary>The next reply to this action carries a wrong fingerprint (a tampered reply).</summary>
        public string BadFingerPrint { get; set; }

        /// <summary>Drops every WebSocket connection, as a network error would (clients reconnect).</summary>
        public void CloseSockets()
        {
            SocketClient[] sockets;
            lock (_sync) sockets = _sockets.ToArray();
            foreach (var s in sockets)
            {
                try { s.Socket.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>A join whose build_version is below this is answered 102 (update application).</summary>
        public string MinBuildVersion { get; set; } = "0";

        /// <summary>The programs' settings (README): SLOTS_START_COINS, SLOTS_MIN_BUILD, SLOTS_ANALYTICS
        /// (action numbers, comma-separated) and SLOTS_SALE=1; an unset one keeps its default.</summary>
        public void ReadSettings()
        {
            string coins = Environment.GetEnvironmentVariable("SLOTS_START_COINS");
            string build = Environment.GetEnvironmentVariable("SLOTS_MIN_BUILD");
            string actions = Environment.GetEnvironmentVariable("SLOTS_ANALYTICS");
            if (!string.IsNullOrEmpty(coins)) NewPlayerCoins = int.Parse(coins);
            if (!string.IsNullOrEmpty(build)) MinBuildVersion = build;
            if (actions != null) AnalyticActions = actions.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            Sale = Environment.GetEnvironmentVariable("SLOTS_SALE") == "1";
        }

        /// <summary>Runs a body with the state locked, e.g. to read or change Players.</summary>
        public T WithState<T>(Func<Server, T> body)
        {
            lock (_sync) return body(this);
        }

        public void WithState(Action<Server> body)
        {
            lock (_sync) body(this);
        }
        #endregion

        private async Task HandleAsync(HttpContext ctx)
        {
            if (ctx.WebSockets.IsWebSocketRequest)
            {
                var ws = await ctx.WebSockets.AcceptWebSocketAsync();
                await RunSocketAsync(ws);
                return;
            }

            string path = ctx.Request.Path.HasValue ? ctx.Request.Path.Value : "/";
            if (HttpMethods.IsPost(ctx.Request.Method) && path.TrimEnd('/').EndsWith("/api", StringComparison.OrdinalIgnoreCase))
            {
                string body;
                using (var reader = new System.IO.StreamReader(ctx.Request.Body, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                await WriteAsync(ctx, 200, "application/json", Encoding.UTF8.GetBytes(HandleApi(ParseForm(body))));
                return;
            }

            if (HttpMethods.IsGet(ctx.Request.Method))
            {
                string type;
                byte[] bytes;
                lock (_sync) _downloads.Add(path + ctx.Request.QueryString.Value);
                int status = ServeAsset(path, out type, out bytes);
                lock (_sync) if (FailDownload != null && path.EndsWith(FailDownload)) { FailDownload = null; status = 500; }
                await WriteAsync(ctx, status, type, bytes);
                return;
            }
            await WriteAsync(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        private static async Task WriteAsync(HttpContext ctx, int status, string type, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength = bytes.Length;
            await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return form;
        }

        #region API transport
        private string HandleApi(Dictionary<string, string> form)
        {
            string data, key, print;
            form.TryGetValue("data", out data);
            form.TryGetValue("key", out key);
            form.TryGetValue("finger_print", out print);

            if (string.IsNullOrEmpty(key))
            {
                // Plain analytics: recorded and answered in plain JSON.
                var req = new ReceivedRequest { Json = data, Time = Now, Status = 1 };
                try
                {
                    var q = JsonMapper.ToObject(data ?? "{}");
                    req.Action = Str(q, "action");
                    req.Data = Has(q, "data") ? q["data"] : null;
                }
                catch (Exception) { req.Status = 0; }
                lock (_sync) _requests.Add(req);
                return JsonMapper.ToJson(new Dictionary<string, object> { { "status", req.Status == 1 ? 1 : 101 } });
            }

            byte[] aesKey = Convert.FromBase64String(key);
            string json = Decrypt(aesKey, Convert.FromBase64String(data ?? ""));
            Dictionary<string, object> reply;
            if (Hash(json) != print)
            {
                reply = new Dictionary<string, object> { { "status", 101 } };
                lock (_sync) _requests.Add(new ReceivedRequest { Json = json, Encrypted = true, Status = 101, Time = Now });
            }
            else
            {
                var q = JsonMapper.ToObject(json);
                var req = new ReceivedRequest { Action = Str(q, "action"), Json = json, Encrypted = true, Time = Now };
                req.Data = Has(q, "data") ? q["data"] : new JsonData();
                lock (_sync)
                {
                    _requests.Add(req);
                    reply = Dispatch(req.Action, req.Data);
                    req.Status = (int)reply["status"];
                }
            }
            string replyJson = JsonMapper.ToJson(reply);
            string replyPrint = Hash(replyJson);
            lock (_sync)
            {
                if (BadFingerPrint != null && json.Contains("\"" + BadFingerPrint + "\""))
                {
                    replyPrint = Hash(replyJson + " ");
                    BadFingerPrint = null;
                }
            }
            return JsonMapper.ToJson(new Dictionary<string, object>
            {
                { "data", Convert.ToBase64String(Encrypt(aesKey, replyJson)) },
                { "finger_print", replyPrint },
            });
        }

        private int TakeForcedStatus(string action)
        {
            if (_forcedStatus.Count == 0) return 0;
            var first = _forcedStatus.Peek();
            if (first.Key != null && first.Key != action) return 0;
            _forcedStatus.Dequeue();
            return first.Value;
        }

        public static byte[] Encrypt(byte[] key, string json)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV, PaddingMode.PKCS7);
                return aes.IV.Concat(cipher).ToArray();
            }
        }

        public static string Decrypt(byte[] key, byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plain = aes.DecryptCbc(data.Skip(16).ToArray(), data.Take(16).ToArray(), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }

        public static string Hash(string json)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
        }
        #endregion

        #region WebSocket
        private class SocketClient
        {
            public WebSocket Socket;
            public string Token;
            public Player Player;
            public readonly Channel<string> Outbox = Channel.CreateUnbounded<string>();
        }

        private async Task RunSocketAsync(WebSocket ws)
        {
            var client = new SocketClient { Socket = ws };
            lock (_sync) _sockets.Add(client);
            var writer = Task.Run(async () =>
            {
                try
                {
                    await foreach (var text in client.Outbox.Reader.ReadAllAsync())
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        await ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception) { }
            });

            var buffer = new byte[8192];
            var message = new List<byte>();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var got = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (got.MessageType == WebSocketMessageType.Close) break;
                    message.AddRange(buffer.Take(got.Count));
                    if (!got.EndOfMessage) continue;
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.Clear();
                    lock (_sync) OnSocketMessage(client, text);
                }
            }
            catch (Exception) { }

            lock (_sync) _sockets.Remove(client);
            client.Outbox.Writer.TryComplete();
            await writer;
            try
            {
                if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
                    await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception) { }
        }

        private static void Send(SocketClient client, Dictionary<string, object> message)
        {
            client.Outbox.Writer.TryWrite(JsonMapper.ToJson(message));
        }

        private IEnumerable<SocketClient> SocketsOf(Player p)
        {
            return _sockets.Where(s => s.Player == p).ToList();
        }

        /// <summary>One second of the socket's clock: popup timers to each player, the jackpots to every socket.</summary>
        public void Tick()
        {
            lock (_sync)
            {
                foreach (var s in _sockets.Where(s => s.Player != null).ToList())
                    SendTimers(s);
                foreach (var s in _sockets.ToList()) Send(s, JackpotsMessage());
            }
        }
        #endregion

        #region JSON helpers
        private static bool Has(JsonData d, string k)
        {
            return d != null && d.IsObject && d.Keys.Contains(k) && d[k] != null;
        }

        private static string Str(JsonData d, string k)
        {
            return Has(d, k) ? d[k].ToString() : null;
        }

        private static int Int(JsonData d, string k, int fallback = 0)
        {
            int v;
            return Has(d, k) && int.TryParse(d[k].ToString(), out v) ? v : fallback;
        }
        #endregion
    }
}
