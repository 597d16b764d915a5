/*
 * Registers the device with Firebase Cloud Messaging and relays push data to the game server.
 * Start checks Firebase dependencies, tries to repair them asynchronously if needed, and calls
 * InitializeFirebase only once they report Available. InitializeFirebase subscribes to the "users"
 * topic and attaches the token and message handlers, and OnDestroy detaches them. Every
 * registration token is forwarded to the server. Opened notifications that carry data are sent
 * back as a dictionary, and every field of each message is written to the debug log.
 */
using System.Text;
using System.Collections.Generic;
using Firebase.Messaging;
using Firebase;
using UnityEngine;

public class PushNotifications : MonoBehaviour
{
    /// <summary>
    /// Starts as UnavailableOther, so nothing treats Firebase as ready until CheckDependencies
    /// reports Available.
    /// </summary>
    private DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

    private void Start()
    {
        DebugLogs.DebuggerLineAdd("Push Notifications Start", true);

        // If the first check fails, the continuation re-checks after the repair attempt. When
        // dependencies are still missing, only a log line is written and the handlers are never
        // attached, so no tokens or messages are handled for this run.
        _dependencyStatus = Firebase.FirebaseApp.CheckDependencies();

        if (_dependencyStatus != DependencyStatus.Available)
        {
            DebugLogs.DebuggerLineAdd("Push Notifications Async", true);
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                DebugLogs.DebuggerLineAdd("Push Notifications Async Callback", true);
                _dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (_dependencyStatus == DependencyStatus.Available)
                {
                    DebugLogs.DebuggerLineAdd("Push Notifications Async Init Start", true);
                    InitializeFirebase();
                }
                else
                {
                    DebugLogs.DebuggerLineAdd("Push Notifications Could not resolve all Firebase dependencies: " + _dependencyStatus, true, true, true);
                    // Firebase Unity SDK is not safe to use here.
                }
            });
        }
        else
        {
            DebugLogs.DebuggerLineAdd("Push Notifications Init Start", true);
            InitializeFirebase();
        }
    }

    private void InitializeFirebase()
    {
        DebugLogs.DebuggerLineAdd("Push Notifications Inited", true);

        // Handlers are attached only here. Removing them in OnDestroy is harmless even if this
        // never ran, because removing a delegate that was never added from a C# event does
        // nothing.
        FirebaseMessaging.Subscribe("users");
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    private void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    /// <summary>
    /// Every token Firebase raises is forwarded, so a refreshed token also reaches the server.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        DebugLogs.DebuggerLineAdd("Push Notifications Received Registration Token: " + token.Token, true);
        NetworkConnection.Instance.SendPushNotificationId(token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        DebugLogs.DebuggerLineAdd("Push Notifications Received a new message", true);
        if (e == null)
        {
            DebugLogs.DebuggerLineAdd("Push Notifications ALL Message is NULL", true);
            return;
        }

        if (e.Message == null)
        {
            DebugLogs.DebuggerLineAdd("Push Notifications Message is NULL", true);
            return;
        }
        
        // Only a message the user opened that has at least one data entry is reported. The data is
        // copied into a new Dictionary before it is handed to NetworkConnection.
        if (e.Message.NotificationOpened)
        {
            if (e.Message.Data.Count > 0)
            {
                DebugLogs.DebuggerLineAdd("Push Notifications Message Send Data", true);
                NetworkConnection.Instance.SendPushNotificationReceive(new Dictionary<string, string>(e.Message.Data));
            }
        }

        // Everything from here on is diagnostic logging and changes no state.
        if (e.Message.Notification == null)
        {
            DebugLogs.DebuggerLineAdd("Push Notifications Message NOTIFICATION is NULL", true);
        }
        else
        {
            DebugLogs.DebuggerLineAdd("Push NOTIFICATION TAG: " + e.Message.Notification.Tag, true);
            DebugLogs.DebuggerLineAdd("Push NOTIFICATION TITLE: " + e.Message.Notification.Title, true);
            DebugLogs.DebuggerLineAdd("Push NOTIFICATION BODY: " + e.Message.Notification.Body, true);
        }        
        
        DebugLogs.DebuggerLineAdd("Push FROM: " + e.Message.From, true);

        DebugLogs.DebuggerLineAdd("Push Data Count: " + e.Message.Data.Count, true);

        DebugLogs.DebuggerLineAdd("Push Collapse Key: " + e.Message.CollapseKey, true);
        DebugLogs.DebuggerLineAdd("Push Error: " + e.Message.Error, true);
        DebugLogs.DebuggerLineAdd("Push Error Description: " + e.Message.ErrorDescription, true);
        DebugLogs.DebuggerLineAdd("Push Message ID: " + e.Message.MessageId, true);
        DebugLogs.DebuggerLineAdd("Push Message Type: " + e.Message.MessageType, true);
        DebugLogs.DebuggerLineAdd("Push Notification Opened: " + e.Message.NotificationOpened, true);
        DebugLogs.DebuggerLineAdd("Push Priority: " + e.Message.Priority, true);
        DebugLogs.DebuggerLineAdd("Push RawData: " + e.Message.RawData, true);
        DebugLogs.DebuggerLineAdd("Push TO: " + e.Message.To, true);

        if (e.Message.Data == null)
        {
            DebugLogs.DebuggerLineAdd("Push Notifications Message DATA is NULL", true);
        }
        else if (e.Message.Data.Count > 0)
        {
            // Collects every data pair into one log line, each pair written as "Push Notifications
            // key : value; ".
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in e.Message.Data)
            {
                sb.Append(string.Format("Push Notifications {0} : {1}; ", pair.Key, pair.Value));
            }

            DebugLogs.DebuggerLineAdd("Push Notifications data: " + sb, true);
        }
    }
}
