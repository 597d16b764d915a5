/*
 * Holds two sprites and a material field but has no methods, so it does nothing at runtime.
 */
using UnityEngine;
using AlveMex;

public class ShaderTest : MonoBehaviour
{
    public Sprite Wave;
    public Sprite Smoke;

    private Material _mat;
}
