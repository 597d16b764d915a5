/*
 * Keeps a WebSocket connection to the game server and turns its JSON messages into static C#
 * events that other scripts subscribe to. Start runs as a coroutine: it connects, sends a Connect
 * message with the session id, then reads messages each frame and dispatches on the integer
 * "event" field. Jackpot and popup-timer values are merged into static dictionaries, and handlers
 * receive those same instances. On a socket error the loop closes the socket, waits, and starts
 * the coroutine again. SendSessionId sends through the same static socket.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AlveMex.Models.DLC;
using LitJson;

public class SocketController : MonoBehaviour
{
    /// <summary>
    /// The numbers must match the "event" value the server sends, from Jackpots = 1 up to
    /// AnotherDeviceConnected = 6 through implicit increments.
    /// </summary>
    private enum SocketEvents
    {
        Jackpots = 1,
        JackpotWinner,
        X2Time,
        FacebookGift,
        UpdateTimers,
        AnotherDeviceConnected
    }

    private enum SocketSendEvent
    {
        Connect = 1,
        Vip = 2,
    }

    /// <summary>
    /// Serialized with JsonMapper.ToJson as the outgoing payload. The id is read from MenuModel
    /// when the object is built, so each message carries the session id current at send time.
    /// </summary>
    private class SendData
    {
        public SocketSendEvent eventId;
        public string id;

        public SendData(SocketSendEvent eventId)
        {
            id = MenuModel.Instance.SessionId;
            this.eventId = eventId;
        }
    }

    public AudioSource NotificationSound;
    public bool ShowDebugMsg;

    private int _reconnectCount;
    /// <summary>
    /// These are static so GetPopupsTimers and every subscriber see the same instances. Each Awake
    /// replaces them with empty dictionaries.
    /// </summary>
    private static Dictionary<GameName, int> _gamesJackpots;
    private static Dictionary<PopupName, int> _popupsTimers;

    private JsonData json;
    /// <summary>
    /// Static so SendSessionId can send without an instance reference. It is assigned only in
    /// Start, so SendSessionId needs Start to have run first.
    /// </summary>
    private static WebSocket socket;

    private string Url = "wss://socket.example:7001/";

    /// <summary>
    /// Seconds to wait before reconnecting. The Range attribute limits the inspector slider to
    /// 3–10.
    /// </summary>
    [Range(3, 10)]
    public int TimeToReconnect = 5;

    public static JackpotHandler UpdateJackpots;
    public static JackpotWinnerHandler JackpotWinner;
    public static X2TimeHandler X2Time;
    public static FacebookGiftsHandler FacebookGifts;
    public static UpdateTimersHandler UpdateTimers;
    public static NewPopupTimerHandler NewPopupTimer;
    public static Action AnotherDeviceConnected;

    private void Awake()
    {
        _gamesJackpots = new Dictionary<GameName, int>();
        _popupsTimers = new Dictionary<PopupName, int>();
    }

    private void OnDestroy()
    {
        if (socket != null)
        {
            socket.Close();
        }

        if(_gamesJackpots != null)
        {
            _gamesJackpots.Clear();
        }

        if(_popupsTimers != null)
        {
            _popupsTimers.Clear();
        }
    }

    private IEnumerator Start()
    {
        socket = new WebSocket(new Uri(Url));

        // The Connect message is sent only when the connection attempt finished without an error.
        yield return StartCoroutine(socket.Connect());

        if (socket.error == null)
        {
            socket.SendString(JsonMapper.ToJson(new SendData(SocketSendEvent.Connect)));
        }

        while (true)
        {
            if (socket.error != null)
            {
                DebugLogs.DebuggerLineAdd("Socket Error: " + socket.error, true, false, true);

                // Counts errors that hit before any frame has passed on the new connection.
                // Example: three connections that fail immediately reach 3, so the wait becomes
                // TimeToReconnect * 3, which is 15 seconds with the default 5.
                _reconnectCount++;

                break;
            }

            string msg = socket.RecvString();

            if (msg != null)
            {
                if (ShowDebugMsg)
                {
                    DebugLogs.DebuggerLineAdd("Socket msg: " + msg, false, true);
                }

                json = JsonMapper.ToObject(msg);

                // The continue skips the yield below, so a message without "event" lets the loop
                // read the next message in the same frame.
                if (!json.Keys.Contains("event")) { continue; }
                
                // Reading the value through ToString and int.Parse accepts either a JSON number or
                // a numeric string.
                switch ((SocketEvents)int.Parse(json["event"].ToString()))
                {
                    case SocketEvents.Jackpots:
                        // The key check looks at the raw text, not the JSON structure. Each key
                        // under "jackpots" is a numeric game id cast to GameName, and its value is
                        // parsed as an int.
                        if (msg.Contains("jackpots"))
                        {
                            foreach (string game in json["jackpots"].Keys)
                            {
                                // Existing entries are overwritten and new ones added, but none
                                // are removed, so a game missing from a message keeps its last
                                // value.
                                UpdateDictionary<GameName>(_gamesJackpots, (GameName)int.Parse(game), int.Parse(json["jackpots"][game].ToString()));
                            }

                            JackpotsCall();
                        }
                        break;
                    case SocketEvents.JackpotWinner:
                        if (msg.Contains("jackpot") && msg.Contains("name") && msg.Contains("gameId") && msg.Contains("session_id"))
                        {
                            JackpotWinnerCall(int.Parse(json["jackpot"].ToString()), json["name"].ToString(), int.Parse(json["gameId"].ToString()), json["session_id"].ToString());
                        }
                        break;
                    case SocketEvents.X2Time:
                        if (msg.Contains("time"))
                        {
                            X2TimeCall(int.Parse(json["time"].ToString()));
                        }
                        break;
                    case SocketEvents.FacebookGift:
                        if (msg.Contains("facebook_gifts_count"))
                        {
                            FacebookGiftsCall(json["facebook_gifts_count"].ToString());
                        }
                        break;
                    case SocketEvents.UpdateTimers:
                        if (msg.Contains("timers"))
                        {
                            foreach (string popup in json["timers"].Keys)
                            {
                                UpdateDictionary<PopupName>(_popupsTimers, (PopupName)int.Parse(popup), int.Parse(json["timers"][popup].ToString()));
                            }

                            UpdateTimersCall();

                            // When "update" is true, popup data is refetched from the server. A
                            // nonzero "new_timer" is passed on as a PopupName and plays the sound,
                            // but only if someone subscribed to NewPopupTimer.
                            if (bool.Parse(json["update"].ToString()))
                            {
                                NetworkConnection.Instance.UpdatePopupsData();
                            }

                            if(int.Parse(json["new_timer"].ToString()) != 0 && NewPopupTimer != null)
                            {
                                NewPopupTimer.Invoke((PopupName)int.Parse(json["new_timer"].ToString()));
                                NotificationSound.Play();
                            }
                        }
                        break;
                    case SocketEvents.AnotherDeviceConnected:
                        AnotherDeviceConnectCall();
                        break;
                    default:
                        break;
                }
            }
            
            yield return 0;

            // Reached only after a frame passes without an error, so a connection that has been
            // running clears the count.
            _reconnectCount = 0;
        }

        // After closing, waits TimeToReconnect seconds, or three times that after repeated
        // immediate failures, then starts a fresh coroutine that builds a new socket.
        socket.Close();

        if (_reconnectCount < 3)
        {
            yield return new WaitForSeconds(TimeToReconnect);
        }
        else
        {
            yield return new WaitForSeconds(TimeToReconnect * 3);
        }

        StartCoroutine(Start());
    }

    /// <summary>
    /// Sends a Vip message that carries the current session id.
    /// </summary>
    public static void SendSessionId()
    {
        socket.SendString(JsonMapper.ToJson(new SendData(SocketSendEvent.Vip)));
    }

    private void JackpotsCall()
    {
        // Handlers get the live dictionary, not a copy, and are called only when it holds at least
        // one entry.
        if(UpdateJackpots != null && _gamesJackpots.Count > 0)
        {
            UpdateJackpots(_gamesJackpots);
        }
    }

    private void JackpotWinnerCall(int jackpot, string name, int gameId, string userId)
    {
        if(JackpotWinner != null)
        {
            JackpotWinner(jackpot, name, gameId, userId);
        }
    }

    private void X2TimeCall(int time)
    {
        // Any positive time turns the x2 flag on, and zero or negative turns it off. The flag is
        // set before handlers run.
        if (time > 0)
        {
            MenuModel.Instance.IsVipX2 = true;
        }
        else
        {
            MenuModel.Instance.IsVipX2 = false;
        }

        if (X2Time != null)
        {
            X2Time(time);
        }
    }

    private void FacebookGiftsCall(string count)
    {
        // The gift refresh and the sound happen on every gift event. The count string is parsed
        // only when a handler is subscribed.
        NetworkConnection.Instance.GetAllGifts();

        NotificationSound.Play();

        if(FacebookGifts != null)
        {
            FacebookGifts(int.Parse(count));
        }
    }

    private void UpdateTimersCall()
    {
        if(UpdateTimers != null && _popupsTimers.Count > 0)
        {
            UpdateTimers(_popupsTimers);
        }
    }

    private void AnotherDeviceConnectCall()
    {
        if (AnotherDeviceConnected != null)
        {
            AnotherDeviceConnected();
        }
    }

    /// <summary>
    /// The struct and IConvertible constraints limit T to value types such as these enums. The
    /// effect is the same as dic[key] = value.
    /// </summary>
    private void UpdateDictionary<T>(Dictionary<T, int> dic, T key, int value) where T : struct, IConvertible
    {
        if (dic.ContainsKey(key))
        {
            dic[key] = value;
        }
        else
        {
            dic.Add(key, value);
        }
    }

    public static Dictionary<PopupName, int> GetPopupsTimers()
    {
        // Returns the shared dictionary itself, so a change a caller makes also changes the
        // socket's own state.
        return _popupsTimers;
    }
}
