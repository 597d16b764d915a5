/*
 * Plays the spin button's own Animation on each click, alongside the base spin handler on that
 * button.
 */
using AlveMex.Chicago;
using UnityEngine;

public class ChicagoInterface : WebSlotInterface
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
