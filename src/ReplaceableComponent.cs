/*
 * The base of the slot parts that each game replaces with its own subclass (SlotsEngine,
 * SlotInterface, BonusBase, BonusItem); T is the part being replaced.
 */
using UnityEngine;

public abstract class ReplaceableComponent<T> : MonoBehaviour where T : ReplaceableComponent<T>
{
}
