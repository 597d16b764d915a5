// Stand-in for the WebSocket wrapper SocketController uses (a global-namespace class over a socket
// library): Connect as a coroutine, SendString, RecvString (null when nothing is queued), error, Close.
// Built on System.Net.WebSockets.ClientWebSocket; the connection goes to the local server that
// LocalServer names (SLOTS_SERVER, ws:// for http://), keeping path, query and the original Host header.
// Received text messages wait in a queue until RecvString takes them; a failure or the server closing
// the connection sets error.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class WebSocket
{
    private readonly Uri _url;
    private readonly ClientWebSocket _socket = new ClientWebSocket();
    private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
    private readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
    private readonly object _sendLock = new object();
    private Task _sendChain = Task.CompletedTask;
    private volatile string _error;
    private volatile bool _closed;

    public WebSocket(Uri url)
    {
        _url = url;
    }

    public string error
    {
        get { return _error; }
    }

    // Yields until the connection is open or has failed (then error says why).
    public IEnumerator Connect()
    {
        Task connect;
        lock (_sendLock)
        {
            connect = ConnectAsync();
            _sendChain = connect;
        }
        while (!connect.IsCompleted)
        {
            yield return null;
        }
    }

    public void SendString(string str)
    {
        byte[] data = Encoding.UTF8.GetBytes(str);
        lock (_sendLock)
        {
            _sendChain = _sendChain.ContinueWith(previous => Send(data), TaskScheduler.Default).Unwrap();
        }
    }

    public string RecvString()
    {
        string message;
        return _received.TryDequeue(out message) ? message : null;
    }

    public void Close()
    {
        if (_closed) return;
        _closed = true;
        Task sends;
        lock (_sendLock) sends = _sendChain;
        sends.ContinueWith(async previous =>
        {
            try
            {
                if (_socket.State == WebSocketState.Open)
                {
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
            catch (Exception)
            {
            }
            _cancel.Cancel();
            _socket.Dispose();
        }, TaskScheduler.Default);
    }

    private async Task ConnectAsync()
    {
        try
        {
            _socket.Options.Proxy = null;
            _socket.Options.SetRequestHeader("Host", _url.Authority);
            await _socket.ConnectAsync(LocalServer.Redirect(_url, true), _cancel.Token);
            _ = Task.Run(Receive);
        }
        catch (Exception e)
        {
            Fail(e);
        }
    }

    private async Task Send(byte[] data)
    {
        if (_closed || _error != null) return;
        try
        {
            await _socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, _cancel.Token);
        }
        catch (Exception e)
        {
            Fail(e);
        }
    }

    private async Task Receive()
    {
        var buffer = new byte[8192];
        var message = new System.IO.MemoryStream();
        try
        {
            while (true)
            {
                WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    if (!_closed) _error = "Connection closed by the server";
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        _received.Enqueue(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                    }
                    message.SetLength(0);
                }
            }
        }
        catch (Exception e)
        {
            Fail(e);
        }
    }

    private void Fail(Exception e)
    {
        if (!_closed && _error == null) _error = e.GetBaseException().Message;
    }
}
