
namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Pairs two segments for one list row. Either may be null, because the constructor does no
    /// checking.
    /// </summary>
    public class ListViewHl7Segments
    {
        public HL7Segment hl7Data;
        public HL7Segment hl7Message;

        public ListViewHl7Segments(HL7Segment hlDataIn, HL7Segment hlMessIn)
        {
            this.hl7Data = hlDataIn;
            this.hl7Message = hlMessIn;
        }
    }

    public class HL7Field
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="description"></param>
        /// <param name="value"></param>
        public HL7Field(string fieldName, string description, object value) : this(fieldName, description, value, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="description"></param>
        /// <param name="value"></param>
        /// <param name="doNotSave"></param>
        public HL7Field(string fieldName, string description, object value, bool doNotSave)
        {
            this.fieldName = fieldName;
            this.description = description;
            this.value = value;
            this.doNotSave = doNotSave;
        }

        #region Private Fields
        /// <summary>
        /// Starts as an empty string, but the constructors overwrite it with whatever is passed in,
        /// including null.
        /// </summary>
        private string fieldName = "";
        private string description = "";
        private object value;
        private bool modified = false;
        /// <summary>
        /// Fixed at construction. It has no setter, so it cannot be changed afterwards.
        /// </summary>
        private bool doNotSave;

        #endregion

        #region Public Properties

        /// <summary>
        /// The name of this field
        /// </summary>
        public string FieldName => fieldName;

        /// <summary>
        /// A description of this field
        /// </summary>
        public string Description => description;

        /// <summary>
        /// The value of this field
        /// </summary>
        public object Value
        {
            get => value;
            // Any assignment marks the field as modified, even when the new value equals the old
            // one. The constructors write the backing field directly, so a freshly built field
            // starts unmodified.
            set { this.value = value; this.modified = true; }
        }

        /// <summary>
        /// Gets whether this field was modified
        /// </summary>
        public bool Modified => modified;

        /// <summary>
        /// Gets whether this field should not be saved
        /// </summary>
        public bool DoNotSave => doNotSave;

        #endregion

        #region API

        internal void SetAsModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// Resets the flag so later changes can be detected again, for example once the current
        /// values have been saved.
        /// </summary>
        internal void SetAsNotModified()
        {
            this.modified = false;
        }

        #endregion

    }

}
