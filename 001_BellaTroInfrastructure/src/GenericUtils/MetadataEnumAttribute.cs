using System;
using System.Reflection;

namespace BellaTro.Infrastructure.GenericUtils
{
    /// <summary>
    /// Attaches a string and an optional int to enum members, read back by the static helpers
    /// below.
    /// </summary>
    public class MetadataEnumAttribute : Attribute
    {
        private string _stringValue;
        private int _intValue;

        public string StringValue
        {
            get { return _stringValue; }
            set { _stringValue = value; }
        }

        public int IntValue
        {
            get { return _intValue; }
            set { _intValue = value; }
        }

        /// <summary>
        /// IntValue stays 0 here. For such members GetEnumIntValue returns 0, not their numeric
        /// enum value.
        /// </summary>
        public MetadataEnumAttribute(string stringValue)
        {
            StringValue = stringValue;
        }

        public MetadataEnumAttribute(string stringValue, int intValue)
        {
            StringValue = stringValue;
            IntValue = intValue;
        }

        /// <summary>
        /// Gets the attribute value of enum. If value has no attributes then return enum.ToString() as value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumStringValue(Enum value)
        {
            // value must be a single named member. Combined flags or undefined values give a name
            // with no matching field, so GetField returns null and the next line throws.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            MetadataEnumAttribute[] attributes = (MetadataEnumAttribute[])fi.GetCustomAttributes(typeof(MetadataEnumAttribute), false);

            return attributes.Length > 0 ? attributes[0].StringValue : value.ToString();
        }

        /// <summary>
        /// Gets the int value of enum. If value has no attributes then return enum's default integer value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetEnumIntValue(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            MetadataEnumAttribute[] attributes = (MetadataEnumAttribute[])fi.GetCustomAttributes(typeof(MetadataEnumAttribute), false);

            // Convert.ToInt32 throws OverflowException for a member of a uint or long enum whose
            // value lies outside the int range.
            return attributes.Length > 0 ? attributes[0].IntValue : Convert.ToInt32(value);
        }
    }
}
