using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Diagnosis segments for one patient, loaded from the database or from every DG1 line of a
    /// message.
    /// </summary>
    public class HL7ClinicalProblemsSegments : List<HL7Segment>
    {
        DataAccessClient _dataAccessClient;

        public HL7ClinicalProblemsSegments(int nPatientId, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            List<int> processedProblems = new List<int>();
            System.Data.DataSet ds = dataAccessClient.ClinicalProblems.GetByPatientId(nPatientId, false);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int nProblemId = Convert.ToInt32(dr["ProblemId"]);
                    int clinicalproblemID = Convert.ToInt32(dr["CProblemId"]);
                    DateTime EntryDate = Convert.ToDateTime(dr["EntryDate"]);
                    DateTime EndDate = Convert.ToDateTime(dr["EndDate"]);
                    string strProblem = Convert.ToString(dr["Problem"]);
                    string strComments = Convert.ToString(dr["Comments"]);
                    // This column read is passed to the constructor as the external id, despite
                    // the variable name.
                    int activeProblem = Convert.ToInt32(dr["ExternalId"]);

                    //make sure we dont have a duplicate problemid in this list, since we only want one problem up on the screen
                    //in clinical problems
                    if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
                    {
                        if (!processedProblems.Contains(nProblemId))
                        {
                            processedProblems.Add(nProblemId);
                            this.Add(new HL7ClinicalProblemsSegment(clinicalproblemID, nPatientId, EntryDate, EndDate, nProblemId, strProblem, strComments, activeProblem, dataAccessClient));
                        }
                    }
                    else
                    {
                        this.Add(new HL7ClinicalProblemsSegment(clinicalproblemID, nPatientId, EntryDate, EndDate, nProblemId, strProblem, strComments, activeProblem, dataAccessClient));
                    }
                }
            }
        }

        public HL7ClinicalProblemsSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            int nCountCurrentMessage = HL7Segment.CountMessageLines(messageText, "DG1");

            for (int i = 1; i <= nCountCurrentMessage; i++)
            {
                this.Add(new HL7ClinicalProblemsSegment(messageText, i, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }


        /// <summary>
        /// Saves all of the problems contained by the HL7ClinicalProblemSegments
        /// </summary>
        /// <param name="nPatientId"></param>
        public void Save(int nPatientId)
        {
            List<int> ProblemIdListToDisable = new List<int>();
            // Rows are read before saving, so rows inserted by the saves below are not in this set
            // and cannot be disabled.
            System.Data.DataSet ds = this._dataAccessClient.ClinicalProblems.GetByPatientId(nPatientId, true);

            foreach (HL7ClinicalProblemsSegment cps in this)
            {
                // Every segment is forced onto the target patient before it is written.
                if ((int)cps.PatientId.Value != nPatientId)
                {
                    cps.PatientId.Value = nPatientId;
                }
                cps.Save();
                // Only segments whose ActiveProblem is 0 are collected. A ProblemId listed here
                // disables every active stored row with that ProblemId, not just the one saved.
                if ((int)cps.ActiveProblem.Value == 0)
                    ProblemIdListToDisable.Add((int)cps.ProblemId.Value);                
                
            }

            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow drFromDataBase in ds.Tables[0].Rows)
                {
                    // store all of the values from the database in variables
                    int nCProblemIdInDb = Convert.ToInt32(drFromDataBase["CProblemId"]);
                    int nProblemIdInDb = Convert.ToInt32(drFromDataBase["ProblemId"]);

                    // Rows already inactive are skipped, so Disable is called at most once per
                    // active row.
                    if (ProblemIdListToDisable.Contains(nProblemIdInDb) && Convert.ToInt32(drFromDataBase["ActiveProblem"]) != 0)
                    {
                        _dataAccessClient.ClinicalProblems.Disable(nPatientId, nCProblemIdInDb);
                    }
                }
            }
        }

        /// <summary>
        /// So we have two ways now to find stuff if the thing already exists in the database
        /// through the CProblemID and also the ExternalID. We need to associate a problem
        /// with one message. Maybe the message did not set the CProblemID for some
        /// reason, but the external ID might help it determine an exact match.
        /// </summary>
        /// <param name="nExternalId"></param>
        /// <param name="nCProblemId"></param>
        /// <returns></returns>
        public HL7ClinicalProblemsSegment FindByExternalID(int nExternalId, int nCProblemId)
        {
            HL7ClinicalProblemsSegment clinicalsegment = null;

            // Unlike the allergy lookup, the record id is tried before the external id. With
            // duplicates, the last match wins.
            if (nCProblemId > 0)
            {
                //first search for the problem with a clinical problem ID
                foreach (HL7ClinicalProblemsSegment al in this)
                {
                    if ((int)al.CProblemId.Value == nCProblemId)
                        clinicalsegment = al;
                }
            }

            //now if we searched and found a problem, just return it now...
            if (clinicalsegment != null)
            {
                return clinicalsegment;
            }

            //not found, try external ID...
            if (nExternalId > 0)
            {
                foreach (HL7ClinicalProblemsSegment al in this)
                {
                    if ((int)al.ExternalId.Value == nExternalId)
                        clinicalsegment = al;
                }
            }

            return clinicalsegment;
        }

        /// <summary>
        /// Search for existing problem based on problemID
        /// </summary>
        /// <param name="nProblemId"></param>
        /// <returns></returns>
        public HL7ClinicalProblemsSegment FindByProblemID(int nProblemId)
        {
            HL7ClinicalProblemsSegment clinicalsegment = null;

            if (nProblemId > 0)
            {
                //Search for existing problem
                foreach (HL7ClinicalProblemsSegment al in this)
                {
                    // Returns the last segment with this ProblemId. 0 or less always returns null.
                    if ((int)al.ProblemId.Value == nProblemId)
                        clinicalsegment = al;
                }
            }

            return clinicalsegment;
        }
    }
}
