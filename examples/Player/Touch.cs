/*
 * The touch screen and the renderer of the Player: finds active objects by name or path (A/B),
 * clicks, types, hovers and leaves them, delivers an opened notification, moves the server
 * stand-in's clock on, and prints the screen (each active object's path, picture and text). Tests
 * drive the program through the same lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Firebase.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Touch
{
    // The server stand-in the clock line moves on (the Player's).
    public static GameServer.Server Server;

    // Runs one typed line; returns the seconds to wait (wait), -1 for quit, else 0.
    public static float Run(string line, Action<string> print)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return 0;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click": Click(arg); break;
            case "type":
                string[] nameText = arg.Split(' ', 2);
                Type(nameText[0], nameText.Length > 1 ? nameText[1] : "");
                break;
            case "hover": Send(arg, ExecuteEvents.pointerEnterHandler); break;
            case "leave": Send(arg, ExecuteEvents.pointerExitHandler); break;
            case "wait": return float.Parse(arg, CultureInfo.InvariantCulture);
            case "push":
                Dictionary<string, string> data = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                FirebaseMessaging.Deliver(data);
                break;
            case "clock": Server.TimeOffset += TimeSpan.FromHours(double.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "screen": print(Screen()); break;
            case "quit": return -1;
            default: print("? click NAME | type NAME TEXT | hover NAME | leave NAME | wait SECONDS | push KEY=VALUE … | clock HOURS | screen | quit"); break;
        }
        return 0;
    }

    // The active object so named (or so ending in path A/B) that holds a control, else any such
    // object; NAME#N is the N-th (from 1) so named, in screen order.
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#');
        int index = hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) ? n : 0;
        if (index > 0) name = name.Substring(0, hash);
        GameObject[] found = Active().OrderBy(Path, StringComparer.Ordinal)
            .Where(t => Path(t) == name || Path(t).EndsWith("/" + name)).Select(t => t.gameObject).ToArray();
        if (index > 0) return index <= found.Length ? found[index - 1] : null;
        return found.FirstOrDefault(IsControl) ?? found.FirstOrDefault();
    }

    public static void Click(string name)
    {
        Send(name, ExecuteEvents.pointerDownHandler);
        Send(name, ExecuteEvents.pointerClickHandler);
    }

    public static void Type(string name, string text)
    {
        GameObject go = Require(name);
        go.GetComponents<InputField>()[0].text = text;
    }

    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Transform t in Active().OrderBy(Path, StringComparer.Ordinal))
        {
            string text = Text(t.gameObject);
            Image image = t.GetComponents<Image>().FirstOrDefault();
            string picture = image != null && image.sprite != null ? " [" + image.sprite.name + "]" : "";
            screen.AppendLine(Path(t) + picture + (text == null ? "" : ": " + text.Replace("\n", "\\n")));
        }
        return screen.ToString();
    }

    public static string Text(GameObject go)
    {
        // GetComponents adds nothing, where GetComponent would add a blank engine component.
        InputField input = go.GetComponents<InputField>().FirstOrDefault();
        if (input != null) return input.text;
        Text text = go.GetComponents<Text>().FirstOrDefault();
        if (text != null) return text.text;
        TMP_Text tmp = go.GetComponents<TMP_Text>().FirstOrDefault();
        return tmp != null ? tmp.text : null;
    }

    public static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    private static IEnumerable<Transform> Active()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy);
    }

    private static bool IsControl(GameObject go)
    {
        return go.GetComponents<MonoBehaviour>().Any(c => c is IEventSystemHandler);
    }

    private static GameObject Require(string name)
    {
        GameObject go = Find(name);
        if (go == null) throw new ArgumentException("no active object named " + name);
        return go;
    }

    private static void Send<T>(string name, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        ExecuteEvents.Execute(Require(name), new PointerEventData(EventSystem.current), handler);
    }
}
