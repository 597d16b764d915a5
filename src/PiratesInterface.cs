/*
 * Plays the spin button's Animation component on each click of that button, alongside the base
 * spin handler.
 */
using UnityEngine;
using AlveMex.Pirates;

public class PiratesInterface : WebSlotInterface
{
    Animation _spinAnim;

    protected override void Start()
    {
        base.Start();
        _spinAnim = SpinBtn.GetComponent<Animation>();
        SpinBtn.onClick.AddListener(() =>
        {
            _spinAnim.Play();
        });
    }
}
