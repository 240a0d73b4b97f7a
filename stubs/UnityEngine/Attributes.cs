// Stand-in for Unity's inspector attributes (Unity cannot be had here): declared so the scripts compile; only
// SerializeField is read (by Serialization).
using System;

namespace UnityEngine;

public abstract class PropertyAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : PropertyAttribute
{
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class TextAreaAttribute : PropertyAttribute
{
    public TextAreaAttribute() { }
    /// <summary>
    /// Both line counts are dropped, whereas Unity's TextAreaAttribute keeps them in its minLines
    /// and maxLines fields.
    /// </summary>
    public TextAreaAttribute(int minLines, int maxLines) { }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute
{
    public readonly string header;
    public HeaderAttribute(string header) { this.header = header; }
}

[AttributeUsage(AttributeTargets.Field)]
public class TooltipAttribute : PropertyAttribute
{
    public readonly string tooltip;
    public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class SpaceAttribute : PropertyAttribute
{
    public SpaceAttribute() { }
    /// <summary>
    /// The height is dropped, whereas Unity's SpaceAttribute keeps it in its height field.
    /// </summary>
    public SpaceAttribute(float height) { }
}
