// Stands in for the HeavyDutyInspector editor extension: its inspector attributes, which only change
// how the editor draws fields.
using System;

namespace HeavyDutyInspector
{
    /// <summary>
    /// Box style of a header.
    /// </summary>
    public enum Style
    {
        Box
    }

    /// <summary>
    /// Text alignment of a header.
    /// </summary>
    public enum Alignment
    {
        Left
    }

    /// <summary>
    /// Colours a header can use.
    /// </summary>
    public enum ColorEnum
    {
        White,
        Blue
    }

    /// <summary>
    /// A styled header above a field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ComplexHeaderAttribute : Attribute
    {
        public ComplexHeaderAttribute(string text, Style style, Alignment textAlignment, ColorEnum textColor, ColorEnum backgroundColor)
        {
        }
    }

    /// <summary>
    /// A comment shown above a field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CommentAttribute : Attribute
    {
        public CommentAttribute(string comment)
        {
        }
    }
}
