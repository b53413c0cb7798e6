namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Class ClinicalOtherProviders.
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.DataAccessObject" />
    /// <seealso cref="JaltaLio.DataAccess.Database.IClinicalOtherProviders" />
    public class ClinicalOtherProviders : DataAccessObject, IClinicalOtherProviders
    {
        #region Methods

        /// <summary>
        /// Gets the by patient for ListView.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // This is an inner join with ReferringDoctors, so a provider row whose
            // ReferringDoctorId has no matching doctor is left out of the list.
            string sql = @"SELECT ClinicalOtherProviders.COtherProviderId, ReferringDoctors.Name, ClinicalOtherProviders.ReleaseAllowed, ClinicalOtherProviders.Relationship, ClinicalOtherProviders.Comments FROM ClinicalOtherProviders, ReferringDoctors WHERE ClinicalOtherProviders.PatientId=?patientid AND ClinicalOtherProviders.DeletedUserId=0 AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId ORDER BY ReferringDoctors.Name";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters,
                commandTimeout: 30);
        }

        /// <summary>
        /// Gets the by patient for combo box.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            // When the doctor's lastname is empty, the display Name falls back to
            // ReferringDoctors.Name. Otherwise it is "lastname firstname", for example "Smith
            // John". ORDER BY Name sorts on this computed alias, not on the raw column.
            string sql = @"SELECT ClinicalOtherProviders.COtherProviderId,
                                 IF(ReferringDoctors.lastname = '', ReferringDoctors.Name, CONCAT(ReferringDoctors.lastname, ' ', ReferringDoctors.firstname)) AS Name, 
                                 ReferringDoctors.lastname, 
                                 ReferringDoctors.firstname, 
                                 ReferringDoctors.name AS nameReferringDoctors,
                                 ReferringDoctors.zip4,
                                 ReferringDoctors.address,
                                 ReferringDoctors.city,
                                 ReferringDoctors.state,
                                 ReferringDoctors.zip,
                                 ReferringDoctors.ReferringDoctorId
                        FROM ClinicalOtherProviders, ReferringDoctors 
                        WHERE ClinicalOtherProviders.PatientId=?patientid 
                            AND ClinicalOtherProviders.DeletedUserId=0 
                            AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId 
                        ORDER BY Name";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters,
                commandTimeout: 30);
        }

        /// <summary>
        /// Gets the by patient for menu.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // The menu text joins the doctor's name and the relationship with " - ". If
            // Relationship is NULL, MySQL CONCAT returns NULL for the whole value.
            string sql = @"SELECT ClinicalOtherProviders.COtherProviderId, CONCAT(ReferringDoctors.Name, ' - ', ClinicalOtherProviders.Relationship) AS NameAndRelationship FROM ClinicalOtherProviders, ReferringDoctors WHERE ClinicalOtherProviders.PatientId=?patientid AND ClinicalOtherProviders.DeletedUserId=0 AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId ORDER BY ReferringDoctors.Name";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters,
                commandTimeout: 30);
        }

        /// <summary>
        /// Gets the referrings doctor ids by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="strRelationship">The string relationship.</param>
        /// <returns>List of System.Int32.</returns>
        public List<int> GetReferringsDoctorIdsByPatientId(int nPatientId, string strRelationship = null)
        {
            // With no relationship filter, this returns the ReferringDoctorId of every live
            // provider row for the patient. Duplicates are possible if the same doctor is linked
            // more than once.
            string sql = @"SELECT ReferringDoctorId FROM ClinicalOtherProviders WHERE PatientId = ?patientid AND DeletedUserId = 0";

            if (!string.IsNullOrWhiteSpace(strRelationship))
            {
                // The relationship condition is spliced in right after WHERE, so the text being
                // replaced must match the base query exactly. A null or whitespace-only
                // relationship means no filter, and the unused ?relationship parameter is still
                // passed.
                sql = sql.Replace("FROM ClinicalOtherProviders WHERE", "FROM ClinicalOtherProviders WHERE Relationship = ?relationship AND");
            }

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?relationship", strRelationship }
            };

            return Client.GetList<int>(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the referrings doctor ids by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="strRelationship">The string relationship.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetReferringsDoctorIdsByPatientId2(int nPatientId, string strRelationship = null)
        {
            // This builds the same query as GetReferringsDoctorIdsByPatientId but returns a
            // DataSet instead of a list of ints.
            string sql = @"SELECT ReferringDoctorId FROM ClinicalOtherProviders WHERE PatientId = ?patientid AND DeletedUserId = 0";

            if (!string.IsNullOrWhiteSpace(strRelationship))
            {
                sql = sql.Replace("FROM ClinicalOtherProviders WHERE", "FROM ClinicalOtherProviders WHERE Relationship = ?relationship AND");
            }

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?relationship", strRelationship }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            string sql = @"SELECT * FROM ClinicalOtherProviders WHERE PatientId = ?patientid AND DeletedUserId = 0";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <returns>DataRow.</returns>
        public DataRow GetById(int nCOtherProviderID)
        {
            // There is no DeletedUserId filter, so soft-deleted rows are still found. Exists and
            // GetReferringDoctorIdById rely on this behaviour.
            string sql = @"SELECT * FROM ClinicalOtherProviders WHERE COtherProviderId=?cotherproviderid";

            var parameters = new Dictionary<string, object>
            {
                { "?cotherproviderid", nCOtherProviderID }
            };

            return Client.GetDataRow(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the relationship by identifier.
        /// </summary>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <returns>System.String.</returns>
        public string GetRelationshipById(int nCOtherProviderID)
        {
            string sql = @"SELECT Relationship FROM ClinicalOtherProviders WHERE COtherProviderId=?cotherproviderid";

            var parameters = new Dictionary<string, object>
            {
                { "?cotherproviderid", nCOtherProviderID }
            };

            return Client.GetValue<string>(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nReferringDoctorId">The n referring doctor identifier.</param>
        /// <param name="bIgnoreDeleted">The b ignore deleted.</param>
        /// <returns>DataRow.</returns>
        public DataRow GetByReferringDoctorId(int nPatientId, int nReferringDoctorId, bool bIgnoreDeleted = false)
        {
            // By default this finds the patient/doctor link whether or not it is soft-deleted.
            // bIgnoreDeleted = true restricts it to live rows.
            string sql = @"SELECT * FROM ClinicalOtherProviders WHERE PatientId = ?PatientId AND ReferringDoctorId = ?referringdoctorid";

            if (bIgnoreDeleted)
            {
                // Only the first "WHERE" in the text is followed by the inserted condition, and
                // the query contains exactly one WHERE.
                sql = sql.Replace("WHERE", "WHERE DeletedUserId = 0 AND");
            }

            // The parameter names here differ in case from the placeholders in the SQL; the lookup
            // depends on the client matching them.
            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?ReferringDoctorId", nReferringDoctorId }
            };

            return Client.GetDataRow(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the referring doctor id by the clinical id.
        /// </summary>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <returns>System.Int32.</returns>
        public int GetReferringDoctorIdById(int nCOtherProviderID)
        {
            // Returns 0 when no row has this id; a soft-deleted row still yields its
            // ReferringDoctorId.
            DataRow dr = GetById(nCOtherProviderID);

            if (dr != null)
            {
                return Convert.ToInt32(dr["ReferringDoctorId"]);
            }

            return 0;
        }

        /// <summary>
        /// Gets the identifier by referring doctor identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nReferringDoctorId">The n referring doctor identifier.</param>
        /// <param name="bIgnoreDeleted">The b ignore deleted.</param>
        /// <returns>System.Int32.</returns>
        public int GetIdByReferringDoctorId(int nPatientId, int nReferringDoctorId, bool bIgnoreDeleted = false)
        {
            DataRow dr = GetByReferringDoctorId(nPatientId, nReferringDoctorId, bIgnoreDeleted);

            if (dr != null)
            {
                // On a match this returns the row's own COtherProviderId; 0 means no link exists.
                return Convert.ToInt32(dr["COtherProviderId"]);
            }

            return 0;
        }


        /// <summary>
        /// Gets the identifier by referring doctor identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nReferringDoctorId">The n referring doctor identifier.</param>
        /// <returns>System.Int32.</returns>
        public int GetIdClinicalId(int nPatientId, int nReferringDoctorId)
        {
            // This ignores DeletedUserId, so a soft-deleted link still returns its id. If several
            // rows match, the row chosen depends on GetDataRow.
            string sql = $"SELECT cotherproviderid FROM ClinicalOtherProviders WHERE PatientId = ?PatientId AND ReferringDoctorId = ?ReferringDoctorId";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?ReferringDoctorId", nReferringDoctorId }
            };

            // The result is 0 when the patient has no row for this doctor.
            DataRow dr = Client.GetDataRow(
                query: sql,
                parameters: parameters);

            if (dr != null)
            {
                return Convert.ToInt32(dr["cotherproviderid"]);
            }

            return 0;
        }

        /// <summary>
        /// Gets the name by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="strProviderRelationship">The string provider relationship.</param>
        /// <returns>System.String.</returns>
        public string GetNameByPatientId(int nPatientId, string strProviderRelationship)
        {
            string sql;

            // An empty string selects the patient's primary provider, meaning the row that
            // PatientPersonalInfo.cotherproviderid points to. A null relationship is not equal to
            // "" and goes to the relationship branch instead.
            if (strProviderRelationship == "")
            {
                // get the Physician (PCP)
                sql = @"SELECT ReferringDoctors.Name, ReferringDoctors.FirstName, ReferringDoctors.LastName
                            FROM ClinicalOtherProviders, ReferringDoctors 
                            WHERE ClinicalOtherProviders.PatientId=?patientId 
                                AND ClinicalOtherProviders.DeletedUserId=0
                                AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId
                                AND ClinicalOtherProviders.COtherProviderId = (SELECT cotherproviderid FROM PatientPersonalInfo WHERE PatientId=?patientId)";
            }
            else
            {
                // get the Other provider
                sql = @"SELECT
                                    ReferringDoctors.Name, ReferringDoctors.FirstName, ReferringDoctors.LastName, 
                                    ClinicalOtherProviders.ReleaseAllowed, ClinicalOtherProviders.Relationship
                            FROM
                                    ClinicalOtherProviders, ReferringDoctors
                            WHERE
                                    ClinicalOtherProviders.PatientId=?patientid
                                    AND ClinicalOtherProviders.DeletedUserId=0
                                    AND ReferringDoctors.ReferringDoctorId=ClinicalOtherProviders.ReferringDoctorId
                                    AND Relationship = ?relationship
                            ORDER BY ReferringDoctors.Name LIMIT 1";
            }

            // The SQL uses ?patientId and ?patientid while only "?patientid" is supplied. The
            // unused ?relationship is also passed in the PCP branch.
            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?relationship", strProviderRelationship }
            };

            DataRow dr = Client.GetDataRow(
                query: sql,
                parameters: parameters);

            if (dr != null)
            {
                // If both FirstName and LastName are empty, the single Name field is returned;
                // otherwise it is "FirstName LastName", for example "John Smith". If only one part
                // is present, the result has a leading or trailing space.
                if (Convert.ToString(dr["FirstName"]) == "" && Convert.ToString(dr["LastName"]) == "")
                {
                    return Convert.ToString(dr["Name"]);
                }
                else
                {
                    return Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                }
            }

            // An empty string means no matching live provider was found.
            return string.Empty;
        }

        /// <summary>
        /// Inserts the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nReferringDoctorId">The n referring doctor identifier.</param>
        /// <param name="bReleaseAllowed">The b release allowed.</param>
        /// <param name="strRelationship">The string relationship.</param>
        /// <param name="strComments">The string comments.</param>
        /// <returns>System.Int32.</returns>
        public int Insert(int nPatientId, int nReferringDoctorId, bool bReleaseAllowed, string strRelationship, string strComments)
        {
            string sql = @"INSERT INTO ClinicalOtherProviders (PatientId, ReferringDoctorId, ReleaseAllowed, Relationship, Comments, UserID) VALUES (?patientid, ?referringdoctorid, ?releaseallowed, ?relationship, ?comments, ?userid)";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?referringdoctorid", nReferringDoctorId },
                { "?releaseallowed", bReleaseAllowed },
                { "?relationship", strRelationship },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // The value returned by Execute is taken as the new COtherProviderId and is used for
            // the audit entry.
            int nClinicalOtherProviderId = Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalOtherProviders, nClinicalOtherProviderId, (int)Actions.ActionAdd);

            return nClinicalOtherProviderId;
        }

        /// <summary>
        /// Updates the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <param name="nReferringDoctorId">The n referring doctor identifier.</param>
        /// <param name="bReleaseAllowed">The b release allowed.</param>
        /// <param name="strRelationship">The string relationship.</param>
        /// <param name="strComments">The string comments.</param>
        public void Update(int nPatientId, int nCOtherProviderID, int nReferringDoctorId, bool bReleaseAllowed, string strRelationship, string strComments)
        {
            // The WHERE clause matches on the id only, and nPatientId is used only for the audit
            // trail. Changing ReferringDoctorId repoints the same row to another doctor.
            string sql = @"UPDATE ClinicalOtherProviders SET ReferringDoctorId = ?referringdoctorid, ReleaseAllowed = ?releaseallowed, Relationship = ?relationship, Comments = ?comments WHERE COtherProviderId = ?cotherproviderid";

            var parameters = new Dictionary<string, object>
            {
                { "?referringdoctorid", nReferringDoctorId },
                { "?releaseallowed", bReleaseAllowed },
                { "?relationship", strRelationship },
                { "?comments", strComments },
                { "?cotherproviderid", nCOtherProviderID }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalOtherProviders, nCOtherProviderID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Updates the relationship.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <param name="strRelationship">The string relationship.</param>
        public void UpdateRelationship(int nPatientId, int nCOtherProviderID, string strRelationship)
        {
            string sql = @"UPDATE ClinicalOtherProviders SET Relationship=?relationship WHERE COtherProviderId=?cotherproviderid";

            var parameters = new Dictionary<string, object>
            {
                { "?relationship", strRelationship },
                { "?cotherproviderid", nCOtherProviderID }
            };

            // This is logged as an Update in the audit trail, the same as a full Update.
            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalOtherProviders, nCOtherProviderID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Deletes the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        public void Delete(int nPatientId, int nCOtherProviderID)
        {
            // This is a soft delete: the row is kept, and a non-zero DeletedUserId hides it from
            // the patient queries that filter on DeletedUserId = 0.
            string sql = @"UPDATE ClinicalOtherProviders SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE COtherProviderId = ?cotherproviderid";

            var parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?cotherproviderid", nCOtherProviderID }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalOtherProviders, nCOtherProviderID, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Exists the specified n patient identifier.
        /// </summary>
        /// <param name="nCOtherProviderID">The n c other provider identifier.</param>
        /// <returns>System.Boolean.</returns>
        public bool Exists(int nCOtherProviderID)
        {
            // Because GetById does not filter deleted rows, a soft-deleted provider still counts
            // as existing.
            DataRow dr = GetById(nCOtherProviderID);

            if (dr != null)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
