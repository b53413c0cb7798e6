/*
 * Reads and writes patient notes through Client. Insert, Update, Delete and GetById share the bare
 * PatientNotes route and differ only by verb, while the two list queries and HasWarning use named
 * sub-routes. Insert returns the int from the POST, and HasWarning returns a bool from a GET given
 * a patient and two communication type ids.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
  /// <summary>
  /// Implements the DAO interface for this class
  /// </summary>
  public class PatientNotes : DataAccessObject, IPatientNotes
  {
    #region Commands
    /// <summary>
    /// Sends the import id, external id and treatment plan id along with each note, and hands back
    /// the int that Execute&lt;int&gt; returns.
    /// </summary>
    public int Insert(int nPatientId, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nImportId, string strExternalId, int nPatientTreatmentPlanId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "dtNote", dtNote },
        { "strNotes", strNotes },
        { "nCommunicationTypeId", nCommunicationTypeId },
        { "nImportId", nImportId },
        { "strExternalId", strExternalId },
        { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
      };

      return Client.Execute<int>("PatientNotes", "POST", param);
    }

    /// <summary>
    /// Keyed nNoteID, while GetById uses nNoteId. Keys are sent as written, so each spelling must
    /// be kept.
    /// </summary>
    public void Update(int nPatientId, int nNoteID, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nPatientTreatmentPlanId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "nNoteID", nNoteID },
        { "dtNote", dtNote },
        { "strNotes", strNotes },
        { "nCommunicationTypeId", nCommunicationTypeId },
        { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
      };

      Client.Execute("PatientNotes", "PUT", param);
    }

    /// <summary>
    /// Identifies the note by both patient id and note id, sent with DELETE on the bare route.
    /// </summary>
    public void Delete(int nPatientId, int nNoteID)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "nNoteID", nNoteID },
      };

      Client.Execute("PatientNotes", "DELETE", param);
    }

    /// <summary>
    /// Uses the same bare route as Insert, Update and Delete; only the GET verb and the single
    /// nNoteId key set it apart.
    /// </summary>
    public DataRow GetById(int nNoteId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nNoteId", nNoteId },
      };

      return Client.GetDataRow("PatientNotes", "GET", param);
    }
    #endregion

    #region Queries
    public DataSet GetByPatientForMessageListBox(int nPatientId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
      };

      return Client.GetDataSet("PatientNotes/GetByPatientForMessageListBox", "GET", param);
    }

    public DataSet GetByPatientTreatmentPlanForMessageListBox(int nPatientId, int nPatientTreatmentPlanId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
      };

      return Client.GetDataSet("PatientNotes/GetByPatientTreatmentPlanForMessageListBox", "GET", param);
    }

    /// <summary>
    /// Both alert type ids come from the caller, so which communication types count as warnings is
    /// decided outside this method.
    /// </summary>
    public bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "nCommunicationTypeIdAlert", nCommunicationTypeIdAlert },
        { "nCommunicationTypeIdSevereAlert", nCommunicationTypeIdSevereAlert },
      };

      return Client.Execute<bool>("PatientNotes/HasWarning", "GET", param);
    }
    #endregion
  }
}
