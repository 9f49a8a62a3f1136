/*
 * An attribute for enum fields that attaches a display text, set once through the constructor and
 * read through Text.
 */
using System;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 枚举项的显示文本
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumText : Attribute
    {
        /// <summary>
        /// The text is stored as given; null is not rejected.
        /// </summary>
        public EnumText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; private set; }
    }
}
