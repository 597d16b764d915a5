// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (Unity's legacy web request module): real HTTP
// through System.Net.Http on a background Task, so a frame never blocks; isDone polls the Task and
// `yield return www` waits until it is done. Every request goes to the local server that LocalServer
// names (SLOTS_SERVER), keeping path and query and sending the original host as the Host header.
// GET, or POST of url-encoded WWWForm fields.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Redirects are not followed, so a 3xx response comes back as the result; Unity's WWW
        /// follows redirects.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient(
            new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false });

        private readonly string _url;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly Task _task;
        private readonly string _cacheKey;
        private byte[] _bytes;
        private string _error;
        private long _contentLength = -1;
        private long _received;
        private AssetBundle _assetBundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form, null)
        {
        }

        private WWW(string url, WWWForm form, string cacheKey)
        {
            _url = url;
            _cacheKey = cacheKey;
            byte[] cached;
            if (cacheKey != null && Caching.TryGet(cacheKey, out cached))
            {
                _bytes = cached;
                _received = cached.Length;
                _contentLength = cached.Length;
                _task = Task.CompletedTask;
                return;
            }
            _task = Task.Run(() => Send(form));
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, null, Caching.Key(url, hash.ToString()));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, Caching.Key(url, version.ToString()));
        }

        public bool isDone
        {
            get { return _task.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public float progress
        {
            get
            {
                if (isDone) return 1f;
                long length = Interlocked.Read(ref _contentLength);
                return length > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _received) / length) : 0f;
            }
        }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone && _bytes != null ? _bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        // The length the server announced (the body's length when it announced none).
        public int size
        {
            get
            {
                long length = Interlocked.Read(ref _contentLength);
                return (int)(length >= 0 ? length : bytesDownloaded);
            }
        }

        public int bytesDownloaded
        {
            get { return (int)Interlocked.Read(ref _received); }
        }

        // A blank placeholder that keeps the bytes and reads its size from a PNG or JPEG header.
        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        // The body's first line names the asset the bundle holds (see AssetBundle).
        public AssetBundle assetBundle
        {
            get
            {
                if ((object)_assetBundle == null && isDone && _error == null)
                {
                    _assetBundle = AssetBundle.FromText(text);
                }
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            if (!isDone)
            {
                _cancel.Cancel();
            }
        }

        private async Task Send(WWWForm form)
        {
            try
            {
                Uri original = new Uri(_url, UriKind.Absolute);
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post,
                    LocalServer.Redirect(original, false));
                request.Headers.Host = original.Authority;
                if (form != null)
                {
                    request.Content = new ByteArrayContent(form.data);
                    foreach (KeyValuePair<string, string> header in form.headers)
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (HttpResponseMessage response = await _client.SendAsync(request,
                    HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                {
                    long? length = response.Content.Headers.ContentLength;
                    Interlocked.Exchange(ref _contentLength, length.HasValue ? length.Value : -1);
                    var body = new System.IO.MemoryStream();
                    using (System.IO.Stream stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                    {
                        var buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                        {
                            body.Write(buffer, 0, read);
                            Interlocked.Add(ref _received, read);
                        }
                    }
                    _bytes = body.ToArray();
                    if ((int)response.StatusCode >= 400)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    else if (_cacheKey != null)
                    {
                        Caching.Store(_cacheKey, _bytes);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _error = "Aborted";
            }
            catch (Exception e)
            {
                _error = e is UriFormatException ? "Malformed URL: " + _url : e.GetBaseException().Message;
            }
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                var body = new StringBuilder();
                foreach (KeyValuePair<string, string> entry in _fields)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append(Uri.EscapeDataString(entry.Key)).Append("=").Append(Uri.EscapeDataString(entry.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }
}
