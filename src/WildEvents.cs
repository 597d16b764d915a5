/*
 * Tells the slot engines when the wild symbols' animations start (true) and end (false), so that
 * each plays or stops its wild sound.
 */
public static class WildEvents
{
    public static event PlayWildSoundHandler PLayWildSoundEvent;

    public static void PlayWildSound(bool isPlay)
    {
        if (PLayWildSoundEvent != null)
            PLayWildSoundEvent(isPlay);
    }
}
