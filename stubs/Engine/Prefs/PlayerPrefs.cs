// Stand-in for OBTAVEL_Prefs.PlayerPrefs (a small preferences plugin): the scripts only name it
// (GiftsHolder's using alias) and call none of its members, so it holds nothing.
namespace OBTAVEL_Prefs
{
    public static class PlayerPrefs
    {
    }
}
