// Plain stand-in for the Unity engine, not the engine: the inspector and menu attributes that
// src/ puts on its fields, methods and classes. They only mark; nothing reads them here.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity stores a private field marked this way and shows it in the inspector; here nothing
    /// does, and Program writes such fields by reflection instead.
    /// </summary>
    public sealed class SerializeFieldAttribute : Attribute { }

    public sealed class HideInInspectorAttribute : Attribute { }

    public sealed class PreferBinarySerializationAttribute : Attribute { }

    public sealed class ExecuteAlwaysAttribute : Attribute { }

    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
    }

    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    public sealed class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute(float height) => this.height = height;
    }

    public sealed class MinAttribute : Attribute
    {
        public readonly float min;
        public MinAttribute(float min) => this.min = min;
    }

    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public sealed class ColorUsageAttribute : Attribute
    {
        public readonly bool showAlpha;
        public ColorUsageAttribute(bool showAlpha) => this.showAlpha = showAlpha;
    }

    public sealed class ContextMenuAttribute : Attribute
    {
        public readonly string menuItem;
        public ContextMenuAttribute(string itemName) => menuItem = itemName;
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
