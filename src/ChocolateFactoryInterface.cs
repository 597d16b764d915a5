/*
 * Uses the web slot interface unchanged and declares no members of its own.
 */
using UnityEngine;
using AlveMex.ChocolateFactory;

public class ChocolateFactoryInterface : WebSlotInterface
{

}
