/*
 * Wraps the cloud settings record in Client calls. Get reads it by the name JaltaLioCloud, Insert
 * posts a new one and returns the int the call yields, and each update method sends a small
 * parameter dictionary with PUT. Update targets the bare route; every other update goes to
 * JaltaLioCloud plus its own method name as the route. Every command, once Client.Execute returns,
 * clears the cache entry under the same JaltaLioCloud name that Get reads, so all commands share
 * that one cache key.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
  /// <summary>
  /// Implements the DAO interface for this class
  /// </summary>
  public class JaltaLioCloud : DataAccessObject, IJaltaLioCloud
  {
    #region Queries
    /// <summary>
    /// Reads by name rather than by route and verb, and that name is the same cache key every
    /// command in this class clears.
    /// </summary>
    public DataSet Get()
    {
      return Client.GetDataSetByName("JaltaLioCloud");
    }
    #endregion

    #region Commands
    public int Insert()
    {
      // Sends POST with no parameters and keeps the returned int so it can be handed back after
      // the cache is cleared.
      int nResult = Client.Execute<int>("JaltaLioCloud", "POST");
      // Runs only after the POST call returns; if Execute throws, this line is skipped and the
      // cache entry is left as it was.
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);

      return nResult;
    }

    /// <summary>
    /// Writes three settings together to the bare JaltaLioCloud route. UpdateUserNameAndPassword
    /// below changes only the first two, through its own route.
    /// </summary>
    public void Update(string username, string password, bool enabledofflinemode)
    {
      // Keys are the lowercase parameter names, including enabledofflinemode, and Client receives
      // them exactly as written.
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "username", username },
        { "password", password },
        { "enabledofflinemode", enabledofflinemode },
      };

      Client.Execute("JaltaLioCloud", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Uses the same two keys as Update but leaves out enabledofflinemode, so the offline-mode
    /// setting is not part of this request.
    /// </summary>
    public void UpdateUserNameAndPassword(string username, string password)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "username", username },
        { "password", password },
      };

      Client.Execute("JaltaLioCloud/UpdateUserNameAndPassword", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Carries a URL and a facility id. The URL key is newCropDriverUrl, not the plain url key that
    /// most single-URL setters here use.
    /// </summary>
    public void UpdatePrescribeService(string newCropDriverUrl, int facilityId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "newCropDriverUrl", newCropDriverUrl },
        { "facilityId", facilityId },
      };

      Client.Execute("JaltaLioCloud/UpdatePrescribeService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Starts the run of setters that share one shape: a one-entry dictionary, a PUT to
    /// JaltaLioCloud plus the method name, then the shared cache clear. Between them, only the key
    /// name and the route suffix differ.
    /// </summary>
    public void UpdateMyCdaService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateMyCdaService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateDirectMessageService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateDirectMessageService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdatePatientEducationService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdatePatientEducationService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateRAMPApplicationUrl(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateRAMPApplicationUrl", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Keyed applicationUrl instead of url. The key is passed on as written, so renaming it changes
    /// what is sent.
    /// </summary>
    public void UpdateReminderService(string applicationUrl)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "applicationUrl", applicationUrl },
      };

      Client.Execute("JaltaLioCloud/UpdateReminderService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateLabWeb(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateLabWeb", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateMyAppointmentNowService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateMyAppointmentNowService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateMyAppointmentNowHubUrl(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateMyAppointmentNowHubUrl", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateMyJaltaLioSyncService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateMyJaltaLioSyncService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Sends an int id rather than a URL, passed as given, with no check here that it is positive
    /// or larger than any stored value.
    /// </summary>
    public void UpdateLastAuditLogId(int nLastAuditLogId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nLastAuditLogId", nLastAuditLogId },
      };

      Client.Execute("JaltaLioCloud/UpdateLastAuditLogId", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// The license key string goes into the dictionary unchecked; a null or empty value is sent as
    /// it is.
    /// </summary>
    public void UpdateLicenseInformation(string licenseKey)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "licenseKey", licenseKey },
      };

      Client.Execute("JaltaLioCloud/UpdateLicenseInformation", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// The DateTime is boxed into the dictionary unchanged, so any handling of its Kind or time of
    /// day is left to Client.
    /// </summary>
    public void UpdateLicenseOffStartDate(DateTime startDate)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "startDate", startDate },
      };

      Client.Execute("JaltaLioCloud/UpdateLicenseOffStartDate", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateDefaultCareCreditAccountId(int careCreditAccountId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "careCreditAccountId", careCreditAccountId },
      };

      Client.Execute("JaltaLioCloud/UpdateDefaultCareCreditAccountId", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Uses the key strUrl, matching its parameter name, where the other URL setters use url or
    /// applicationUrl.
    /// </summary>
    public void UpdateNewLookNowServiceUrl(string strUrl)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "strUrl", strUrl },
      };

      Client.Execute("JaltaLioCloud/UpdateNewLookNowServiceUrl", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Handles its DateTime the same way as UpdateLicenseOffStartDate, and its route suffix is
    /// again the method name.
    /// </summary>
    public void UpdateMyJaltaLioMyAppointmentNowLastUploadDate(DateTime dtLastUpdatedDate)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "dtLastUpdatedDate", dtLastUpdatedDate },
      };

      Client.Execute("JaltaLioCloud/UpdateMyJaltaLioMyAppointmentNowLastUploadDate", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// Like UpdateLastAuditLogId, this sends one int id as given under an n-prefixed key.
    /// UpdateLastReferToFriendId below follows the same shape.
    /// </summary>
    public void UpdateLastConfirmationId(int nLastConfirmationId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nLastConfirmationId", nLastConfirmationId },
      };

      Client.Execute("JaltaLioCloud/UpdateLastConfirmationId", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateLastReferToFriendId(int nLastReferToFriendId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nLastReferToFriendId", nLastReferToFriendId },
      };

      Client.Execute("JaltaLioCloud/UpdateLastReferToFriendId", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateBookerService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateBookerService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    /// <summary>
    /// This setter and the three lab setters after it differ only in route suffix. Each clears the
    /// single shared JaltaLioCloud cache entry, not a separate entry per service.
    /// </summary>
    public void UpdateCPLLabsService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateCPLLabsService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateLabCorpLabsService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateLabCorpLabsService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateLabTechLabsService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateLabTechLabsService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }

    public void UpdateBioRefLabsService(string url)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "url", url },
      };

      Client.Execute("JaltaLioCloud/UpdateBioRefLabsService", "PUT", param);
      Client.CacheClient?.ClearCache("JaltaLioCloud", null);
    }
    #endregion
  }
}
