// Stand-in for Firebase Cloud Messaging (Firebase.Messaging). Each TokenReceived handler gets the
// device's registration token on the next engine frame (a fresh token per run, and again after
// EngineHost.Reset). Host-facing: FirebaseMessaging.Deliver(data) stands in for the user opening a
// notification that carries data; MessageReceived is raised with it on the next frame, or once a
// handler is attached if none is yet (Firebase keeps messages until the app listens).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }

        public FirebaseMessage Message { get; private set; }
    }

    public sealed class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Tag { get; set; }
    }

    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; set; }
        public FirebaseNotification Notification { get; set; }
        public bool NotificationOpened { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string CollapseKey { get; set; }
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        public string Priority { get; set; }
        public byte[] RawData { get; set; }
    }

    public static class FirebaseMessaging
    {
        private static EventHandler<TokenReceivedEventArgs> _tokenReceived;
        private static EventHandler<MessageReceivedEventArgs> _messageReceived;
        private static readonly List<FirebaseMessage> _pending = new List<FirebaseMessage>();
        private static string _token;
        private static int _nextMessage;

        static FirebaseMessaging()
        {
            EngineHost.Resetting += () =>
            {
                _tokenReceived = null;
                _messageReceived = null;
                _pending.Clear();
                _token = null;
            };
        }

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                _tokenReceived += value;
                // The token is made here from a GUID on the first handler; Firebase gets the
                // registration token from its servers.
                if (_token == null) _token = "stand-in-fcm-" + Guid.NewGuid().ToString("N");
                string token = _token;
                EngineHost.Later(() =>
                {
                    if (_tokenReceived != null && Array.IndexOf(_tokenReceived.GetInvocationList(), value) >= 0)
                    {
                        value(null, new TokenReceivedEventArgs(token));
                    }
                });
            }
            remove { _tokenReceived -= value; }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add
            {
                _messageReceived += value;
                if (_pending.Count > 0) EngineHost.Later(Pump);
            }
            remove { _messageReceived -= value; }
        }

        /// <summary>
        /// The topic is ignored and nothing is subscribed; Firebase subscribes the device so that
        /// messages sent to that topic reach it.
        /// </summary>
        public static void Subscribe(string topic)
        {
        }

        // Host-facing (no Firebase counterpart): the user opened a notification carrying these data.
        public static void Deliver(IDictionary<string, string> data)
        {
            _pending.Add(new FirebaseMessage
            {
                Data = new Dictionary<string, string>(data),
                NotificationOpened = true,
                From = "/topics/users",
                MessageId = "stand-in-message-" + (++_nextMessage),
                Priority = "high",
                RawData = new byte[0]
            });
            EngineHost.Later(Pump);
        }

        private static void Pump()
        {
            while (_messageReceived != null && _pending.Count > 0)
            {
                FirebaseMessage message = _pending[0];
                _pending.RemoveAt(0);
                _messageReceived(null, new MessageReceivedEventArgs(message));
            }
        }

    }
}
