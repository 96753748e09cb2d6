using System;
using System.Linq;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// The text that stands for an enum member outside the code, such as a configuration key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CustomEnumTextAttribute : Attribute
    {
        public CustomEnumTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public static class CustomEnumTextExtensions
    {
        /// <summary>
        /// The member's CustomEnumText, or its name when it has none.
        /// </summary>
        public static string GetCustomText(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : field.GetCustomAttributes(typeof(CustomEnumTextAttribute), false)
                .Cast<CustomEnumTextAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Text : value.ToString();
        }
    }
}
