/*
 * Uses the base slots engine as is and declares no members of its own.
 */
using AlveMex.FrozenQueen;
using UnityEngine;

public class FrozenQueenEngine : SlotsEngine
{
    
}
