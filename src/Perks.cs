/*
 * One perk bar of a slot (JSON "perks" items): symbols collected towards the bar's end, the money
 * it holds, and, on the spin that fills it, the coins it paid.
 */
public class Perks
{
    public int Count;
    public int CountMax;
    public int Money;
    public bool Collected;
    public int CollectedCoins;
}
