// Stand-in for Sirenix.OdinInspector (Odin Inspector package): the inspector attributes the game's fields and
// methods carry, with their settings kept, and the Odin base types the game derives from or holds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// This stub has only Medium. Odin's ButtonSizes also has Small, Large and Gigantic.
    /// </summary>
    public enum ButtonSizes { Medium = 22 }

    public enum ButtonStyle { FoldoutButton = 1 }

    public enum DictionaryDisplayOptions { ExpandedFoldout = 3 }

    public class ReadOnlyAttribute : Attribute { }

    public class ShowInInspectorAttribute : Attribute { }

    public class ButtonAttribute : Attribute
    {
        public ButtonSizes? Size;
        public ButtonStyle? Style;

        public ButtonAttribute() { }

        public ButtonAttribute(ButtonStyle style) { Style = style; }

        public ButtonAttribute(ButtonSizes size, ButtonStyle style) { Size = size; Style = style; }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;
        public float Order;

        public FoldoutGroupAttribute(string groupName, float order = 0f) { GroupName = groupName; Order = order; }
    }

    public class ShowIfAttribute : Attribute
    {
        public string Condition;
        public bool Animate;

        public ShowIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
    }

    public class HideIfAttribute : Attribute
    {
        public string Condition;
        public bool Animate;

        public HideIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
    }

    public class PropertyTooltipAttribute : Attribute
    {
        public string Tooltip;

        public PropertyTooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public string MethodName;

        public OnValueChangedAttribute(string methodName) { MethodName = methodName; }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public string MemberName;

        public ValueDropdownAttribute(string memberName) { MemberName = memberName; }
    }

    public class TableColumnWidthAttribute : Attribute
    {
        public int Width;
        public bool Resizable;

        public TableColumnWidthAttribute(int width, bool resizable = true) { Width = width; Resizable = resizable; }
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded { get; set; }
        public bool ShowIndexLabels { get; set; }
    }

    public class DictionaryDrawerSettingsAttribute : Attribute
    {
        public bool IsReadOnly { get; set; }
        public DictionaryDisplayOptions DisplayMode { get; set; }
    }

    [Serializable]
    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;
    }

    [Serializable]
    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
    }

    /// <summary>
    /// This is empty here. Odin's SerializedScriptableObject runs its own serializer through
    /// Unity's serialization callbacks to keep fields Unity cannot serialize, such as dictionaries.
    /// </summary>
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
