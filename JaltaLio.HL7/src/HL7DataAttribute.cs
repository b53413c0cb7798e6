using System;

namespace JaltaLio.HL7
{
    /// <summary>
    /// Provies information about what HL7 field-level information to expose on a class property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class HL7DataAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HL7DataAttribute"/> class.
        /// </summary>
        /// <param name="segment">The unique three-character ID of the HL7 segment, eg. MSH or PID.</param>
        /// <param name="field">The number of the HL7 field to use eg. 17 will read from the 17th field in a segment.</param>
        /// <param name="subField">The number of the HL7 subfield to use eg. 17 will read from the 17th subfield in a field.</param>
        /// <param name="subSubField">The number of the HL7 subsubfield to use eg. 17 will read from the 17th subsubfield in a subfield.</param>
        public HL7DataAttribute(string segment = null, int field = 0, int subField = 0, int subSubField = 0)
        {
            // The values are stored as given, with no check. A null segment, or a segment ID that
            // is not three characters long, is kept unchanged.
            Segment = segment;
            // With the defaults, Field, SubField and SubSubField are all zero. The examples treat
            // these numbers as positions counted from 1, so zero does not name the first position.
            Field = field;
            // SubField and SubSubField are stored independently, so a nonzero SubSubField with a
            // zero SubField is accepted here as well.
            SubField = subField;
            SubSubField = subSubField;
        }

        /// <summary>
        /// The unique three-character ID of the HL7 segment, eg. MSH or PID.
        /// </summary>
        public string Segment { get; private set; }

        /// <summary>
        /// The number of the HL7 field to use eg. 17 will read from the 17th field in a segment.
        /// </summary>
        public int Field { get; private set; }

        /// <summary>
        /// The number of the HL7 subfield to use eg. 17 will read from the 17th subfield in a field.
        /// </summary>
        public int SubField { get; private set; }

        /// <summary>
        /// The number of the HL7 subsubfield to use eg. 17 will read from the 17th subsubfield in a subfield.
        /// </summary>
        public int SubSubField { get; private set; }
    }
}
