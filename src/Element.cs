/*
 * One symbol the server placed on the screen (the "data" items of a spin of a slot whose reels
 * fall line by line): its place, symbol id and flags, built from the JSON values as text.
 */
using System;

public class Element
{
    public int X;
    public int Y;
    public int ElementId;
    public bool Animated;
    public bool DjokerTransform;
    public bool Shield;

    public Element(string x, string y, string elementId, string animated, string djokerTransform, string shield)
    {
        X = int.Parse(x);
        Y = int.Parse(y);
        ElementId = int.Parse(elementId);
        Animated = ParseFlag(animated);
        DjokerTransform = ParseFlag(djokerTransform);
        Shield = ParseFlag(shield);
    }

    /// <summary>
    /// A flag arrives as a JSON number (1) or a JSON boolean, whose text is "True".
    /// </summary>
    private static bool ParseFlag(string value)
    {
        return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }
}
