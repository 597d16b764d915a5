/*
 * One round of a bonus game, mapped from the whole answer of users.play-bonus-game: the round's
 * action, the coins of the pick, the coins the other choices held, the round number and the
 * bonus's total.
 */
public class SlotBonus
{
    public static SlotBonus Instance { get; set; }

    public Actions Action;
    public int Coins;
    public int[] OtherCoins;
    public int step;
    public int Result;
}
