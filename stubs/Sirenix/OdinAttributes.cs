// Stand-in for Sirenix Odin Inspector: the inspector attributes the game's scripts put on
// their fields, properties and methods. They only carry their arguments; nothing reads them.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class OdinAttribute : Attribute { }

    public enum TitleAlignments { Left, Centered, Right, Split }

    public enum InlineEditorObjectFieldModes { Boxed, Foldout, Hidden, CompletelyHidden }

    public sealed class LabelTextAttribute : OdinAttribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    public sealed class BoxGroupAttribute : OdinAttribute
    {
        public string GroupName;
        public bool ShowLabel;
        public bool CenterLabel;
        public float Order;
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0)
        {
            GroupName = group; ShowLabel = showLabel; CenterLabel = centerLabel; Order = order;
        }
    }

    public sealed class HorizontalGroupAttribute : OdinAttribute
    {
        public string GroupName;
        public HorizontalGroupAttribute(string group) { GroupName = group; }
    }

    public sealed class TitleAttribute : OdinAttribute
    {
        public string Title;
        public string Subtitle;
        public TitleAlignments TitleAlignment;
        public bool HorizontalLine;
        public bool Bold;
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left,
            bool horizontalLine = true, bool bold = true)
        {
            Title = title; Subtitle = subtitle; TitleAlignment = titleAlignment; HorizontalLine = horizontalLine; Bold = bold;
        }
    }

    public sealed class MinMaxSliderAttribute : OdinAttribute
    {
        public float MinValue;
        public float MaxValue;
        public bool ShowFields { get; set; }
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
        {
            MinValue = minValue; MaxValue = maxValue; ShowFields = showFields;
        }
    }

    /// <summary>Base of the attributes that show, hide, enable or disable a member on a condition.</summary>
    public abstract class ConditionAttribute : OdinAttribute
    {
        public string Condition;
        public object Value;
        public bool Animate;
        protected ConditionAttribute(string condition, object value, bool animate)
        {
            Condition = condition; Value = value; Animate = animate;
        }
    }

    public sealed class ShowIfAttribute : ConditionAttribute
    {
        public ShowIfAttribute(string condition, bool animate = true) : base(condition, null, animate) { }
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) : base(condition, optionalValue, animate) { }
    }

    public sealed class HideIfAttribute : ConditionAttribute
    {
        /// <summary>
        /// Only the condition-only form exists here, while Odin's HideIf also takes an optional
        /// value, as ShowIf does.
        /// </summary>
        public HideIfAttribute(string condition, bool animate = true) : base(condition, null, animate) { }
    }

    public sealed class EnableIfAttribute : ConditionAttribute
    {
        public EnableIfAttribute(string condition) : base(condition, null, false) { }
    }

    public sealed class DisableIfAttribute : ConditionAttribute
    {
        public DisableIfAttribute(string condition) : base(condition, null, false) { }
    }

    public sealed class ShowInInspectorAttribute : OdinAttribute { }

    public sealed class ReadOnlyAttribute : OdinAttribute { }

    public sealed class PreviewFieldAttribute : OdinAttribute { }

    public sealed class OnValueChangedAttribute : OdinAttribute
    {
        public string Action;
        public OnValueChangedAttribute(string action) { Action = action; }
    }

    public sealed class ButtonAttribute : OdinAttribute
    {
        public string Name;
        /// <summary>
        /// A name is required here, while Odin's ButtonAttribute also has a parameterless
        /// constructor.
        /// </summary>
        public ButtonAttribute(string name) { Name = name; }
    }

    public sealed class InlineEditorAttribute : OdinAttribute
    {
        public InlineEditorObjectFieldModes ObjectFieldMode;
        public InlineEditorAttribute(InlineEditorObjectFieldModes objectFieldMode) { ObjectFieldMode = objectFieldMode; }
    }

    public sealed class ListDrawerSettingsAttribute : OdinAttribute
    {
        public string ListElementLabelName { get; set; }
        public bool Expanded { get; set; }
        public bool ShowIndexLabels { get; set; }
    }
}
