using System;
using System.Linq;
using System.Reflection;

namespace AlnoNor
{
    /**
     * Allows the enumeration values to be overwritten with specific strings.
     */
    class CustomAttributeHelper : Attribute
    {
        private string _text;

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public CustomAttributeHelper(string text)
        {
            Text = text;
        }

        /**
         * Get the text of custom attribute defined on a specific enumeration value
         */
        public static string GetCustomAttributeText<T>(T value) where T: Enum
        {
            var memInfo = typeof(T).GetMember(value.ToString());
            var attributes = memInfo.FirstOrDefault()?.GetCustomAttribute(typeof(CustomAttributeHelper), false);
            if (attributes is CustomAttributeHelper helper && helper.Text != null)
                return helper.Text;

            return value.ToString();
        }

        /**
         * Return a string representation of a complete OverlayHint
         */
        public static string GetOverlayHintText<T>(T value) where T: Enum
        {
            var memInfo = typeof(T).GetMember(value.ToString()).FirstOrDefault();
            if (memInfo != null)
                return (memInfo.GetCustomAttribute(typeof(CustomAttributeHelper), false) as CustomAttributeHelper)?.Text ?? Resources.Resources.Shortcuts;

            var hintString = Resources.Resources.Shortcuts;

            foreach (T val in Enum.GetValues(typeof(T)))
            {
                if (!value.HasFlag(val)) continue;
                var nestMemberInfo = typeof(T).GetMember(val.ToString());
                if (nestMemberInfo == null) continue;
                if (!(nestMemberInfo.FirstOrDefault()
                          ?.GetCustomAttribute(typeof(CustomAttributeHelper), false) is
                      CustomAttributeHelper nestHelper)) continue;
                if (!string.IsNullOrEmpty(nestHelper.Text))
                    hintString += nestHelper.Text + Resources.Resources.LineBreak;
            }

            return hintString;
        }
    }
}
