/*
 * Plain data holders: a DataRow subclass for tables that supply their own row type, a report line
 * of schedule figures, the input for marking a message unread, and two progress records with a
 * minimum, a maximum and a current value. None of the types shown here does more than store values
 * that callers set and read directly.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Takes the builder that DataTable.NewRow hands to an overridden NewRowFromBuilder, as
    /// DataRow's protected constructor needs it.
    /// </summary>
    public class DataAccessRow : DataRow
    {
        public DataAccessRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// The figure fields start as "-" and the concept and every query field start empty, so a line
    /// that was never filled displays dashes.
    /// </summary>
    public class Schedule_Item
    {
        public Schedule_Items _eItem;
        public String _strConcept = String.Empty;
        public String _strScheduledAnyDateQuery = String.Empty;
        public String _strScheduledAnyDate = "-";
        public String _strScheduledDateRangeQuery = String.Empty;
        public String _strScheduledDateRange = "-";
        public String _strCompletedQuery = String.Empty;
        public String _strCompletedNum = "-";
        public String _strCompletedPerc = "-";
        public String _strCancelledQuery = String.Empty;
        public String _strCancelledNum = "-";
        public String _strCancelledPerc = "-";
        public String _strNoShowQuery = String.Empty;
        public String _strNoShowNum = "-";
        public String _strNoShowPerc = "-";

        /// <summary>
        /// Starts as an empty list, so tooltips can be added without a null check.
        /// </summary>
        public List<String> _lstToolTips = new List<string>();
    }

    public class UpdateAsUnreadInput
    {
        public Int32 MessageId;
        public Int32 PatientId;
        public String PracticePhoneNumber;
        public String PatientPhoneNumber;
        public Boolean Marketing;
    }

    public class StreamProgress
    {
        public Int32 Minimum { get; set; }
        public Int32 Maximum { get; set; }
        public Int32 Value { get; set; }
    }

    public class UnzipFileProgress
    {
        public Int32 Minimum { get; set; }
        public Int32 Maximum { get; set; }
        public Int32 Value { get; set; }
        public String FileName { get; set; }
    }
}
