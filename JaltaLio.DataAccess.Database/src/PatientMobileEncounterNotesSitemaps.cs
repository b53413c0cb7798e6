/*
 * Stores the site-map entries attached to mobile encounter notes. Each entry holds a site number,
 * a point X and Y, text, a circle position and a photo part. Entries can be read by note, by their
 * own Id, or by patient through a join on the notes table. AddAll copies a table of entries by
 * calling Insert once per row, and DeleteAll removes every entry of one note. Unlike the profile
 * writes, nothing here touches a cache.
 */
using JaltaLio.DataAccess.Database.Common;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    /// <see cref="IPatientMobileEncounterNotesSitemaps"/>
    public class PatientMobileEncounterNotesSitemaps : DataAccessObject, IPatientMobileEncounterNotesSitemaps
    {
        #region public methods

        /// <see cref="IPatientMobileEncounterNotesSitemaps.GetByPatientMobileEncounterNoteId(int)"/>
        public DataSet GetByPatientMobileEncounterNoteId(int nPatientMobileEncounterNoteId)
        {
            // Returns all entries of one note, in no set order, because the query has no ORDER BY.
            string sqlCommand = @"SELECT * FROM PatientMobileEncounterNotesSitemaps WHERE PatientMobileEncounterNoteId = ?PatientMobileEncounterNoteId";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?PatientMobileEncounterNoteId", nPatientMobileEncounterNoteId }
                                                    };

            return this.Client.GetDataSet(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.GetById(int)"/>
        public DataRow GetById(int nId)
        {
            // Looks up one entry by its primary Id through the Client's single-row read.
            string sqlCommand = @"SELECT * FROM PatientMobileEncounterNotesSitemaps WHERE Id = ?Id";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?Id", nId }
                                                    };

            return this.Client.GetDataRow(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.GetByPatientId(int)"/>
        public DataSet GetByPatientId(int nPatientId)
        {
            // Selecting only the site-map columns gives the same shape as
            // GetByPatientMobileEncounterNoteId, across all of the patient's notes. The
            // placeholder ?nPatientId must match the dictionary key below.
            string sqlCommand = @"SELECT PatientMobileEncounterNotesSitemaps.* FROM PatientMobileEncounterNotes
                      INNER JOIN PatientMobileEncounterNotesSitemaps ON PatientMobileEncounterNotes.Id = PatientMobileEncounterNotesSitemaps.PatientMobileEncounterNoteId
                      WHERE PatientMobileEncounterNotes.PatientId = ?nPatientId;";

            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?nPatientId", nPatientId }
                                                    };

            return this.Client.GetDataSet(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.Insert(int, int, double, double, string, double, double, int)"/>
        public int Insert(int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY, int nPhotoPart)
        {
            // Every placeholder, including the lowercase ?text, must be spelled the same as its
            // dictionary key; rename both together.
            string sqlCommand = @"INSERT INTO PatientMobileEncounterNotesSitemaps (PatientMobileEncounterNoteId, SiteNumber, X, Y, Text, CircleX, CircleY, PhotoPart) VALUES (?PatientMobileEncounterNoteId, ?SiteNumber, ?X, ?Y, ?text, ?CircleX, ?CircleY, ?PhotoPart)";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?PatientMobileEncounterNoteId", nPatientMobileEncounterNoteId },
                                                        { "?SiteNumber", nSiteNumber },
                                                        { "?X", dX },
                                                        { "?Y", dY },
                                                        { "?text", strText },
                                                        { "?CircleX", dCircleX },
                                                        { "?CircleY", dCircleY },
                                                        { "?PhotoPart", nPhotoPart }
                                                    };

            // The value Execute returns is passed back to the caller unchanged.
            return this.Client.Execute(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.AddAll(DataTable)"/>
        public void AddAll(DataTable dataTable)
        {
            // dataTable must not be null, and each row needs all eight columns. Any Id column is
            // not read, and the row's own note id is used, so copying entries to another note
            // means changing that column first. A DBNull Text becomes an empty string, while a
            // DBNull numeric column makes the conversion throw.
            foreach (DataRow saItem in dataTable.Rows)
            {
                this.Insert(System.Convert.ToInt32(saItem["PatientMobileEncounterNoteId"]), System.Convert.ToInt32(saItem["SiteNumber"]),
                      System.Convert.ToDouble(saItem["X"]), System.Convert.ToDouble(saItem["Y"]),
                      System.Convert.ToString(saItem["Text"]), System.Convert.ToDouble(saItem["CircleX"]), System.Convert.ToDouble(saItem["CircleY"]), System.Convert.ToInt32(saItem["PhotoPart"]));
            }
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.Update(int, int, double, double, string, double, double, int)"/>
        public void Update(int nId, int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY, int nPhotoPart)
        {
            // Every column is overwritten, including the note id, so an update can move an entry
            // to a different note.
            string sqlCommand = @"UPDATE PatientMobileEncounterNotesSitemaps SET PatientMobileEncounterNoteId = ?PatientMobileEncounterNoteId, SiteNumber = ?SiteNumber, X = ?X, Y = ?Y, Text = ?text, CircleX = ?CircleX, CircleY = ?CircleY, PhotoPart = ?PhotoPart WHERE Id = ?Id";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?Id", nId },
                                                        { "?PatientMobileEncounterNoteId", nPatientMobileEncounterNoteId },
                                                        { "?SiteNumber", nSiteNumber },
                                                        { "?X", dX },
                                                        { "?Y", dY },
                                                        { "?text", strText },
                                                        { "?CircleX", dCircleX },
                                                        { "?CircleY", dCircleY },
                                                        { "?PhotoPart", nPhotoPart }
                                                    };

            this.Client.Execute(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.Delete(int)"/>
        public void Delete(int nId)
        {
            // Removes a single entry by Id; other entries of the same note are untouched.
            string sqlCommand = @"DELETE FROM PatientMobileEncounterNotesSitemaps WHERE Id = ?Id";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?Id", nId }
                                                    };

            this.Client.Execute(sqlCommand, dictionary);
        }

        /// <see cref="IPatientMobileEncounterNotesSitemaps.DeleteAll(int)"/>
        public void DeleteAll(int nPatientMobileEncounterNoteId)
        {
            // With a single bound value, IN acts as equality, so this removes every entry of the
            // given note.
            string sqlCommand = @"DELETE FROM PatientMobileEncounterNotesSitemaps WHERE PatientMobileEncounterNoteId IN (?PatientMobileEncounterNoteId)";
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
                                                    {
                                                        { "?PatientMobileEncounterNoteId", nPatientMobileEncounterNoteId }
                                                    };

            this.Client.Execute(sqlCommand, dictionary);
        }
        #endregion
    }
}
