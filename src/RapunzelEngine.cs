/*
 * Adds nothing to SlotsEngine; all behavior is inherited.
 */
using UnityEngine;
using AlveMex;

public class RapunzelEngine : SlotsEngine
{
    
    
}
