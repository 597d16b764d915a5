// Stand-in for UnityEngine.Time (Unity core module): virtual time that EngineHost advances by a fixed
// step each frame; nothing here reads the wall clock.
namespace UnityEngine;

public static class Time
{
    internal static double _time;
    internal static double _realtime;
    private static float _timeScale = 1f;

    public static float time => (float)_time;
    public static float deltaTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static int frameCount { get; private set; }

    public static float timeScale
    {
        get => _timeScale;
        set => _timeScale = value < 0f ? 0f : value;
    }

    internal static void Advance(float frameTime)
    {
        frameCount++;
        unscaledDeltaTime = frameTime;
        deltaTime = frameTime * _timeScale;
        _time += deltaTime;
        _realtime += frameTime;
    }

    internal static void Reset()
    {
        _time = 0;
        _realtime = 0;
        _timeScale = 1f;
        deltaTime = 0f;
        unscaledDeltaTime = 0f;
        frameCount = 0;
    }
}
