/*
 * Fires the "SpinAnim" trigger on the spin button's Animator on each click, alongside the base
 * spin handler.
 */
using UnityEngine;
using AlveMex.Rapunzel;

public class RapunzelInterface : WebSlotInterface
{
    Animator _spinAnim;

    protected override void Start()
    {
        base.Start();
        _spinAnim = SpinBtn.GetComponent<Animator>();
        SpinBtn.onClick.AddListener(()=>
        {
            _spinAnim.SetTrigger("SpinAnim");
        });
    }
}
