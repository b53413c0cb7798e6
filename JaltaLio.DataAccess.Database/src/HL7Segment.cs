/*
 * Maps one HL7 record type onto a database table and also parses raw HL7 message text. Subclasses
 * register HL7Field objects through addField and set table, idField and id. Save turns the
 * modified fields into a parameterised INSERT, UPDATE, deactivating UPDATE or DELETE run through
 * the shared DataAccessClient. setHL7MessageLines splits a message into per-segment slots that
 * getHL7Segment and getHL7Field later read, so it must run before those return anything. The
 * remaining members handle code and text lookups, appointment and treatment-plan workflows,
 * queueing of outgoing SIU and ADT messages per server, patient validation, facility headers and
 * age arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Abstract base whose instances carry three kinds of state: the registered field list with its
	/// table and id settings used by Save, the deleted flag that changes what Save runs, and the
	/// per-segment line slots filled from one parsed message.
	/// </summary>
	public abstract class HL7Segment
	{
        /// <summary>
        /// Segments kept in a single string hold the last matching line seen by setHL7MessageLines,
        /// because a later line of the same type overwrites an earlier one.
        /// </summary>
        private string strMSHMessageLine = "";
        private string strEVNMessageLine = "";
        private string strPIDMessageLine = "";
        private string strPD1MessageLine = "";
        /// <summary>
        /// NK1 lines are sorted by their relationship text, not by position: this slot takes the
        /// emergency contact line, strNK2MessageLine takes the employer line and strNK3MessageLine
        /// collects the family member lines.
        /// </summary>
        private string strNK1MessageLine = "";
        /// <summary>
        /// Read only through the four-argument getHL7Field with segment name "NK3" and a zero-based
        /// index.
        /// </summary>
        private List<string> strNK3MessageLine = new List<string>();
        private string strNK2MessageLine = "";
        private string strPV1MessageLine = "";

        /// <summary>
        /// Repeating segments are kept in parse order in lists, and the four-argument getHL7Field
        /// picks one of them by the set ID text that follows the segment name.
        /// </summary>
        private List<string> strOBXMessageLine = new List<string>();
        private List<string> strAL1MessageLine = new List<string>();
        private List<string> strIN1MessageLine = new List<string>();
        private List<string> strIN2MessageLine = new List<string>();
        private List<string> strNTEMessageLine = new List<string>();
        private List<string> strDG1MessageLine = new List<string>();

        private string strRF1MessageLine = "";

        private string strTXAMessageLine = "";

        private string strQPDMessageLine = "";

        private string strGT1MessageLine = "";

        private List<string> strMDHMessageLine = new List<string>();
        private List<string> strMDSMessageLine = new List<string>();
        private List<string> strFMHMessageLine = new List<string>();
        private List<string> strVACMessageLine = new List<string>();
        private List<string> strMEDMessageLine = new List<string>();
        private List<string> strZCFMessageLine = new List<string>();
        private List<string> strFT1MessageLine = new List<string>();
        private List<string> strZSHMessageLine = new List<string>();
        private List<string> strZPRMessageLine = new List<string>();

        
        // SIU - SCHEDULING INFORMATION UNSOLICITED
        private string strACCMessageLine = "";
        private string strAIGMessageLine = "";
        private string strAILMessageLine = "";
        private string strAIPMessageLine = "";
        private string strSCHMessageLine = "";
        private string strCONMessageLine = "";
        private string strMHWMessageLine = "";

        /// <summary>
        /// Holds the text of the last ADT message built by createADTMessages, or "" when the last
        /// server it reached produced no text.
        /// </summary>
        public string strADTMessage = "";

        /// <summary>
        /// Shared by every database call in this class, and passed on to the HL7ADTData and
        /// HL7SIUData objects this class creates.
        /// </summary>
        public DataAccessClient _dataAccessClient;
        /// <summary>
        /// Set by subclasses; Save splices table and idField directly into its SQL text, so they
        /// must be valid identifiers.
        /// </summary>
        protected string table = "";
		protected string idField = "";
        /// <summary>
        /// A value of zero or less tells Save to INSERT, and a positive value tells it to UPDATE or
        /// delete; after an INSERT, Save replaces it with the new row's id.
        /// </summary>
        protected int id;

        /// <summary>
        /// The order in which fields were registered becomes the column order of the generated
        /// INSERT and UPDATE statements.
        /// </summary>
        List<HL7Field> hl7Fields;
        /// <summary>
        /// Once set by SetAsDeleted, nothing clears it, so every later Save deletes or deactivates
        /// the row instead of writing fields.
        /// </summary>
        bool deleted;

        /// <summary>
        /// The values are cast to int (PhoneSteps = 0, EmailSteps = 1) when
        /// changePatientTreatmentStage asks for the steps of a treatment stage.
        /// </summary>
        public enum TreatmentStepsTypes
        {
            PhoneSteps, EmailSteps
        };

        public HL7Segment(DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;

            hl7Fields = new List<HL7Field>();
        }

        /// <summary>
        /// Returns the same instance, so a subclass can register a field and keep a reference to it
        /// in one statement.
        /// </summary>
        protected HL7Field addField(HL7Field field)
        {
            hl7Fields.Add(field);

            return field;
        }

        public List<HL7Field> GetHL7Fields()
        {
            return hl7Fields;
        }

        public void SetAsDeleted()
        {
            deleted = true;
        }

        /// <summary>
        /// The name match is exact and case-sensitive, the first registered match wins, and null
        /// comes back when no field has that name.
        /// </summary>
        public HL7Field GetHL7Field(string fieldName)
        {
            HL7Field result = null;
            foreach (HL7Field hl7Field in hl7Fields)
            {
                if (hl7Field.FieldName == fieldName)
                {
                    result = hl7Field;
                    break;
                }
            }
            return result;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Table
        {
            get { return table; }
        }

        public string IdField
        {
            get { return idField; }
        }

        /// <summary>
        /// Builds one statement from the fields that are modified, not marked DoNotSave and not the
        /// id column (that comparison ignores case). Each value is bound as "?" plus the field
        /// name. Example with table T, idField Id and modified Name and Active: id 0 gives "INSERT
        /// INTO T ( Name, Active ) VALUES ( ?Name, ?Active )"; id 5 gives "UPDATE T SET Name =
        /// ?Name, Active = ?Active WHERE Id = ?Id" with ?Id bound to 5. When no field qualifies,
        /// the query stays empty and nothing runs.
        /// </summary>
        public virtual void Save()
        {
            string strFieldList = String.Empty;
            string strParameterList = String.Empty;
            bool insert = true;
            string query = "";
            string updateFields = String.Empty;
            Dictionary<string, object> values = new Dictionary<string,object>();

            if (deleted == false)
            {
                foreach (HL7Field hl7Field in hl7Fields)
                {
                    if (hl7Field.Modified && !hl7Field.DoNotSave && IdField.ToLower() != hl7Field.FieldName.ToLower())
                    {
                        string parameterName = "?" + hl7Field.FieldName;
                        values.Add(parameterName, hl7Field.Value);

                        // The branch is chosen per field from id, so every qualifying field goes
                        // into the same list: the insert lists when id is zero or less, otherwise
                        // the SET list.
                        if (id <= 0)
                        {
                            if (strFieldList != String.Empty)
                            {
                                strFieldList += ", ";
                            }
                            if (strParameterList != String.Empty)
                            {
                                strParameterList += ", ";
                            }
                            strFieldList += hl7Field.FieldName;
                            strParameterList += parameterName;
                        }
                        else
                        {
                            if (updateFields != String.Empty)
                            {
                                updateFields += ", ";                               
                            }
                            updateFields += hl7Field.FieldName + " = " + parameterName;
                        }
                    }
                }

                query = "";
                insert = true;
                // An INSERT needs at least one qualifying field; a new record with no modified
                // fields writes nothing and keeps its id.
                if (id <= 0 && strFieldList != String.Empty && strParameterList != String.Empty)
                {
                    query = String.Format("INSERT INTO {0} ( {1} ) VALUES ( {2} )", Table, strFieldList, strParameterList);
                }
                else if (id > 0 && updateFields != String.Empty)
                {
                    insert = false;

                    // Makes sure a row with this id exists before the UPDATE, so an update of a
                    // record whose id did not come from an earlier insert still lands on a row.
                    insertRecordIfNotExists(Table, IdField, Id);

                    string idParameterName = "?" + IdField;
                    query = String.Format("UPDATE {0} SET {1} WHERE {2} = {3}", Table, updateFields, IdField, idParameterName);
                    values.Add(idParameterName, Id);
                }
            }
            else
            {
                // A deleted record that was never stored (id zero or less) produces no query at
                // all.
                if (id > 0)
                {
                    insert = false;
                    string idParameterName = "?" + IdField;

                    // These two tables are deactivated by clearing Active instead of losing the
                    // row. The format strings only use placeholders 0, 2 and 3, so the field list
                    // passed in position 1 does not appear in the SQL.
                    if (Table == "ClinicalMedications" || table == "ClinicalAllergies")
                    {
                        query = String.Format("UPDATE {0} SET Active = 0 WHERE {2} = {3}", Table, updateFields, IdField, idParameterName);
                    }
                    else if (Table == "ClinicalProblems")
                    {
                        // ClinicalProblems rows are closed by clearing activeproblem and
                        // externalid and stamping enddate. The in-memory ActiveProblem field is
                        // set to 0 to match.
                        query = String.Format("UPDATE {0} SET activeproblem = 0, externalid = 0, enddate = NOW() WHERE {2} = {3}", Table, updateFields, IdField, idParameterName);
                        GetHL7Field("ActiveProblem").Value = 0;
                    }
                    else
                    {
                        // Every table other than the three named above has its row physically
                        // deleted.
                        query = String.Format("DELETE FROM {0} WHERE {2} = {3}", Table, updateFields, IdField, idParameterName);
                    }

                    values.Add(idParameterName, Id);
                }
            }

            

            // When no statement was built, the call is skipped, and so is reading an insert id.
            if (query != String.Empty)
            {
                _dataAccessClient.Execute(query, values, 30);

                // insert stays true only on the INSERT path here, since the UPDATE and delete
                // branches clear it before query is set.
                if (insert == true)
                {
                    // Reads the id generated by the INSERT just executed through the same client
                    // and stores it, so a second Save on this object takes the UPDATE path.
                    id = _dataAccessClient.GetValue<int>("SELECT last_insert_id()");
                }
            }
            
        }

        /// <summary>
        /// Looks the id up with a parameterised SELECT and, when no row comes back, inserts a row
        /// holding only that id column, leaving every other column at its database default. The
        /// same parameter dictionary serves both statements because they bind the same "?" plus
        /// column name.
        /// </summary>
        void insertRecordIfNotExists(string strTable, string strIdField, int nId)
        {
            string query = string.Format("SELECT * FROM {0} WHERE {1} = ?{2}", strTable, strIdField, strIdField);
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add("?" + strIdField, nId);
            DataRow dr = _dataAccessClient.GetDataRow(query, values);
            if (dr == null)
            {
                query = string.Format("INSERT INTO {0} ( {1} ) VALUES ( ?{2} )", strTable, strIdField, strIdField);
                _dataAccessClient.Execute(query, values);
            }
        }

        public void SetAsModified()
        {
            foreach (HL7Field field in hl7Fields)
            {
                field.SetAsModified();
            }
        }

        public void SetAsNotModified()
        {
            foreach (HL7Field field in hl7Fields)
            {
                field.SetAsNotModified();
            }
        }

        /// <summary>
        /// Normalises line breaks so CR, LF and CRLF input all split the same way, then counts
        /// lines that begin with the segment name plus "|". A non-empty strType also requires that
        /// text somewhere in the line. Example: "OBX|1|NM\rOBX|2|ST\r" with segment "OBX" and type
        /// "ST" counts 1. With type "" it counts 2. A line starting "OBXA|" never counts because
        /// the "|" must follow the name directly.
        /// </summary>
        public static int CountMessageLines(string strMessageText, string strSegment, string strType)
        {
            int nResult = 0;
            strMessageText = strMessageText.Replace("\r", "\n");
            // Each non-overlapping LF pair becomes one LF. A run of three becomes two, so empty
            // entries can remain; they are harmless because an empty line never starts with the
            // segment prefix.
            strMessageText = strMessageText.Replace("\n\n", "\n");
            string[] strLines = strMessageText.Split('\n');
            if (strLines != null && strLines.Length > 0)
            {
                for (int n = 0; n < strLines.Length; n++)
                {
                    if (strType == "")
                    {
                        if (strLines[n].StartsWith(strSegment + "|"))
                        {
                            nResult++;
                        }
                    }
                    else if (strLines[n].StartsWith(strSegment + "|") && strLines[n].IndexOf(strType) != -1)
                    {
                        nResult++;
                    }
                }
            }

            return nResult;
        }

        /// <summary>
        /// Same normalisation as the three-argument overload, with no type filter, handed to the
        /// array overload.
        /// </summary>
        public static int CountMessageLines(string strMessageText, string strSegment)
        {
            strMessageText = strMessageText.Replace("\r", "\n");
            strMessageText = strMessageText.Replace("\n\n", "\n");

            return CountMessageLines(strMessageText.Split('\n'), strSegment);
        }

        /// <summary>
        /// Lines are not trimmed here, so a line with leading spaces does not match. A null or
        /// empty array gives 0.
        /// </summary>
        public static int CountMessageLines(string[] hl7MessageLines, string strSegment)
        {
            int nResult = 0;
            if (hl7MessageLines != null && hl7MessageLines.Length > 0)
            {
                for (int n = 0; n < hl7MessageLines.Length; n++)
                {
                    if (hl7MessageLines[n].StartsWith(strSegment + "|"))
                    {
                        nResult++;
                    }
                }
            }

            return nResult;
        }

        /// <summary>
        /// Fills the segment slots from a whole message. Each line is trimmed and routed by its
        /// first three characters: single-slot segments keep the last line seen, and repeating
        /// segments append. The lists are never cleared, so parsing a second message on the same
        /// instance adds to the earlier entries while the single slots are overwritten. An empty
        /// string leaves every slot unchanged, and segment types not listed are ignored.
        /// </summary>
        protected void setHL7MessageLines(string strMessageText)
        {
            if (strMessageText != "")
            {
                // Runs before the CR conversion so that a line starting with "|" is joined onto
                // the previous line with a space, instead of becoming a segment of its own.
                strMessageText = strMessageText.Replace("\r\n|", " |");
                strMessageText = strMessageText.Replace("\r", "\n");
                strMessageText = strMessageText.Replace("\n\n", "\n");
                string[] strLines = strMessageText.Split('\n');
                if (strLines != null && strLines.Length > 0)
                {
                    for (int n = 0; n < strLines.Length; n++)
                    {
                        string strLine = strLines[n].Trim();
                        // Empty lines are skipped here, including those left over when the LF-pair
                        // collapse leaves a blank entry.
                        if (strLine.Length > 0)
                        {
                            if (strLine.Trim().Substring(0, 3) == "MSH")
                            {
                                strMSHMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "EVN")
                            {
                                strEVNMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "PID")
                            {
                                strPIDMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "PD1")
                            {
                                strPD1MessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "NK1")
                            {
                                // An NK1 line whose text contains none of the three relationship
                                // markers is dropped. A line with more than one marker goes to the
                                // first match in this order.
                                if (strLine.IndexOf("EC^EMERGENCY CONTACT") != -1)
                                {
                                    strNK1MessageLine = strLine;
                                }
                                else if (strLine.IndexOf("EM^EMPLOYER") != -1)
                                {
                                    strNK2MessageLine = strLine;
                                }
                                else if (strLine.IndexOf("FM^FAMILY MEMBER") != -1)
                                {
                                    strNK3MessageLine.Add(strLine);
                                }
                            }
                            else if (strLine.Trim().Substring(0, 3) == "PV1")
                            {
                                strPV1MessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "IN1")
                            {
                                strIN1MessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "IN2")
                            {
                                strIN2MessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "RF1")
                            {
                                strRF1MessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "TXA")
                            {
                                strTXAMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "OBX")
                            {
                                strOBXMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "ACC")
                            {
                                strACCMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "AIG")
                            {
                                strAIGMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "AIL")
                            {
                                strAILMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "AIP")
                            {
                                strAIPMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "SCH")
                            {
                                strSCHMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "QPD")
                            {
                                strQPDMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "GT1")
                            {
                                strGT1MessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "AL1")
                            {
                                strAL1MessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "NTE")
                            {
                                strNTEMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "CON")
                            {
                                strCONMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "MHW")
                            {
                                strMHWMessageLine = strLine;
                            }
                            else if (strLine.Trim().Substring(0, 3) == "DG1")
                            {
                                strDG1MessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "MDH")
                            {
                                strMDHMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "MDS")
                            {
                                strMDSMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "FMH")
                            {
                                strFMHMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "VAC")
                            {
                                strVACMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "MED")
                            {
                                strMEDMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "ZCF")
                            {
                                strZCFMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "ZSH")
                            {
                                strZSHMessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "FT1")
                            {
                                strFT1MessageLine.Add(strLine);
                            }
                            else if (strLine.Trim().Substring(0, 3) == "ZPR")
                            {
                                strZPRMessageLine.Add(strLine);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored line for a single-slot segment name, with "NK2" giving the employer
        /// NK1 line. "NTE" is the only repeating segment served here, and it returns its first
        /// line. Any other name, and any slot that was never filled, gives "".
        /// </summary>
        public string getHL7Segment(string strSegment)
        {
            string strResult = "";

            if (strSegment == "MSH")
            {
                strResult = strMSHMessageLine;
            }
            else if (strSegment == "EVN")
            {
                strResult = strEVNMessageLine;
            }
            else if (strSegment == "PID")
            {
                strResult = strPIDMessageLine;
            }
            else if (strSegment == "PD1")
            {
                strResult = strPD1MessageLine;
            }
            else if (strSegment == "NK1")
            {
                strResult = strNK1MessageLine;
            }
            else if (strSegment == "NK2")
            {
                strResult = strNK2MessageLine;
            }
            else if (strSegment == "PV1")
            {
                strResult = strPV1MessageLine;
            }
            else if (strSegment == "RF1")
            {
                strResult = strRF1MessageLine;
            }
            else if (strSegment == "TXA")
            {
                strResult = strTXAMessageLine;
            }
            else if (strSegment == "QPD")
            {
                strResult = strQPDMessageLine;
            }
            else if (strSegment == "GT1")
            {
                strResult = strGT1MessageLine;
            }
            else if (strSegment == "ACC")
            {
                strResult = strACCMessageLine;
            }
            else if (strSegment == "AIG")
            {
                strResult = strAIGMessageLine;
            }
            else if (strSegment == "AIL")
            {
                strResult = strAILMessageLine;
            }
            else if (strSegment == "AIP")
            {
                strResult = strAIPMessageLine;
            }
            else if (strSegment == "SCH")
            {
                strResult = strSCHMessageLine;
            }
            else if (strSegment == "NTE")
            {
                if (strNTEMessageLine.Count > 0)
                {
                    strResult = strNTEMessageLine[0];
                }
            }
            else if (strSegment == "MHW")
            {
                strResult = strMHWMessageLine;
            }
            else if (strSegment == "CON")
            {
                strResult = strCONMessageLine;
            }

            return strResult;
        }

        /// <summary>
        /// Splits the stored line on '|' and then the chosen field on '^'. Index 0 of the first
        /// split is the segment name, so for most segments the index equals the HL7 field number.
        /// Example: "PID|1||12345^^^MRN||DOE^JOHN" gives "JOHN" for (PID, 5, 1) and "12345" for
        /// (PID, 3, 0). For MSH the separator itself is MSH-1, so index n reads MSH-(n+1). Any
        /// index out of range gives "".
        /// </summary>
        protected string getHL7Field(string strSegment, int componentId, int subComponentId)
        {
            string strResult = "";
            string strMessageLine = getHL7Segment(strSegment);
            if (strMessageLine != "")
            {
                string[] components = strMessageLine.Split('|');
                if (components != null && components.Length > componentId)
                {
                    string[] subComponents = components[componentId].Split('^');
                    if (subComponents != null && subComponents.Length > subComponentId)
                    {
                        strResult = subComponents[subComponentId];
                    }
                }
            }
            return strResult;
        }

        /// <summary>
        /// Same field and component lookup as the three-argument overload, but the line is picked
        /// from a repeating segment. NK3 uses a zero-based list index. Every other supported
        /// segment uses nOccurence as the set ID, which must be 1 or more. A segment name not
        /// handled below, or an occurrence with no match, gives "".
        /// </summary>
        protected string getHL7Field(string strSegment, int componentId, int subComponentId, int nOccurence)
        {
            string strResult = "";
            string strMessageLine = "";

            if (strSegment == "NK3")
            {
                if (nOccurence >= 0 && nOccurence < strNK3MessageLine.Count)
                {
                    // An index at or past the list count leaves the line empty.
                    strMessageLine = strNK3MessageLine[nOccurence];
                }
            }

            if (strSegment == "OBX")
            {
                if (nOccurence > 0 && strOBXMessageLine.Count > 0)
                {
                    for (int n = 0; n < strOBXMessageLine.Count; n++)
                    {
                        // The set ID starts at character 4, right after the three-letter name and
                        // its "|". The number of characters compared is the digit count of
                        // nOccurence. Example: occurrence 2 against "OBX|1|..." then "OBX|2|..."
                        // compares "1" and then "2", so it picks the second line. Occurrence 12
                        // compares the two characters at positions 4 and 5.
                        int nLength = nOccurence.ToString().Length;

                        if (strOBXMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strOBXMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "AL1")
            {
                if (nOccurence > 0 && strAL1MessageLine.Count > 0)
                {
                    for (int n = 0; n < strAL1MessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strAL1MessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strAL1MessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "IN1")
            {
                if (nOccurence > 0 && strIN1MessageLine.Count > 0)
                {
                    for (int n = 0; n < strIN1MessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strIN1MessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strIN1MessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "IN2")
            {
                if (nOccurence > 0 && strIN2MessageLine.Count > 0)
                {
                    for (int n = 0; n < strIN2MessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strIN2MessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strIN2MessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "NTE")
            {
                if (nOccurence > 0 && strNTEMessageLine.Count > 0)
                {
                    for (int n = 0; n < strNTEMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strNTEMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strNTEMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "DG1")
            {
                if (nOccurence > 0 && strDG1MessageLine.Count > 0)
                {
                    for (int n = 0; n < strDG1MessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strDG1MessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strDG1MessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "MDH")
            {
                if (nOccurence > 0 && strMDHMessageLine.Count > 0)
                {
                    for (int n = 0; n < strMDHMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strMDHMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strMDHMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "MDS")
            {
                if (nOccurence > 0 && strMDSMessageLine.Count > 0)
                {
                    for (int n = 0; n < strMDSMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strMDSMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strMDSMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "FMH")
            {
                if (nOccurence > 0 && strFMHMessageLine.Count > 0)
                {
                    for (int n = 0; n < strFMHMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strFMHMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strFMHMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "VAC")
            {
                if (nOccurence > 0 && strVACMessageLine.Count > 0)
                {
                    for (int n = 0; n < strVACMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strVACMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strVACMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "MED")
            {
                if (nOccurence > 0 && strMEDMessageLine.Count > 0)
                {
                    for (int n = 0; n < strMEDMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strMEDMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strMEDMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "ZCF")
            {
                if (nOccurence > 0 && strZCFMessageLine.Count > 0)
                {
                    for (int n = 0; n < strZCFMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strZCFMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strZCFMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "ZSH")
            {
                if (nOccurence > 0 && strZSHMessageLine.Count > 0)
                {
                    for (int n = 0; n < strZSHMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strZSHMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strZSHMessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "FT1")
            {
                if (nOccurence > 0 && strFT1MessageLine.Count > 0)
                {
                    for (int n = 0; n < strFT1MessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strFT1MessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strFT1MessageLine[n];
                            break;
                        }
                    }
                }
            }

            if (strSegment == "ZPR")
            {
                if (nOccurence > 0 && strZPRMessageLine.Count > 0)
                {
                    for (int n = 0; n < strZPRMessageLine.Count; n++)
                    {
                        int nLength = nOccurence.ToString().Length;
                        if (strZPRMessageLine[n].Substring(4, nLength) == nOccurence.ToString())
                        {
                            strMessageLine = strZPRMessageLine[n];
                            break;
                        }
                    }
                }
            }

            // The chosen line goes through the same '|' and '^' splitting as the three-argument
            // overload, with the same "" result for indices out of range.
            if (strMessageLine != "")
            {
                string[] components = strMessageLine.Split('|');
                if (components != null && components.Length > componentId)
                {
                    string[] subComponents = components[componentId].Split('^');
                    if (subComponents != null && subComponents.Length > subComponentId)
                    {
                        strResult = subComponents[subComponentId];
                    }
                }
            }
            return strResult;
        }

        /// <summary>
        /// Maps a one-character employment status code to display text. An unrecognised code, or
        /// null, gives "". getPatientEmployerAddressEmployeeStatusByText accepts each text returned
        /// here, so the two round-trip (for example "Full-Time" gives '1').
        /// </summary>
        public string getPatientEmployerAddressEmployeeStatusText(string strEmployeeStatus)
        {
            switch (strEmployeeStatus)
            {
                case "9":
                    return "Unknown";
                case "F":
                    return "Full Time Student";
                case "P":
                    return "Part Time Student";
                case "1":
                    return "Full-Time";
                case "2":
                    return "Part-Time";
                case "3":
                    return "Not Employed";
                case "4":
                    return "Self Employed";
                case "5":
                    return "Retired";
                case "6":
                    return "Active Duty Military";
            }

            return "";
        }

        /// <summary>
        /// Only 0, 1 and 2 have text; any other number gives "".
        /// </summary>
        public string getPatientInsuredTypeText(int nInsuredType)
        {
            if (nInsuredType == 0)
            {
                return "Self";
            }
            if (nInsuredType == 1)
            {
                return "Responsible Party";
            }
            else if (nInsuredType == 2)
            {
                return "Other";
            }

            return "";
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Unknown text falls back to 0, so it reads
        /// the same as "Self".
        /// </summary>
        public int getPatientInsuredTypeByText(string strPatientInsuredType)
        {
            if (strPatientInsuredType == "Self")
            {
                return 0;
            }
            if (strPatientInsuredType == "Responsible Party")
            {
                return 1;
            }
            else if (strPatientInsuredType == "Other")
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Trims and lowercases before comparing, and accepts two spellings for full-time,
        /// part-time and military status. Unrecognised text gives a space character rather than a
        /// code.
        /// </summary>
        public char getPatientEmployerAddressEmployeeStatusByText(string strEmployeeStatusText)
        {
            strEmployeeStatusText = strEmployeeStatusText.Trim().ToLower();
            if (strEmployeeStatusText == "unknown")
            {
                return '9';
            }
            else if (strEmployeeStatusText == "full time employed" ||
                    strEmployeeStatusText == "full-time")
            {
                return '1';
            }
            else if (strEmployeeStatusText == "part time employed" ||
                    strEmployeeStatusText == "part-time")
            {
                return '2';
            }
            else if (strEmployeeStatusText == "not employed")
            {
                return '3';
            }
            else if (strEmployeeStatusText == "self employed")
            {
                return '4';
            }
            else if (strEmployeeStatusText == "retired")
            {
                return '5';
            }
            else if (strEmployeeStatusText == "active military" ||
                    strEmployeeStatusText == "active duty military")
            {
                return '6';
            }
            else if (strEmployeeStatusText == "full time student")
            {
                return 'F';
            }
            else if (strEmployeeStatusText == "part time student")
            {
                return 'P';
            }
            else
            {
                return ' ';
            }
        }

        /// <summary>
        /// The lookup uses the lowercased problem text, but a new row is inserted with the text as
        /// given. Without bInsertIfNotExists, a missing problem gives 0.
        /// </summary>
        public int getProblemId(string strProblem, bool bInsertIfNotExists)
        {
            int nResult = 0;
            DataRow dr = _dataAccessClient.Problems.GetByProblem(strProblem.ToLower());
            if (dr != null)
            {
                nResult = Convert.ToInt32(dr["ProblemId"]);
            }

            if (nResult <= 0 && bInsertIfNotExists)
            {
                nResult = _dataAccessClient.Problems.InsertIfNotExists(strProblem);
            }

            return nResult;
        }

        /// <summary>
        /// Fills the id and name of the first general resource (type 0) and the first location
        /// resource (type 1) booked on the appointment. Each pair is only written while its id is
        /// still null, so callers pass null refs to receive values, and a non-null id keeps its
        /// value and its name untouched. Exceptions are swallowed, so on failure the refs keep
        /// whatever was set before the failure.
        /// </summary>
        public void getApptResources(int nApptId, ref string strResGenId, ref string strResGenName, ref string strResLocId, ref string strResLocName)
        {
            try
            {
                DataSet ds = _dataAccessClient.PatientApptResources.GetByApptId(nApptId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            int nResourceType = Convert.ToInt32(dr["resourcetype"]);

                            if (nResourceType == 0 && strResGenId == null)
                            {
                                // A database NULL comes back as DBNull, so a missing external id
                                // falls back to the resource id.
                                if (!Convert.IsDBNull(dr["externalid"]))
                                {
                                    strResGenId = Convert.ToString(dr["externalid"]);
                                }
                                else
                                {
                                    strResGenId = Convert.ToString(dr["apptresourceid"]);
                                }
                                strResGenName = Convert.ToString(dr["resourcename"]);
                            }

                            if (nResourceType == 1 && strResLocId == null)
                            {
                                if (!Convert.IsDBNull(dr["externalid"]))
                                {
                                    strResLocId = Convert.ToString(dr["externalid"]);
                                }
                                else
                                {
                                    strResLocId = Convert.ToString(dr["apptresourceid"]);
                                }
                                strResLocName = Convert.ToString(dr["resourcename"]);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inserts the appointment, publishes its id to the tracing client when one is set, and
        /// records the change. Because this is the appointment's first change row,
        /// insertPatientAppointmentChange counts 1 and queues an SIU S12 for each eligible server.
        /// </summary>
        public int insertPatientAppointment(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved,
            int nUserId, string strCreateSystem, string strComments, string strFacility, int nServiceFacilityId)
        {
            int nResult = _dataAccessClient.PatientAppointments.Insert(nPatientId, strExternalApptId, dtAppt, nDuration, strProvider, strReason, bApproved,
                    strCreateSystem, strComments, strFacility, nServiceFacilityId);
			
			_dataAccessClient.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientAppointmentId, nResult);
            insertPatientAppointmentChange(nResult, false);

            return nResult;
        }

        /// <summary>
        /// The change record queues S13 while the appointment is active, or S15 when it is
        /// cancelled. The sync entry's last-modified value is then updated with 0 as its second
        /// argument.
        /// </summary>
        public void updatePatientAppointment(int nApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved,
            string strComments, string strFacility, int nUserId, int nServiceFacilityId)
        {
            _dataAccessClient.PatientAppointments.UpdateInfo(nApptId, dtAppt, nDuration, strProvider, strReason, bApproved, strComments, strFacility, nServiceFacilityId);
            insertPatientAppointmentChange(nApptId, false);
            _dataAccessClient.AppointmentSync.UpdateLastModified(nApptId, 0);
        }

        /// <summary>
        /// The appointment is cancelled before the change is recorded, so IsCancelled already
        /// returns true when insertPatientAppointmentChange picks the event: S15 for an appointment
        /// with an earlier change row. The cancel trigger (not no-show) then moves any linked
        /// treatment plans.
        /// </summary>
        public void cancelPatientAppointment(int nApptId)
        {
            _dataAccessClient.PatientAppointments.CancelHl7(nApptId);
            int nPatientId = _dataAccessClient.PatientAppointments.GetPatientIdById(nApptId);

            insertPatientAppointmentChange(nApptId, false);
            appointmentCancel(nPatientId, nApptId, false);
            _dataAccessClient.AppointmentSync.UpdateLastModified(nApptId, 0);
        }

        /// <summary>
        /// Moves each treatment plan linked to the appointment to the stage configured as the
        /// cancel or no-show trigger of the appointment's event type. If the appointment or event
        /// type row is missing, the trigger id stays -1 and no plan changes. A plan only changes
        /// when its treatment plan includes that stage. The move is logged with user id 1 and
        /// bAvoidSkipOnAdd true.
        /// </summary>
        public void appointmentCancel(int nPatientId, int nAppointmentId, bool bNoShow)
        {
            int id = -1;
            int nPatientTreatmentPlanId = -1;
            int nTreatmentStageId = -1;
            int nProviderId = 0;

            DataRow dr = _dataAccessClient.PatientAppointments.GetById(nAppointmentId, false, false, true);
            if (dr != null)
            {
                id = Convert.ToInt32(dr["eventtypeid"]);
                string strProvider = Convert.ToString(dr["provider"]);
                nProviderId = Convert.ToInt32(dr["providerid"]);
            }
            int nUserId = _dataAccessClient.Providers.GetUserIdById(nProviderId);

            if (id > 0)
            {
                // Cancel or No Show
                DataRow dr2 = _dataAccessClient.EventType.GetById(id);
                if (dr2 != null)
                {
                    if (bNoShow)
                    {
                        nTreatmentStageId = Convert.ToInt32(dr2["NoShowTriggerId"]);
                    }
                    else
                    {
                        nTreatmentStageId = Convert.ToInt32(dr2["CancelTriggerId"]);
                    }
                    int nDocumentTemplateId = Convert.ToInt32(dr2["DocumentTemplateId"]);
                }

                DataSet ds2 = _dataAccessClient.PatientAppointmentProcedureOfInterests.GetByPatientApptId(nAppointmentId);
                if (ds2 != null)
                {
                    if (ds2.Tables.Count > 0)
                    {
                        foreach (DataRow dr3 in ds2.Tables[0].Rows)
                        {
                            // The first column of each procedure-of-interest row is read as the
                            // patient treatment plan id; values below 1 are passed over.
                            nPatientTreatmentPlanId = Convert.ToInt32(dr3[0]);

                            if (nPatientTreatmentPlanId >= 1)
                            {
                                int nTreatmentPlanId = _dataAccessClient.PatientTreatmentPlans.GetTreatmentPlanIdById(nPatientTreatmentPlanId);

                                if (nTreatmentStageId > 0 && _dataAccessClient.TreatmentPlanStages.HasTreatmentPlanStage(nTreatmentPlanId, nTreatmentStageId) == true)
                                {
                                    changePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTreatmentStageId, true, 1, nAppointmentId, null, null, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. The step count is read first, so new steps are numbered after the
        /// existing ones. Then the plan's stage and status are set, and existing steps may be
        /// marked skipped. The stage's steps are added, and finally consent-based skipping and
        /// next-action assignment run over the whole plan. Example: a plan with 4 steps moving to a
        /// stage with 2 steps inserts them with orders 5 and 6.
        /// </summary>
        public void changePatientTreatmentStage(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentStageId, bool bRecordStageChange, int nUserID, int nApptId,
            string strSystemInformationComputerName = null, string strSystemInformationUserName = null, bool bAvoidSkipOnAdd = false)
        {
            int nNextTPStepOrder = _dataAccessClient.PatientTPSteps.GetCountByPatientTreatmentPlanId(nPatientTreatmentPlanId);
            int nPlanStatus = 0;
            bool bMarkAsSkipped = false;

            DataRow dr = _dataAccessClient.TreatmentStage.GetById(nTreatmentStageId);
            if (dr != null)
            {
                // changeplanstatus becomes the plan's new status, and markasskipped decides
                // whether the plan's existing steps are marked skipped before new ones are added.
                // When the stage row is missing, the status is 0 and nothing is skipped.
                nPlanStatus = Convert.ToInt32(dr["changeplanstatus"]);
                int nPlanCancelType = Convert.ToInt32(dr["plancanceltype"]);
                bMarkAsSkipped = Convert.ToBoolean(dr["markasskipped"]);
            }

            List<int> stepsIds = new List<int>();
            // Email steps are used only when the patient has email scheduling consent and a
            // non-empty email address. If that yields no steps, whether for lack of consent or
            // because the stage defines none, the phone steps are used instead.
            if (_dataAccessClient.PatientConsent.HasEmailMedicalScheduleConsent(nPatientId)
                && _dataAccessClient.PatientPersonalInfo.GetEmailByPatientId(nPatientId).Length > 0)
            {
                stepsIds = _dataAccessClient.TreatmentStageSteps.GetIdsByTreatmentStageIdAndType(nTreatmentStageId, (int)TreatmentStepsTypes.EmailSteps);
            }

            if (stepsIds.Count == 0)
            {
                stepsIds = _dataAccessClient.TreatmentStageSteps.GetIdsByTreatmentStageIdAndType(nTreatmentStageId, (int)TreatmentStepsTypes.PhoneSteps);
            }


            _dataAccessClient.PatientTreatmentPlans.UpdateTreatmentStageIdAndStatus(nPatientId, nPatientTreatmentPlanId, nPlanStatus, nTreatmentStageId);

            if (bMarkAsSkipped)
            {
                _dataAccessClient.PatientTPSteps.UpdateMarkAsSkipped(nPatientTreatmentPlanId, nUserID);
            }

            int nNext = nNextTPStepOrder + 1;
            foreach (int nStepId in stepsIds)
            {
                // Existence is checked before the insert, so the new row does not count toward its
                // own check. A step that was already on this plan for this stage still gets a new
                // row, but that row is given status 3 unless bAvoidSkipOnAdd is set.
                bool bExisted = _dataAccessClient.PatientTPSteps.Exists(nPatientId, nPatientTreatmentPlanId, nTreatmentStageId, nStepId);
                int result = _dataAccessClient.PatientTPSteps.Insert(nPatientTreatmentPlanId, nStepId, nNext, nApptId);
				_dataAccessClient.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientTPStepId, result);
                if (bExisted == true && !bAvoidSkipOnAdd) //Event appointments should always be added
                {
                    _dataAccessClient.PatientTPSteps.Update(result, 3);
                }
                nNext++;
            }

            // Consent skipping runs before next-action assignment, so steps it gives status 5 are
            // passed over when the next step to activate is chosen.
            skipStepsWithoutConsent(nPatientId, nPatientTreatmentPlanId);
            assignNextActionDate(nPatientId, nPatientTreatmentPlanId, nUserID, -1);

            if (bRecordStageChange)
            {
                _dataAccessClient.PatientTreatmentStageLog.Insert(nPatientTreatmentPlanId, strSystemInformationComputerName, strSystemInformationUserName, nUserID);
            }
        }

        /// <summary>
        /// Records a non-sync change; the computer and user names are passed through unchanged.
        /// </summary>
        public void insertPatientAppointmentChange(int nApptId, bool bDeleted, string strComputerName = null, string strUserName = null)
        {
            insertPatientAppointmentChange(nApptId, bDeleted, false, strComputerName, strUserName);
        }

        /// <summary>
        /// The change row is inserted before the count is read, so the first change of an
        /// appointment counts 1 and sends S12. Later changes send S13, or S15 once the appointment
        /// is cancelled. A deletion always sends S15. The HL7SIUData built here with zeros only
        /// carries freshly loaded server configurations for createSIUMessage.
        /// </summary>
        public void insertPatientAppointmentChange(int nApptId, bool bDeleted, bool bIsSync, string strComputerName = null, string strUserName = null)
        {
            _dataAccessClient.PatientAppointmentChanges.Insert(nApptId, bDeleted, bIsSync, strComputerName, strUserName);

            HL7SIUData hl7SIUData = new HL7SIUData(0, 0, _dataAccessClient);
            hl7SIUData.loadHL7MessageServersConfigs();

            if (bDeleted)
            {
                createSIUMessage("S15", nApptId, hl7SIUData);
            }
            else
            {
                if (_dataAccessClient.PatientAppointmentChanges.GetCountByApptId(nApptId) < 2)
                {
                    createSIUMessage("S12", nApptId, hl7SIUData);
                }
                else if (_dataAccessClient.PatientAppointments.IsCancelled(nApptId) == false)
                {
                    createSIUMessage("S13", nApptId, hl7SIUData);
                }
                else
                {
                    createSIUMessage("S15", nApptId, hl7SIUData);
                }
            }
        }

        /// <summary>
        /// Resolves the appointment's patient and sends the event to every server in the supplied
        /// data object's configuration list.
        /// </summary>
        public void createSIUMessage(string strEventCode, int nApptId, HL7Data hL7Data)
        {
            int nPatientId = _dataAccessClient.PatientAppointments.GetPatientIdById(nApptId);
            DateTime dtMessage = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            createSIUMessages(nPatientId, nApptId, strEventCode, hL7Data.hl7MessageServersConfigs);
        }

        /// <summary>
        /// Sends ADT only to the type 9 servers and only when the patient has a name, date of birth
        /// and email. bAvoidUpdatesForMyPN is false here, so type 9 servers are not skipped inside
        /// createADTMessages.
        /// </summary>
        public void createADTMessagesForMyJaltaLio(int nPatientId, List<HL7MessageServerConfig> hl7MessageServersConfigs)
        {
            if (hasValidNameDobAndEmail(nPatientId, false))
            {
                createADTMessages(nPatientId, false, 9, false, 0, hl7MessageServersConfigs);
            }
        }


        /// <summary>
        /// Same as the full overload with email authentication required
        /// (bDoNotRequireEmailAuthentication false).
        /// </summary>
        public void createADTMessages(int nPatientId, bool bNewPatient, int nServiceType, bool bAvoidUpdatesForMyPN, int nProviderId, List<HL7MessageServerConfig> hl7MessageServersConfigs)
        {
            createADTMessages(nPatientId, bNewPatient, nServiceType, bAvoidUpdatesForMyPN, nProviderId, false, hl7MessageServersConfigs);
        }

        /// <summary>
        /// Builds and stores one ADT message per eligible server. A server must have a listed
        /// service type and UseADT set, and must match nServiceType when that is positive. Type 9
        /// servers are skipped when bAvoidUpdatesForMyPN is set or the patient lacks a valid name,
        /// DOB and email. SendADTBeforeDFT servers need a DFT already sent and at least one charge.
        /// The HL7ADTData is built once, from the first server that passes, and reused for the
        /// rest. Each non-empty message is recorded as an outgoing message and its text uploaded to
        /// that message's storage.
        /// </summary>
        public void createADTMessages(int nPatientId, bool bNewPatient, int nServiceType, bool bAvoidUpdatesForMyPN, int nProviderId, bool bDoNotRequireEmailAuthentication, List<HL7MessageServerConfig> hl7MessageServersConfigs)
        {
            string strHL7MessageServerTypes = "1|2|3|4|5|9|10|12|";
            HL7ADTData hl7ADTData = null;
            foreach (HL7MessageServerConfig hl7messageserverConfig in hl7MessageServersConfigs)
            {
                try
                {
                    // The service type plus "|" is searched in the list, so type 11 ("11|") is
                    // rejected while 1, 10 and 12 are accepted.
                    if (strHL7MessageServerTypes.IndexOf(hl7messageserverConfig.servicetype.ToString() + "|") != -1)
                    {
                        if (!hl7messageserverConfig.UseADT)
                        {
                            continue;
                        }
                        if (nServiceType > 0 && hl7messageserverConfig.servicetype != nServiceType)
                        {
                            continue;
                        }
                        if (hl7messageserverConfig.servicetype == 9 &&
                            bAvoidUpdatesForMyPN == true)
                        {
                            continue;
                        }
                        if (hl7messageserverConfig.servicetype == 9 &&
                            hasValidNameDobAndEmail(nPatientId, false) == false)
                        {
                            continue;
                        }
                        if (hl7messageserverConfig.SendADTBeforeDFT == true &&
                            _dataAccessClient.HL7MessageServersSendADTBeforeDFT.GetSentDFTByPatientId(hl7messageserverConfig.hl7messageserverid, nPatientId) == false)
                        {
                            continue;
                        }
                        if (hl7messageserverConfig.SendADTBeforeDFT == true &&
                            _dataAccessClient.PatientCharges.CountByPatientId(nPatientId) == 0)
                        {
                            continue;
                        }
                        if (hl7ADTData == null)
                        {
                            hl7ADTData = new HL7ADTData(nPatientId, hl7messageserverConfig, _dataAccessClient);
                        }
                        if (nProviderId > 0)
                        {
                            continue;
                        }

                        // strADTMessage ends up holding the result for the last server processed,
                        // not the first.
                        string strADTMessageText = hl7ADTData.GetHL7Message(hl7messageserverConfig, bNewPatient, bDoNotRequireEmailAuthentication);
                        if (strADTMessageText.Length > 0)
                        {
                            int nMessageId = _dataAccessClient.HL7MessageServerOutgoingMessages.Insert(hl7messageserverConfig.hl7messageserverid, strADTMessageText);
                            int nStorageId = _dataAccessClient.HL7MessageServerOutgoingMessages.GetStorageIdById(nMessageId);
                            _dataAccessClient.Storage.UploadString(nStorageId, strADTMessageText);
                            this.strADTMessage = strADTMessageText;
                        }
                        else
                        {
                            this.strADTMessage = "";
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same check with the error text discarded; bIgnoreMPNId false means the patient must have
        /// a positive id from GetMyJaltaLioIdById.
        /// </summary>
        public bool hasValidNameDobAndEmail(int nPatientId, bool bIgnoreMPNId)
        {
            string strErrorMessage = "";
            return hasValidNameDobAndEmail(nPatientId, out strErrorMessage, bIgnoreMPNId);
        }

        /// <summary>
        /// Returns true only when the patient row exists, last and first names are non-empty, the
        /// DOB year is after 1900, and the email is non-empty and contains "@". strErrorMessage
        /// holds the first failure found. Example: a blank first name and a DOB year of 1850 report
        /// the first name. A missing row, or a linked id of 0 or less when not ignored, gives false
        /// with an empty message.
        /// </summary>
        public bool hasValidNameDobAndEmail(int nPatientId, out string strErrorMessage, bool bIgnoreMPNId)
        {
            bool bResult = false;
            bool bHasNameAndDob = false;
            bool bDOBIsValid = false;
            strErrorMessage = "";

            int nMyJaltaLioId = -1;

            if (!bIgnoreMPNId)
            {
                nMyJaltaLioId = _dataAccessClient.Patients.GetMyJaltaLioIdById(nPatientId);
            }

            // -1 means the lookup was skipped because of bIgnoreMPNId; a looked-up value of 0 or
            // less skips every check and the result stays false.
            if (nMyJaltaLioId > 0 || nMyJaltaLioId == -1)
            {
                DataRow dr = _dataAccessClient.Patients.GetById(nPatientId, true);
                if (dr != null)
                {
                    string strLastName = Convert.ToString(dr["lastname"]);
                    string strFirstName = Convert.ToString(dr["firstname"]);
                    DateTime dtDOB = Convert.ToDateTime(dr["dob"]);

                    if (strLastName.Length == 0)
                    {
                        strErrorMessage = "The patient does not have a Last Name";
                    }
                    else if (strFirstName.Length == 0)
                    {
                        strErrorMessage = "The patient does not have a First Name";
                    }
                    else
                    {
                        bHasNameAndDob = true;
                    }

                    if (dtDOB.Year > 1900)
                    {
                        bDOBIsValid = true;
                    }
                    else if (strErrorMessage == "")
                    {
                        strErrorMessage = "The patient does not have a Date of Birth";
                    }
                }

                // The email is only read when both the name and the DOB passed, so an email
                // problem is reported only for an otherwise valid patient.
                if (bHasNameAndDob && bDOBIsValid)
                {
                    string strEmail = _dataAccessClient.PatientPersonalInfo.GetEmailByPatientId(nPatientId); ;
                    if (strEmail.Length == 0)
                    {
                        strErrorMessage = "The patient does not have an Email";
                    }
                    else if (strEmail.Contains("@") == false)
                    {
                        strErrorMessage = "The patient does not have a valid Email";
                    }
                    else
                    {
                        bResult = true;
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Works like createADTMessages for scheduling messages. Servers of service types 1 to 5
        /// and 9 with UseSCH set qualify, and type 9 also needs a valid name, DOB and email. The
        /// HL7SIUData for the patient and appointment is built once, by the first qualifying
        /// server, and reused. Each non-empty message text is stored as an outgoing message and
        /// uploaded to its storage.
        /// </summary>
        public void createSIUMessages(int nPatientId, int nApptId, string strEventCode, List<HL7MessageServerConfig> hl7MessageServersConfigs)
        {
            string strHL7MessageServerTypes = "1|2|3|4|5|9|";
            HL7SIUData hl7SIUData = null;
            foreach (HL7MessageServerConfig hl7messageserverConfig in hl7MessageServersConfigs)
            {
                try
                {
                    if (strHL7MessageServerTypes.IndexOf(hl7messageserverConfig.servicetype.ToString() + "|") != -1)
                    {
                        if (!hl7messageserverConfig.UseSCH)
                        {
                            continue;
                        }
                        if (hl7messageserverConfig.servicetype == 9 &&
                            hasValidNameDobAndEmail(nPatientId, false) == false)
                        {
                            continue;
                        }
                        if (hl7SIUData == null)
                        {
                            hl7SIUData = new HL7SIUData(nPatientId, nApptId, _dataAccessClient);
                        }
                        string strSIUMessageText = hl7SIUData.GetHL7Message(hl7messageserverConfig, strEventCode);
                        if (strSIUMessageText.Length > 0)
                        {
                            int nMessageId = _dataAccessClient.HL7MessageServerOutgoingMessages.Insert(hl7messageserverConfig.hl7messageserverid, strSIUMessageText);
                            int nStorageId = _dataAccessClient.HL7MessageServerOutgoingMessages.GetStorageIdById(nMessageId);
                            _dataAccessClient.Storage.UploadString(nStorageId, strSIUMessageText);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Includes the facility id by default.
        /// </summary>
        public string getFacilityHeader(int nPatientId, int nFacilityId)
        {
            return getFacilityHeader(nPatientId, nFacilityId, true);
        }

        /// <summary>
        /// Picks the facility from the argument, then the patient's main facility, then the global
        /// default, taking the first value of 1 or more. The id is External_Id when that is
        /// non-empty, otherwise ServiceFacilityId. Example: name "A&amp;B Clinic" with fallback id
        /// 7 and bAddId gives "A\aB Clinic^7". With no facility row, the result is "^" or "".
        /// </summary>
        public string getFacilityHeader(int nPatientId, int nFacilityId, bool bAddId)
        {
            string strResult = "";
            string strFacilityId = "";
            string strFacilityName = "";
            if (nFacilityId < 1)
            {
                nFacilityId = _dataAccessClient.PatientPersonalInfo.GetMainFacilityIdByPatientId(nPatientId);
            }
            if (nFacilityId < 1)
            {
                nFacilityId = _dataAccessClient.GlobalSettings.GetDefaultFacilityIdById();
            }
            DataRow dr = _dataAccessClient.ServiceFacilities.GetById(nFacilityId);
            if (dr != null)
            {
                strFacilityId = Convert.ToString(dr["External_Id"]);
                if (strFacilityId.Length == 0)
                {
                    // '|' is removed and '^' becomes a space in the fallback id and the name, so
                    // these values cannot add HL7 field or component breaks to the header.
                    strFacilityId = Convert.ToString(dr["ServiceFacilityId"]).Replace("|", "").Replace("^", " ");
                }
                strFacilityName = Convert.ToString(dr["Name"]).Replace("|", "").Replace("^", " ");
            }

            if (bAddId)
            {
                strResult = strFacilityName + "^" + strFacilityId;
            }
            else
            {
                strResult = strFacilityName;
            }

            // Each "&" becomes the two characters backslash and 'a'.
            return strResult.Replace("&", "\\a");
        }

        /// <summary>
        /// Uses the server clock rather than the local machine's time, so ages agree across
        /// clients.
        /// </summary>
        public int getPatientAge(int nPatientId)
        {
            DateTime dtToday = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            DateTime dtDOB = _dataAccessClient.Patients.GetDobById(nPatientId);

            return getPatientAge(dtToday, dtDOB);
        }

        /// <summary>
        /// Counts calendar years, then subtracts one if this year's birthday has not yet arrived.
        /// Example: born on day 15 of month 6 in year Y and checked on day 1 of month 3 in year
        /// Y+24, nAge starts at 24; today minus 24 years is day 1 of month 3 in year Y, the DOB is
        /// later, so the result is 23. A DOB in the current year or later gives 0 straight away.
        /// </summary>
        public int getPatientAge(DateTime dtToday, DateTime dtDOB)
        {
            // Based on the accepted answer: http://stackoverflow.com/questions/4127363/date-difference-in-years-using-c-sharp
            int nAge = dtToday.Year - dtDOB.Year;
            if (nAge <= 0)
            {
                nAge = 0;
                return nAge;
            }
            else if (dtDOB > dtToday.AddYears(-nAge))
            {
                nAge--;
            }
            return nAge;
        }

        public int getPatientAgeInMonths(int nPatientId)
        {
            DateTime dtToday = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            DateTime dtDOB = _dataAccessClient.Patients.GetDobById(nPatientId);

            return getPatientAgeInMonths(dtToday, dtDOB);
        }

        /// <summary>
        /// Counts whole months from the year and month difference, then subtracts one if the day of
        /// the month has not yet been reached. Example: DOB on day 31 of month 1 and today on day
        /// 15 of month 3 of the same year give 2. Today minus 2 months is day 15 of month 1, which
        /// is before the DOB, so the result is 1. Zero or negative differences give 0.
        /// </summary>
        public int getPatientAgeInMonths(DateTime dtToday, DateTime dtDOB)
        {
            // Based on the accepted answer: http://stackoverflow.com/questions/4127363/date-difference-in-years-using-c-sharp
            int nAgeInMonths = (dtToday.Year * 12 + dtToday.Month) - (dtDOB.Year * 12 + dtDOB.Month);

            if (nAgeInMonths <= 0)
            {
                nAgeInMonths = 0;
                return nAgeInMonths;
            }
            else if (dtDOB > dtToday.AddMonths(-nAgeInMonths))
            {
                nAgeInMonths--;
            }
            return nAgeInMonths;
        }

        /// <summary>
        /// Does nothing unless the global auto-skip setting is on. Without a consent row all three
        /// consents stay false, so every mail, email and text step that is still open is skipped.
        /// Only steps with status 0 or 1 are touched, and a step lacking the needed consent is set
        /// to status 5.
        /// </summary>
        public void skipStepsWithoutConsent(int nPatientId, int nPatientTreatmentPlanId)
        {
            if (_dataAccessClient.GlobalSettings.GetAutoSkipStepsWithoutConsentById() == true)
            {
                bool bMailConsent = false;
                bool bEmailConsent = false;
                bool bTextConsent = false;

                DataRow dr = _dataAccessClient.PatientConsent.GetById(nPatientId);
                if (dr != null)
                {
                    bMailConsent = Convert.ToBoolean(dr["mail"]);
                    // Email consent needs both the email flag and emailotherinfo, and text consent
                    // needs both TextPage and TextMedicalAndScheduling.
                    bEmailConsent = Convert.ToBoolean(dr["email"]) && Convert.ToBoolean(dr["emailotherinfo"]);
                    bTextConsent = Convert.ToBoolean(dr["TextPage"]) && Convert.ToBoolean(dr["TextMedicalAndScheduling"]);
                }

                DataSet ds = _dataAccessClient.PatientTPSteps.GetAllByPatientTreatmentPlanId(nPatientTreatmentPlanId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr2 in ds.Tables[0].Rows)
                        {
                            int nPatientTPStepID = Convert.ToInt32(dr2["PatientTPStepID"]);
                            int nStepType = Convert.ToInt32(dr2["StepType"]);
                            int nStepStatus = Convert.ToInt32(dr2["Status"]);
                            if (nStepStatus == 0 || nStepStatus == 1)
                            {

                                switch (nStepType)
                                {
                                    case 3:
                                    case 9:
                                    case 10:
                                        if (bMailConsent == false)
                                        {
                                            _dataAccessClient.PatientTPSteps.Update(nPatientTPStepID, 5);
                                        }
                                        break;
                                    case 11:
                                    case 12:
                                    case 13:
                                    case 14:
                                    case 16:
                                        if (bEmailConsent == false)
                                        {
                                            _dataAccessClient.PatientTPSteps.Update(nPatientTPStepID, 5);
                                        }
                                        break;
                                    case 18:
                                        if (bTextConsent == false)
                                        {
                                            _dataAccessClient.PatientTPSteps.Update(nPatientTPStepID, 5);
                                        }
                                        break;
                                    case 19:
                                        if (bEmailConsent == false)
                                        {
                                            _dataAccessClient.PatientTPSteps.Update(nPatientTPStepID, 5);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates at most one step per call. The plan's next action is first reset to step 0 at
        /// the server time. The loop then walks the chosen range and activates the first step with
        /// status 0, unless a step with status 1 or 4 comes first. Afterwards the plan's next
        /// action is taken from GetNextByPatientTreatmentPlanId when that returns a positive step
        /// id.
        /// </summary>
        public void assignNextActionDate(int nPatientId, int nPatientTreatmentPlanId, int nUserID, int nStepOn)
        {
            int nNextApptDateId = -1;
            int nProcedureDateId = -1;
            DateTime dtServerDateTime = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            DateTime dtNextApptDate = dtServerDateTime;
            DateTime dtProcedureDate = dtServerDateTime;
            DateTime dt = dtServerDateTime;
            DateTime dtActionDate = dtServerDateTime;

            DataRow dr = _dataAccessClient.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
            if (dr != null)
            {
                nNextApptDateId = Convert.ToInt32(dr["nextapptdateid"]);
                nProcedureDateId = Convert.ToInt32(dr["proceduredateid"]);
            }

            _dataAccessClient.PatientTreatmentPlans.UpdateNextActionDate(nPatientTreatmentPlanId, 0, dtServerDateTime);
            dtNextApptDate = _dataAccessClient.PatientAppointments.GetApptDateById(nNextApptDateId);
            dtProcedureDate = _dataAccessClient.PatientAppointments.GetApptDateById(nProcedureDateId);

            List<int> stepIds = _dataAccessClient.PatientTPSteps.GetIdsByPatientTreatmentPlanId(nPatientTreatmentPlanId);

            // nStepOn -1 walks every step. A value of 0 or more checks just that index, and when
            // it equals the step count nEnd drops back to nStepOn, so nothing runs. Example: 3
            // steps and nStepOn 3 give the range 3 to 3; nStepOn 2 gives 2 to 3. Values below -1
            // leave an empty range from 0 to 0.
            int nStart = 0;
            int nEnd = 0;
            if (nStepOn > -1)
            {
                nStart = nStepOn;
                nEnd = nStepOn + 1;

                if (nEnd > stepIds.Count)
                {
                    nEnd = nStepOn;
                }
            }
            else if (nStepOn == -1)
            {
                nStart = 0;
                nEnd = stepIds.Count;
            }


            for (int n = nStart; n < nEnd; n++)
            {
                int nPatientTPStepId = stepIds[n];

                int nStatus = 0;
                int nDays = 0;
                int nDaysRelation = 0;
                int nAssignedToId = 0;

                DataRow dr2 = _dataAccessClient.PatientTPSteps.GetDetailById(nPatientTPStepId);
                if (dr2 != null)
                {
                    nStatus = Convert.ToInt32(dr2["Status"]);
                    // dt keeps the action date of the last non-open step passed over, starting at
                    // the server time, so a step with DaysRelation 0 is scheduled relative to the
                    // step before it.
                    if (nStatus != 0)
                    {
                        dt = Convert.ToDateTime(dr2["ActionDate"]);
                    }
                    nDays = Convert.ToInt32(dr2["DaysAfter"]);
                    nDaysRelation = Convert.ToInt32(dr2["DaysRelation"]);
                    nAssignedToId = Convert.ToInt32(dr2["AssignedToId"]);
                }

                // An assignee pointing at a disabled user is reset to 0, which
                // assignTreatmentPlanStepUser resolves to the plan's coordinator.
                if (_dataAccessClient.Users.IsDisabledAssignedToId(nAssignedToId))
                {
                    nAssignedToId = 0;
                }

                if (nStatus == 0)
                {
                    // Relations 1 and 2 count days before or after the procedure appointment, 3
                    // and 4 before or after the next appointment. Any other value leaves
                    // dtActionDate unchanged from its last value, which starts at the server time.
                    // Example: previous action date D with DaysAfter 3 and relation 0 gives D + 3
                    // days.
                    switch (nDaysRelation)
                    {
                        case 0:
                            dtActionDate = dt.AddDays(nDays);
                            break;
                        case 1:
                            dtActionDate = dtProcedureDate.AddDays(-nDays);
                            break;
                        case 2:
                            dtActionDate = dtProcedureDate.AddDays(nDays);
                            break;
                        case 3:
                            dtActionDate = dtNextApptDate.AddDays(-nDays);
                            break;
                        case 4:
                            dtActionDate = dtNextApptDate.AddDays(nDays);
                            break;
                    }

                    // Only the date parts are compared, so a date earlier today is kept, while a
                    // date before today is replaced by the current server time.
                    if (dtActionDate.Date < dtServerDateTime.Date)
                    {
                        dtActionDate = dtServerDateTime;
                    }

                    assignTreatmentPlanStepUser(nPatientTreatmentPlanId, nPatientTPStepId, nAssignedToId, nUserID);

                    _dataAccessClient.PatientTPSteps.Update(nPatientTPStepId, 1);
                    _dataAccessClient.PatientTPSteps.UpdateAction(nPatientTPStepId, dtActionDate);
                    break;
                }
                else
                {
                    // A step already active (1) or in status 4 stops the search, so no later open
                    // step is activated past it. Other statuses, such as 3 or 5, are stepped over.
                    if (nStatus == 1
                        || nStatus == 4)
                    {
                        break;
                    }
                }
            }

            DataRow dr3 = _dataAccessClient.PatientTPSteps.GetNextByPatientTreatmentPlanId(nPatientTreatmentPlanId);
            if (dr3 != null)
            {
                int nextPatientTPStepId = Convert.ToInt32(dr3["patienttpstepid"]);
                DateTime nextActionDate = Convert.ToDateTime(dr3["actiondate"]);

                if (nextPatientTPStepId > 0)
                    _dataAccessClient.PatientTreatmentPlans.UpdateNextActionDate(nPatientTreatmentPlanId, nextPatientTPStepId, nextActionDate);
            }
        }

        /// <summary>
        /// Resolves who a step goes to and stores that user id on the step. A positive
        /// nAssignedToId is a user id already. 0, -1, -2 and -3 select the plan's coordinator,
        /// nurse, provider or anesthesiologist. A result below 1 then falls back through the two
        /// lookups below.
        /// </summary>
        public void assignTreatmentPlanStepUser(int nPatientTreatmentPlanId, int nTPStepId, int nAssignedToId, int nUserID)
        {
            int nAssignToUserId = nAssignedToId;
            int nProviderId = -1;
            int nAnesthesiologistId = -1;
            int nNurseId = -1;
            int nCoordinatorId = -1;
            int nPatientId = 0;

            DataRow dr = _dataAccessClient.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
            if (dr != null)
            {
                nProviderId = Convert.ToInt32(dr["providerid"]);
                nAnesthesiologistId = Convert.ToInt32(dr["anesthesiologistid"]);
                nNurseId = Convert.ToInt32(dr["nurseid"]);
                nCoordinatorId = Convert.ToInt32(dr["coordinatorid"]);
                nPatientId = Convert.ToInt32(dr["PatientId"]);
            }

            // When the plan row is missing, the role ids stay -1 (and the patient id 0), so these
            // lookups get -1 and the fallbacks decide the user.
            if (nAssignedToId == 0)
            {
                nAssignToUserId = _dataAccessClient.Coordinators.GetUserIdById(nCoordinatorId);
            }
            if (nAssignedToId == -1)
            {
                nAssignToUserId = _dataAccessClient.Nurses.GetUserIdById(nNurseId);
            }
            if (nAssignedToId == -2)
            {
                nAssignToUserId = _dataAccessClient.Providers.GetUserIdById(nProviderId);
            }
            if (nAssignedToId == -3)
            {
                nAssignToUserId = _dataAccessClient.Anesthesiologists.GetUserIdById(nAnesthesiologistId);
            }

            if (nAssignToUserId < 1)     // Last person to complete this step
            {
                nAssignToUserId = _dataAccessClient.PatientTPSteps.GetUserIdByLastStepCompleted(nPatientTreatmentPlanId);
            }

            if (nAssignToUserId < 1)     // The User that did the last Clinical Event for this patient
            {
                nAssignToUserId = _dataAccessClient.ClinicalAuditTrail.GetActionUserIdByPatientId(nPatientId);
            }

            _dataAccessClient.PatientTPSteps.UpdateAssignedToUserId(nTPStepId, nAssignToUserId);
        }

    }
}
