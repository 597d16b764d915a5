/*
 * Adds nothing to SlotsEngine; all behavior is inherited.
 */
using UnityEngine;
using UnityEngine.Rendering;
using AlveMex;

public class SakuraEngine : SlotsEngine
{
    
}
