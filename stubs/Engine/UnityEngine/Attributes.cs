// Stand-in for UnityEngine's inspector attributes (Unity core module): markers only; SerializeField
// (with .NET's NonSerialized) steers what Instantiate copies.
using System;

namespace UnityEngine;

public sealed class SerializeField : Attribute { }

public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public abstract class PropertyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute
{
    /// <summary>
    /// The arguments are dropped here, while Unity's attributes keep them in public fields such as
    /// header, min, max and tooltip.
    /// </summary>
    public HeaderAttribute(string header) { }
}

public class RangeAttribute : PropertyAttribute
{
    public RangeAttribute(float min, float max) { }
}

public class TooltipAttribute : PropertyAttribute
{
    public TooltipAttribute(string tooltip) { }
}

public class TextAreaAttribute : PropertyAttribute
{
    public TextAreaAttribute() { }
    public TextAreaAttribute(int minLines, int maxLines) { }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class SpaceAttribute : PropertyAttribute
{
    public SpaceAttribute() { }
    public SpaceAttribute(float height) { }
}

public sealed class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName) { }
}
