// Stand-in for UnityEngine.Random (Unity core module): a pseudo-random source a test may seed.
namespace UnityEngine;

public static class Random
{
    private static System.Random _random = new System.Random();

    public static void InitState(int seed) => _random = new System.Random(seed);

    // Integers: min inclusive, max exclusive (min when the range is empty).
    public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);

    // Floats: both ends inclusive.
    public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
}
