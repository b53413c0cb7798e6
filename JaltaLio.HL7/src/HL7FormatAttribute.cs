using System;

namespace JaltaLio.HL7
{
    /// <summary>
    /// Provides information about the format to be used when writing an HL7 string.Currently supports DateTimes and booleans.
    /// </summary>
    /// <remarks>
    /// If present on its own, it will be used when serializing and deserializing a type.
    /// If <see cref="HL7DataAttribute"/> is also present, it will be used <see cref="HL7DataAttribute"/> when serializing
    /// but HL7FormatAttribute will still be read when deserializing.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class HL7FormatAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HL7FormatAttribute"/> class.
        /// </summary>
        /// <param name="format">The format to be used when serializing.</param>
        public HL7FormatAttribute(string format)
        {
            Format = format;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HL7FormatAttribute"/> class.
        /// </summary>
        /// <param name="format">The format to be used when serializing.</param>
        /// <param name="defaultValue">
        /// If the value is not present in the string, this value will be used when deserializing.
        /// </param>
        public HL7FormatAttribute(string format, object defaultValue = null)
        {
            // Only the format and the default are set here, so TrueValue, FalseValue and
            // BlankValue stay null for attributes built through this overload.
            Format = format;
            // DefaultValue is an object, so its runtime type is whatever the attribute usage
            // supplied, for example a string such as "NOW" even on a DateTime member.
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HL7FormatAttribute"/> class.
        /// </summary>
        /// <param name="trueValue">If the member is true, the string will contain this value.</param>
        /// <param name="falseValue">If the member is false, the string will contain this value.</param>
        /// <param name="defaultValue">
        /// If the value is not present in the string, this value will be used when deserializing.
        /// </param>
        /// <param name="blankValue">If the member is null, the string will contain this value.</param>
        public HL7FormatAttribute(string trueValue = null, string falseValue = null, object defaultValue = null, string blankValue = null)
        {
            // Two string arguments, as in ("Y", "N"), bind to this overload rather than to
            // (format, defaultValue), because string is a better match than object for the second
            // parameter. Use a named format argument to reach the other overload.
            TrueValue = trueValue;
            FalseValue = falseValue;
            // Format is never set by this overload and stays null.
            DefaultValue = defaultValue;
            // BlankValue is only assigned here, so members that need a written blank must use this
            // overload.
            BlankValue = blankValue;
        }

        /// <summary>
        /// Format to be used when serializing a DateTime or Enum. 
        /// </summary>
        /// <example>yyyyMMddHHmmss</example>
        public string Format { get; set; }

        /// <summary>
        /// Value to be used when serializing a True boolean member.
        /// </summary>
        /// <example>Y</example>
        public string TrueValue { get; private set; }

        /// <summary>
        /// Value to be used when serializing a False boolean member.
        /// </summary>
        /// <example>N</example>
        public string FalseValue { get; private set; }

        /// <summary>
        /// Value to be used when the member is not found on deserializing an HL7 string. 
        /// </summary>
        /// <example>N</example>
        /// <example>UV</example>
        /// <example>NOW</example>
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Default value to be used when serializing a null member.
        /// </summary>
        public string BlankValue { get; private set; }

        /// <summary>
        /// Value always written when serializing, whatever the member holds.
        /// </summary>
        /// <example>ADT</example>
        public object ConstValue { get; set; }

        /// <summary>
        /// Text written when serializing a member that gives no text (null, empty, or a date never set).
        /// </summary>
        /// <example>2.3</example>
        public string FillTextRight { get; set; }
    }
}
