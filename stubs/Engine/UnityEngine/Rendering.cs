// Stand-in for the UnityEngine.Rendering namespace (Unity core module), which SakuraEngine names in a
// using line only.
namespace UnityEngine.Rendering;

public enum ShadowCastingMode { Off = 0, On = 1 }
