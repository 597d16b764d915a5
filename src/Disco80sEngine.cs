/*
 * Declares a slot engine that adds nothing to SlotsEngine's behaviour.
 */
using UnityEngine;

public class Disco80sEngine : SlotsEngine
{
}
