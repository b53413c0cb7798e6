/*
 * Stores and reads the procedure lines of a patient pre-certification. Each line keeps its
 * diagnosis links as a bit mask over the eight diagnosis slots of the parent pre-certification.
 * Reads come back as DataSets, DataRows or a joined code string built by SQL. Writes insert,
 * update or delete single rows. The heavier paths keep those masks consistent with the slots:
 * importing clinical procedures, adding procedures from picked codes and diagnoses (which may
 * first fill empty header slots), and remapping sibling lines when the slot layout changes. Work
 * on other tables goes through the shared Client, including this class's own Insert,
 * GetDiagnosisById and UpdateDiagCode.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Holds no state of its own, so every method reads or writes the database at call time.
    /// Callers must pass ids and tables in the shapes the queries expect.
    /// </summary>
    public class PatientPreCertificationProcedures : DataAccessObject, IPatientPreCertificationProcedures
    {
        /// <summary>
        /// A picked code with its descriptions and type name, plus an optional nested list of
        /// codes. Its only logic reads a modifier out of that nested list.
        /// </summary>
        public class SelectedCode
        {
            public string Code { get; set; }
            public string Description { get; set; }
            public string ShortDescription { get; set; }
            public string TypeName { get; set; }
            public List<SelectedCode> Codes { get; set; }

            /// <summary>
            /// Returns the Code of the index-th nested entry, counting from 1, when every nested
            /// entry is a CPT Modifier. Otherwise it returns an empty string. For example, with
            /// three modifier entries, index 2 returns Codes[1].Code and index 4 returns "". An
            /// index of 0 or below passes the count check but makes the indexer throw, which the
            /// empty catch turns into "".
            /// </summary>
            public string GetModifier(int index)
            {
                string modifier = "";
                try
                {
                    if (Codes != null)
                    {
                        // TrueForAll is true for an empty list, so an empty Codes passes this
                        // check. The count test that follows then filters it out for any positive
                        // index.
                        bool onlyModifiers = Codes.TrueForAll((code) => code.TypeName == "CPT Modifier" );

                        // Count >= index is the upper bound for a 1-based index, so Codes[index-1]
                        // is the last element at most.
                        if (onlyModifiers && Codes.Count >= index)
                        {
                            return Codes[index-1].Code;
                        }
                    }
                }
                catch (Exception)
                {
                }

                return modifier;
            }
        }

        /// <summary>
        /// Builds the list-view rows for one pre-certification. Each row shows the procedure code,
        /// its modifiers joined by spaces, its description, the header diagnosis codes its mask
        /// selects, and units formatted by MySQL with two decimals.
        /// </summary>
        public DataSet GetByPatientPreCertificationIdForListView(int nPatientPreCertificationId)
        {
            // Each set bit of Diagnosis (1, 2, 4 … 128) adds the header's diagcode1 … diagcode8
            // with a ", " prefix. Codes of two characters or fewer are left out. The outer query
            // then removes the leading comma and the trim removes the space left behind. Example:
            // Diagnosis = 5 sets bits 1 and 4, giving ", X, Y" from diagcode1 and diagcode3, then
            // " X, Y", then "X, Y". A mask of 0 yields an empty codes column.
            string strSQL = @"select patientprecertificationprocedureid,
                                    ProcCode,
                                    modifiers,
                                    description,
                                    trim(if(SUBSTRING(codes, 1, 2) = ', ', substring(codes, 2, LENGTH(codes)), codes)) as codes,
                                    Units
                            from (
                                    SELECT
                                        ppproc.patientprecertificationprocedureid,
                                        ppproc.ProcCode AS ProcCode,
                                        trim(CONCAT(ppproc.modifier1,' ', ppproc.modifier2, ' ', ppproc.modifier3, ' ', ppproc.modifier4)) AS modifiers,
                                        ppproc.description,
                                        CONCAT(
                                            if(Diagnosis & 1 = 1,   if(LENGTH(pp.diagcode1) <= 2, '', concat(', ', pp.diagcode1)), ''),
                                            if(Diagnosis & 2 = 2,   if(LENGTH(pp.diagcode2) <= 2, '', concat(', ', pp.diagcode2)), ''),
                                            if(Diagnosis & 4 = 4,   if(LENGTH(pp.diagcode3) <= 2, '', concat(', ', pp.diagcode3)), ''),
                                            if(Diagnosis & 8 = 8,   if(LENGTH(pp.diagcode4) <= 2, '', concat(', ', pp.diagcode4)), ''),
                                            if(Diagnosis & 16 = 16,  if(LENGTH(pp.diagcode5) <= 2, '', concat(', ', pp.diagcode5)), ''),
                                            if(Diagnosis & 32 = 32,  if(LENGTH(pp.diagcode6) <= 2, '', concat(', ', pp.diagcode6)), ''),
                                            if(Diagnosis & 64 = 64,  if(LENGTH(pp.diagcode7) <= 2, '', concat(', ', pp.diagcode7)), ''),
                                            if(Diagnosis & 128 = 128, if(LENGTH(pp.diagcode8) <= 2, '', concat(', ', pp.diagcode8)), '')
                                         )AS codes,
                                        format(ppproc.Units, 2) as Units
                                    FROM PatientPreCertificationProcedures AS ppproc
                                    INNER JOIN PatientPreCertifications AS pp ON(pp.PatientPreCertificationId = ppproc.PatientPreCertificationId)
                                    WHERE ppproc.PatientPreCertificationId = ?PatientPreCertificationId
                                    ORDER BY ppproc.description
                                    ) as table1 ;";

            // The key matches the placeholder in the SQL text, and the value is bound as a
            // parameter rather than pasted into the query.
            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?PatientPreCertificationId", nPatientPreCertificationId}
            };    
            return Client.GetDataSet(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns the editable columns of every procedure under one pre-certification, with the
        /// diagnosis mask left raw rather than expanded into codes. Rows come in the order the
        /// database returns them, since the query has no ORDER BY.
        /// </summary>
        public DataSet GetDetailsByPatientPreCertificationId(int nPrecertificationId)
        {
            string strSQL = @"
                        SELECT proccode, description, 
                            modifier1, modifier2, modifier3, modifier4, diagnosis, comments, Units, ShortDescription 
                        FROM PatientPrecertificationProcedures
                        WHERE  patientprecertificationid = ?nPrecertificationId";

            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                {"?nPrecertificationId", nPrecertificationId}
            };

            return Client.GetDataSet(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns the procedure codes of one pre-certification as one comma-separated string
        /// sorted by code. With no matching rows, GROUP_CONCAT produces NULL rather than an empty
        /// string.
        /// </summary>
        public string GetProcCodesByPatientPreCertificationId(int nPatientPreCertificationId)
        {
            // The single aggregate row makes the trailing ORDER BY description have no effect on
            // the output. Only the ORDER BY inside GROUP_CONCAT sets the code order.
            string strSQL = @"SELECT group_concat(proccode ORDER BY proccode) FROM patientprecertificationprocedures WHERE patientprecertificationid=?nPatientPreCertificationId ORDER BY description";

            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                {"?nPatientPreCertificationId", nPatientPreCertificationId}
            };

            return Client.GetValue<string>(strSQL, sqlParameters);
        }

        /// <summary>
        /// Returns Data Row containg all fields of the PatientPreCertificationProcedures table for a given ProcedureId
        /// </summary>
        /// <param name="nProcedureId"></param>
        /// <returns>Data Row containg all fields of the PatientPreCertificationProcedures table</returns>
        public DataRow GetByProcedureId(int nProcedureId)
        {
            // Same lookup as GetById, but LIMIT 1 caps the result at one row at the SQL level.
            string strSQL = @"SELECT * FROM patientprecertificationprocedures WHERE patientprecertificationprocedureid=?nProcedureId LIMIT 1";

            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?nProcedureId", nProcedureId  }
            };  

            return Client.GetDataRow(strSQL, sqlParameters);
        }

        /// <summary>
        /// Returns Data Row containg all fields of the PatientPreCertificationProcedures table for a given ProcedureId
        /// </summary>
        /// <param name="nPatientPreCertificationProcedureId"></param>
        /// <returns>Data Row containg all fields of the PatientPreCertificationProcedures table</returns>
        public DataRow GetById(int nPatientPreCertificationProcedureId)
        {
            // Looks up by the procedure's primary key column. GetDiagnosisById builds on this
            // method.
            string strSQL = @"SELECT * FROM PatientPreCertificationProcedures WHERE PatientPreCertificationProcedureId = ?PatientPreCertificationProcedureId";

            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?PatientPreCertificationProcedureId", nPatientPreCertificationProcedureId  }
            };

            return Client.GetDataRow(strSQL, sqlParameters);
        }

        /// <summary>
        /// Returns the diagnosis flags stored in table PatientPreCertificationProcedures for a given nPatientPreCertificationProcedureId
        /// </summary>
        /// <param name="nPatientPreCertificationProcedureId"></param>
        /// <returns>Returns the diagnosis flags of a given patientprecertificationprocedureid, 0 if not found</returns>
        public int GetDiagnosisById(int nPatientPreCertificationProcedureId)
        {
            // Reads the whole row only to take its Diagnosis mask. Update depends on this through
            // Client to learn each sibling's current links.
            DataRow row = GetById(nPatientPreCertificationProcedureId);
            if (row != null)
            {
                // Convert.ToInt32 throws on DBNull, so a row whose Diagnosis column is NULL raises
                // instead of returning 0.
                return Convert.ToInt32(row["Diagnosis"]);
            }

            return 0;
        }

        /// <summary>
        /// Inserts a row in PatientPreCertificationProcedures table.  Returns the new PatientPreCertificationProcedureId
        /// </summary>
        /// <param name="nPatientPreCertificationId"></param>
        /// <param name="strProcCode"></param>
        /// <param name="nDiagCode"></param>
        /// <param name="strDescription"></param>
        /// <param name="strModifier1"></param>
        /// <param name="strModifier2"></param>
        /// <param name="strModifier3"></param>
        /// <param name="strModifier4"></param>
        /// <returns>Returns new PatientPreCertificationProcedureId</returns>
        public int Insert(int nPatientPreCertificationId, string strProcCode, int nDiagCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, double dUnits, string strShortDescription)
        {
            // nDiagCode is stored in the diagnosis column as the slot bit mask that the list-view
            // SQL decodes. Modifiers and units go in exactly as given.
            string strSQL = "INSERT INTO patientprecertificationprocedures (patientprecertificationid, proccode, diagnosis, description, modifier1, modifier2, modifier3, modifier4, Units, ShortDescription) VALUES (?nPatientPreCertificationId,?strProcCode,?nDiagCode,?strDescription,?strModifier1,?strModifier2,?strModifier3,?strModifier4, ?Units, ?ShortDescription)";

            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?nPatientPreCertificationId", nPatientPreCertificationId  },
                { "?strProcCode", strProcCode  },
                { "?nDiagCode", nDiagCode  },
                { "?strDescription", strDescription  },
                { "?strModifier1", strModifier1  },
                { "?strModifier2", strModifier2  },
                { "?strModifier3", strModifier3  },
                { "?strModifier4", strModifier4  },
                { "?Units", dUnits },
                { "?ShortDescription", strShortDescription }
            };

            // The value from Client.Execute is passed back to the caller. AddProcedure records it
            // as the new procedure id for tracing.
            return Client.Execute(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Populate the procedures from the Clinical Notes
        /// </summary>
        /// <param name="nPatientPreCertificationId"></param>
        /// <param name="nPatientId"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        /// <param name="lstPatientPreCertificationDiagnoses"></param>
        public void InsertFromClinicalProcedures(int nPatientPreCertificationId, int nPatientId, DateTime dtStart, DateTime dtEnd, List<ICD9cm.Diagnosis> lstPatientPreCertificationDiagnoses)
        {
            // Starts from an empty table so that a null or table-less result from the clinical
            // procedures lookup simply skips the loop.
            DataTable dtDetails = new DataTable();
            DataSet dsClinicalProceduresDetails = Client.ClinicalProcedures.GetForPatientPreCertification(nPatientId, dtStart, dtEnd);
            if (dsClinicalProceduresDetails != null && dsClinicalProceduresDetails.Tables.Count > 0) dtDetails = dsClinicalProceduresDetails.Tables[0];

            //Procedures
            if (dtDetails.Rows.Count > 0)
            {
                foreach (DataRow drProcedures in dtDetails.Rows)
                {
                    // The mask is rebuilt from nothing for every clinical procedure, so links
                    // never carry over from one imported line to the next. Each clinical procedure
                    // becomes one line with units fixed at 1 and its code, description, four
                    // modifiers and short description copied across.
                    DiagCodeBitFlag RelatedDiagCodes = DiagCodeBitFlag.DiagNone;
                    // Loads the diagnosis codes linked to this clinical procedure, keyed by its
                    // CProcedureId. If none come back, the line is inserted with no diagnosis
                    // links.
                    DataSet dsClinicalProceduresDiagnoses = Client.ClinicalProceduresICD9cm_codes.Get(Convert.ToInt32(drProcedures["CProcedureId"]));
                    if (dsClinicalProceduresDiagnoses != null && dsClinicalProceduresDiagnoses.Tables.Count > 0 && dsClinicalProceduresDiagnoses.Tables[0].Rows.Count > 0)
                    {
                        //Diagnoses
                        foreach (DataRow drClinicalProceduresDiagnoses in dsClinicalProceduresDiagnoses.Tables[0].Rows)
                        {
                            //Check Diagnosis
                            for (int i = 0; i < lstPatientPreCertificationDiagnoses.Count; i++)
                            {
                                // A link is made only when both the code text and the ICD version
                                // equal those of a pre-certification diagnosis. Position i in the
                                // list becomes slot i+1, so list entries past the eighth never set
                                // a flag. Example: a clinical diagnosis matching list entries 0
                                // and 2 gives the flags for slots 1 and 3. A repeated match just
                                // sets the same bit again.
                                if ((Convert.ToString(drClinicalProceduresDiagnoses["icd9cm_code"]) == lstPatientPreCertificationDiagnoses[i].Code) && (Convert.ToInt32(drClinicalProceduresDiagnoses["diagCodeIcdVersion"]) == lstPatientPreCertificationDiagnoses[i].IcdVersion))
                                {
                                    if (i + 1 == 1) RelatedDiagCodes |= DiagCodeBitFlag.Diag1;
                                    else if (i + 1 == 2) RelatedDiagCodes |= DiagCodeBitFlag.Diag2;
                                    else if (i + 1 == 3) RelatedDiagCodes |= DiagCodeBitFlag.Diag3;
                                    else if (i + 1 == 4) RelatedDiagCodes |= DiagCodeBitFlag.Diag4;
                                    else if (i + 1 == 5) RelatedDiagCodes |= DiagCodeBitFlag.Diag5;
                                    else if (i + 1 == 6) RelatedDiagCodes |= DiagCodeBitFlag.Diag6;
                                    else if (i + 1 == 7) RelatedDiagCodes |= DiagCodeBitFlag.Diag7;
                                    else if (i + 1 == 8) RelatedDiagCodes |= DiagCodeBitFlag.Diag8;
                                }
                            }
                        }
                    }

                    //Add procedures
                    Client.PatientPreCertificationProcedures.Insert(nPatientPreCertificationId, Convert.ToString(drProcedures["ProcCode"]), (int)RelatedDiagCodes,
                            Convert.ToString(drProcedures["Description"]), Convert.ToString(drProcedures["Modifier1"]), Convert.ToString(drProcedures["Modifier2"]), Convert.ToString(drProcedures["Modifier3"]), Convert.ToString(drProcedures["Modifier4"]), 1, Convert.ToString(drProcedures["ShortDescription"]));
                }
            }
        }

        /// <summary>
        /// Updates a procedure and remaps the diag codes of the other given procedures to the new diagnoses.
        /// </summary>
        /// <param name="nPatientPreCertificationProcedureId"></param>
        /// <param name="nPatientPreCertificationId"></param>
        /// <param name="strProcCode"></param>
        /// <param name="nDiagCode"></param>
        /// <param name="strDescription"></param>
        /// <param name="strModifier1"></param>
        /// <param name="strModifier2"></param>
        /// <param name="strModifier3"></param>
        /// <param name="strModifier4"></param>
        /// <param name="listPrecertificationProceduresIds"></param>
        /// <param name="dtDiagnoses"></param>
        public void Update(int nPatientPreCertificationProcedureId, int nPatientPreCertificationId, string strProcCode, int nDiagCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, double dUnits, string strShortDescription, List<int> listPrecertificationProceduresIds, DataTable dtDiagnoses)
        {
            //Update diag codes for remaining procedures too.
            if (listPrecertificationProceduresIds.Count > 0)
            {
                // The header diagnoses read here act as the old slot layout and dtDiagnoses as the
                // new one. The remap is only meaningful while the header still holds the layout
                // the stored masks were built against.
                DataRow oldDiagnoses = Client.PatientPreCertifications.GetDiagnosis(nPatientPreCertificationId);
                // Every listed id except the one being saved is remapped and written back through
                // UpdateDiagCode. The order of ids does not affect the result.
                foreach (int id in listPrecertificationProceduresIds)
                {
                    // The edited procedure is skipped here because its new mask arrives directly
                    // in nDiagCode and is written by the UPDATE below.
                    if (id != nPatientPreCertificationProcedureId)
                    {
                        // A missing sibling row reads as 0, so it is remapped to DiagNone and the
                        // UPDATE for that id changes nothing.
                        DiagCodeBitFlag oldRelatedDiagCodes = (DiagCodeBitFlag)Client.PatientPreCertificationProcedures.GetDiagnosisById(id);
                        // Translates the sibling's old slot bits into the positions the same
                        // diagnoses hold in dtDiagnoses. Links to diagnoses that no longer appear
                        // there are dropped.
                        DiagCodeBitFlag relatedDiagCodes = PatientPreCertificationProcedures.getNewRelatedDiagnoses(oldDiagnoses, oldRelatedDiagCodes, dtDiagnoses);
                        Client.PatientPreCertificationProcedures.UpdateDiagCode(id, (int)relatedDiagCodes);
                    }
                }
            }

            //Update detail
            string strSQL = "UPDATE patientprecertificationprocedures SET patientprecertificationid=?nPatientPreCertificationId, proccode=?strProcCode, diagnosis=?nDiagCode, description=?strDescription, modifier1=?strModifier1, modifier2=?strModifier2, modifier3=?strModifier3, modifier4=?strModifier4, Units = ?Units, ShortDescription = ?ShortDescription WHERE patientprecertificationprocedureid=?nPatientPreCertificationProcedureId";

            // Every column, including the parent pre-certification id, is overwritten. Callers
            // must pass the full current values, not just the fields that changed.
            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?nPatientPreCertificationProcedureId", nPatientPreCertificationProcedureId  },
                { "?nPatientPreCertificationId", nPatientPreCertificationId  },
                { "?strProcCode", strProcCode  },
                { "?nDiagCode", nDiagCode  },
                { "?strDescription", strDescription  },
                { "?strModifier1", strModifier1  },
                { "?strModifier2", strModifier2  },
                { "?strModifier3", strModifier3  },
                { "?strModifier4", strModifier4  },
                { "?Units", dUnits  },
                { "?ShortDescription", strShortDescription  }
            };

            // Runs after the sibling remap, so a failure here can leave siblings already remapped
            // while this row keeps its old values.
            Client.Execute(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// This will redefine the new Diag Codes for a procedure based on the new diagnoses
        /// </summary>
        /// <param name="drOldDiagnoses"></param>
        /// <param name="OldRelatedDiagCodes"></param>
        /// <param name="dtDiagnoses"></param>
        /// <returns></returns>
        public static DiagCodeBitFlag getNewRelatedDiagnoses(DataRow drOldDiagnoses, DiagCodeBitFlag OldRelatedDiagCodes, DataTable dtDiagnoses)
        {
            // Rebuilds the header's eight slots as a list in slot order, so list index i stands
            // for slot i+1 in the list overload.
            List<ICD9cm.Diagnosis> oldDiagnoses = new List<ICD9cm.Diagnosis>();
            // A null header row leaves the list empty, and the list overload then returns DiagNone
            // whatever the old mask was.
            if (drOldDiagnoses != null)
            {
                // All eight code, description and version columns must exist. Convert.ToInt32
                // throws if a version column holds DBNull.
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode1"]), Convert.ToString(drOldDiagnoses["DiagCode1Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode1IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode2"]), Convert.ToString(drOldDiagnoses["DiagCode2Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode2IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode3"]), Convert.ToString(drOldDiagnoses["DiagCode3Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode3IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode4"]), Convert.ToString(drOldDiagnoses["DiagCode4Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode4IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode5"]), Convert.ToString(drOldDiagnoses["DiagCode5Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode5IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode6"]), Convert.ToString(drOldDiagnoses["DiagCode6Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode6IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode7"]), Convert.ToString(drOldDiagnoses["DiagCode7Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode7IcdVersion"])));
                oldDiagnoses.Add(new ICD9cm.Diagnosis(Convert.ToString(drOldDiagnoses["DiagCode8"]), Convert.ToString(drOldDiagnoses["DiagCode8Description"]), Convert.ToInt32(drOldDiagnoses["DiagCode8IcdVersion"])));
            }

            // Delegates the real mapping to the list overload, so both entry points follow the
            // same slot-to-row rules.
            return PatientPreCertificationProcedures.getNewRelatedDiagnoses(oldDiagnoses, OldRelatedDiagCodes, dtDiagnoses);
        }

        /// <summary>
        /// Maps an old mask to a new one by identity of diagnosis rather than by position. For each
        /// old slot whose bit is set, it takes that slot's code and version and finds the first row
        /// of dtDiagnoses with the same Code and Version. The row's 1-based position becomes the
        /// new slot. Example: old slots [A, B, C] with bits for slots 1 and 3, and new rows [C, A].
        /// A is found at row 2 and C at row 1, so the result is the flags for slots 1 and 2.
        /// </summary>
        public static DiagCodeBitFlag getNewRelatedDiagnoses(List<ICD9cm.Diagnosis> lstOldDiagnoses, DiagCodeBitFlag OldRelatedDiagCodes, DataTable dtDiagnoses)
        {
            // Any old link whose diagnosis cannot be found stays unset, so the result can have
            // fewer bits than the input but never a bit for an unmatched row.
            DiagCodeBitFlag newRelatedDiagCodes = DiagCodeBitFlag.DiagNone;
            // An empty list or a mask of zero returns DiagNone without touching dtDiagnoses.
            if (lstOldDiagnoses.Count > 0 && OldRelatedDiagCodes > 0)
            {
                // Entries past the eighth match none of the branches below, keep an empty code and
                // are ignored.
                for (int i = 0; i < lstOldDiagnoses.Count; i++)
                {
                    // An empty strCode means the slot is not linked or its code is blank, and the
                    // search that follows is skipped for it.
                    string strCode = "";
                    int diagcodeicdversion = 0;
                    //Find Diagnose in one of the old diags
                    if (i + 1 == 1 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag1) == DiagCodeBitFlag.Diag1)
                    {
                        // The eight branches differ only in which bit they test. Each slot's code
                        // and version are taken from its own list entry.
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 2 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag2) == DiagCodeBitFlag.Diag2)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 3 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag3) == DiagCodeBitFlag.Diag3)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 4 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag4) == DiagCodeBitFlag.Diag4)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 5 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag5) == DiagCodeBitFlag.Diag5)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 6 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag6) == DiagCodeBitFlag.Diag6)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 7 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag7) == DiagCodeBitFlag.Diag7)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }
                    else if (i + 1 == 8 && (OldRelatedDiagCodes & DiagCodeBitFlag.Diag8) == DiagCodeBitFlag.Diag8)
                    {
                        strCode = lstOldDiagnoses[i].Code;
                        diagcodeicdversion = lstOldDiagnoses[i].IcdVersion;
                    }

                    //Try to find the old diagnose Code in the new diag
                    if (strCode != "")
                    {
                        // count tracks the 1-based row position, which becomes the new slot number
                        // on a match.
                        int count = 0;
                        // Rows are scanned in table order, so when the same code and version
                        // appear twice, the earlier row wins.
                        foreach (DataRow row in dtDiagnoses.Rows)
                        {
                            count += 1;
                            // Both code and version must match, so the same code text under a
                            // different ICD version is not treated as the same diagnosis.
                            if (strCode == row["Code"].ToString() && diagcodeicdversion == Convert.ToInt32(row["Version"]))
                            {
                                // Only positions 1 to 8 produce a flag, matching the eight header
                                // slots.
                                if (count == 1)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag1;
                                    break;
                                }
                                else if (count == 2)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag2;
                                    break;
                                }
                                else if (count == 3)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag3;
                                    break;
                                }
                                else if (count == 4)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag4;
                                    break;
                                }
                                else if (count == 5)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag5;
                                    break;
                                }
                                else if (count == 6)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag6;
                                    break;
                                }
                                else if (count == 7)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag7;
                                    break;
                                }
                                else if (count == 8)
                                {
                                    newRelatedDiagCodes |= DiagCodeBitFlag.Diag8;
                                    break;
                                }
                                // A match at position 9 or later ends the search without setting a
                                // bit, which drops that link.
                                break;
                            }
                        }
                    }
                }
            }

            // Flags from every old slot are OR-ed together. Two old slots that map to the same row
            // collapse into one bit.
            return newRelatedDiagCodes;
        }

        /// <summary>
        /// This will update the patientprecertificationprocedures with the correct mapping of diags codes.
        /// </summary>
        /// <param name="nPatientPreCertificationProcedureId"></param>
        /// <param name="nDiagCode"></param>
        public void UpdateDiagCode(int nPatientPreCertificationProcedureId, int nDiagCode)
        {
            //Update detail
            string strSQL = "UPDATE patientprecertificationprocedures SET diagnosis=?nDiagCode WHERE patientprecertificationprocedureid=?nPatientPreCertificationProcedureId";

            // Only the diagnosis mask changes. Update uses this to remap sibling procedures
            // without touching their other columns.
            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?nPatientPreCertificationProcedureId", nPatientPreCertificationProcedureId  },
                { "?nDiagCode", nDiagCode  }
            };

            // An id that matches no row updates nothing, and no error is raised here.
            Client.Execute(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Deletes a row in PatientPreCertificationProcedures table
        /// </summary>
        /// <param name="nPatientPreCertificationProcedureId"></param>
        public void Delete(int nPatientPreCertificationProcedureId)
        {
            // Removes one procedure line by its primary key. The masks of sibling lines are not
            // touched.
            string strSQL = "DELETE FROM patientprecertificationprocedures WHERE patientprecertificationprocedureid=?nPatientPreCertificationProcedureId";


            // A single parameter is bound, and the same placeholder name appears in the SQL text.
            var sqlParameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?nPatientPreCertificationProcedureId", nPatientPreCertificationProcedureId  }
            };

            // Uses the shared default timeout like the other writes in this class.
            Client.Execute(strSQL, sqlParameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Adds a new procedure to a given preCertificationId and adds corresponding diagnoses as well as clinical diagnoses. Returns a datarow containing true if any diagnosis or procedure was added for a precertification, false otherwise.
        /// </summary>
        /// <param name="nPreCertificationId"></param>
        /// <param name="nPatientId"></param>
        /// <param name="dtPreCertificationDate"></param>
        /// <param name="listPreCertDiag"></param>
        /// <param name="dtDiagnoses"></param>
        /// <param name="dtProcedures"></param>
        /// <returns></returns>
        public DataRow AddProcedure(int nPreCertificationId, int nPatientId, DateTime dtPreCertificationDate, List<string> listPreCertDiag, DataTable dtDiagnoses, DataTable dtProcedures)
        {
            // Runs first so that any new diagnoses occupy header slots before the mask is
            // computed. It also writes the new codes into listPreCertDiag, which this method later
            // returns.
            bool changes = this.addPreCertificationDiagnoses(dtDiagnoses, nPreCertificationId, nPatientId, dtPreCertificationDate, listPreCertDiag);
            //Diag Code
            int nDiagCode = this.getPreCertificationDiagnosesDiagCode(dtDiagnoses, nPreCertificationId);
            //Units
            double dUnits = 1;

            // Each row of dtProcedures becomes one line with units 1. An empty table inserts
            // nothing and leaves changes as the diagnosis step set it.
            foreach (DataRow drProcedures in dtProcedures.Rows)
            {
                // Uses the column names Code, Description, Modifier1 to Modifier4 and
                // ShortDescription. A missing column makes the indexer throw partway through the
                // loop, after earlier rows are already inserted.
                int procedureId = Client.PatientPreCertificationProcedures.Insert(nPreCertificationId, drProcedures["Code"].ToString(), nDiagCode,
                    drProcedures["Description"].ToString(), drProcedures["Modifier1"].ToString(), drProcedures["Modifier2"].ToString(), drProcedures["Modifier3"].ToString(), drProcedures["Modifier4"].ToString(), dUnits, drProcedures["ShortDescription"].ToString());
                // The tracing parameter is set after each insert with that line's id. The
                // null-conditional call skips tracing when no tracing client is attached.
                Client.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientPreCertificationProcedureId, procedureId);

                // Any inserted procedure counts as a change, even if no diagnosis was added.
                changes = true;
            }

            // Returns the changes flag and the eight slot codes as they stand after the additions.
            // listPreCertDiag must hold at least eight entries or the indexing throws.
            return new { changes, diag1 = listPreCertDiag[0], diag2 = listPreCertDiag[1], diag3 = listPreCertDiag[2], diag4 = listPreCertDiag[3], diag5 = listPreCertDiag[4], diag6 = listPreCertDiag[5], diag7 = listPreCertDiag[6], diag8 = listPreCertDiag[7] }.ToDataRow();
        }


        /// <summary>
        /// Places each non-blank diagnosis from dtDiagnoses into the first empty header slot,
        /// unless its code and version already sit in one of the header's eight slots.
        /// listPreCertDiag is updated as slots fill. It returns true when at least one diagnosis
        /// was placed.
        /// </summary>
        private bool addPreCertificationDiagnoses(DataTable dtDiagnoses, int nPreCertificationId, int nPatientId, DateTime dtPreCertificationDate, List<string> listPreCertDiag)
        {
            // Stays false when every diagnosis is blank, already present, or finds no free slot.
            bool changes = false;
            //Load PreCert Diagnosis
            DataRow drPreCertDiagnosis = null;
            // The header is loaded only when there are diagnoses to check. It is loaded once, so
            // slots filled during this loop are not seen by the duplicate test below.
            if (dtDiagnoses.Rows.Count > 0) drPreCertDiagnosis = Client.PatientPreCertifications.GetDiagnosis(nPreCertificationId);
            //Look to diagnoses
            foreach (DataRow drDiagnoses in dtDiagnoses.Rows)
            {
                // Blank codes are skipped entirely. They neither take a slot nor count as a
                // change.
                if (drDiagnoses["Code"].ToString().Trim() != "")
                {
                    //Check if diagnosis already exists
                    bool already_added = false;
                    if (drPreCertDiagnosis != null)
                    {
                        // The trimmed incoming code is compared with each stored slot code, and
                        // the ICD version must also match. A hit in any of the eight slots marks
                        // the diagnosis as present.
                        if ((drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode1"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode1IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode2"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode2IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode3"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode3IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode4"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode4IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode5"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode5IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode6"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode6IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode7"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode7IcdVersion"]))
                            || (drDiagnoses["Code"].ToString().Trim() == Convert.ToString(drPreCertDiagnosis["DiagCode8"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPreCertDiagnosis["DiagCode8IcdVersion"]))
                        )
                        {
                            // A diagnosis already present is neither re-added nor copied into the
                            // clinical diagnoses.
                            already_added = true;
                        }
                    }

                    //Add Diagnosis
                    if (!already_added)
                    {
                        // Free slots are judged from listPreCertDiag, not from the header row. The
                        // caller's list must mirror the header's slots, and it must have eight
                        // entries, or the chain throws.
                        bool addDiag = false;
                        //Check position available
                        if (listPreCertDiag[0].Trim() == "")
                        {
                            // Writes the diagnosis into header slot 1 with its trimmed code,
                            // description and version. The seven branches after it do the same for
                            // slots 2 to 8.
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 1, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            // Marks the slot as taken in the list, so the next diagnosis in this
                            // loop moves on to the following empty slot.
                            listPreCertDiag[0] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[1].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 2, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[1] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[2].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 3, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[2] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[3].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 4, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[3] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[4].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 5, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[4] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[5].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 6, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[5] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[6].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 7, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[6] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }
                        else if (listPreCertDiag[7].Trim() == "")
                        {
                            Client.PatientPreCertifications.UpdateDiagnosis(nPreCertificationId, 8, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), Convert.ToInt32(drDiagnoses["Version"]));
                            listPreCertDiag[7] = drDiagnoses["Code"].ToString().Trim();
                            addDiag = true;
                        }

                        // addDiag stays false when all eight slots are full, and the diagnosis is
                        // then dropped without error.
                        if (addDiag == true)
                        {
                            // Placing a diagnosis is reported as a change even when the patient
                            // already has it among their clinical diagnoses.
                            changes = true;

                            //Also add diagnosis to ClinicalDiagnoses
                            if (!Client.ClinicalDiagnoses.IsAlreadyAddedByPatientId(nPatientId, drDiagnoses["Code"].ToString(), Convert.ToInt32(drDiagnoses["Version"])))
                            {
                                // The clinical diagnosis is dated with the pre-certification date
                                // and uses the trimmed code and the same ICD version. The returned
                                // id is then passed to the tracing client.
                                int diagnosisId = Client.ClinicalDiagnoses.Insert(nPatientId, dtPreCertificationDate, drDiagnoses["Code"].ToString().Trim(), drDiagnoses["Description"].ToString(), false, new DateTime(1900, 1, 1), true, true, "", 0, Convert.ToInt32(drDiagnoses["Version"]));
                                
                                Client.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentClinicalDiagnosisId, diagnosisId);
                                // Runs only after a new clinical diagnosis was inserted for this
                                // patient, not after every header slot that was filled.
                                Client.ClinicalDiagnoses.UpdateUpToDateActive(nPatientId);
                            }
                        }
                    }
                }
            }

            // AddProcedure ORs this result with its own procedure inserts to build the flag it
            // returns.
            return changes;
        }

        /// <summary>
        /// Given a preCertificationId this function gets its associated diagnoses from db and returns the diag code flags of the diagnoses in the datatable that match them.
        /// </summary>
        /// <param name="dtDiagnoses"></param>
        /// <param name="nPreCertificationId"></param>
        /// <returns></returns>
        private int getPreCertificationDiagnosesDiagCode(DataTable dtDiagnoses, int nPreCertificationId)
        {
            // Starts empty, so a missing header row or no matching diagnoses yields a mask with no
            // bits.
            DiagCodeBitFlag RelatedDiagCodes = DiagCodeBitFlag.DiagNone;
            // Reads the header fresh, so slots just filled by addPreCertificationDiagnoses are
            // included.
            DataRow drPatientPreCertificationsDiagnoses = Client.PatientPreCertifications.GetDiagnosis(nPreCertificationId);
            // A null header returns DiagNone cast to int, and the procedures are then inserted
            // with no links.
            if (drPatientPreCertificationsDiagnoses != null)
            {
                // Each incoming diagnosis adds at most one bit, for the first slot whose code and
                // version both match. A diagnosis that found no free slot earlier matches nothing
                // and adds no link.
                foreach (DataRow drDiagnoses in dtDiagnoses.Rows)
                {
                    // Compares the code untrimmed. Example: incoming rows X and Y, with the header
                    // holding X in slot 2 and Y in slot 5, give the flags for slots 2 and 5.
                    if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode1"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode1IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag1;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode2"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode2IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag2;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode3"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode3IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag3;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode4"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode4IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag4;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode5"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode5IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag5;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode6"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode6IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag6;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode7"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode7IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag7;
                    }
                    else if (drDiagnoses["Code"].ToString() == Convert.ToString(drPatientPreCertificationsDiagnoses["DiagCode8"]) && Convert.ToInt32(drDiagnoses["Version"]) == Convert.ToInt32(drPatientPreCertificationsDiagnoses["DiagCode8IcdVersion"]))
                    {
                        RelatedDiagCodes |= DiagCodeBitFlag.Diag8;
                    }
                }
            }

            // Returned as int because Insert stores the mask as a plain integer column.
            return (int)RelatedDiagCodes;
        }


    }
}
