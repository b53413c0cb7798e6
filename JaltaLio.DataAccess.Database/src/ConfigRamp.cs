
/*
 * Reads and saves the single Ramp integration configuration. Update first marks the chosen
 * procedure categories, referral sources and referral-source items as synced to Ramp. It then
 * writes the settings, stamps LastSynced, and refreshes the cached ConfigRamp set.
 */
namespace JaltaLio.DataAccess.Database
{
  public class ConfigRamp : DataAccessObject, IConfigRamp
  {
    public System.Data.DataSet Get()
    {
      return Client.GetDataSetByName("ConfigRamp");
    }

    public void Update(int nTreatmentPlanId, bool bUseDefaultPathway, int nCheckInTemplatePackageId, int nEmailTemplateId, bool bUseProcedureOfInterests, string strTextTemplate, System.Collections.Generic.List<int> lstProceduresOfInterestIds, System.Collections.Generic.List<int> lstRefSourcesIds, System.Collections.Generic.List<int> lstRefSourcesItemsIds)
    {
      // The three marking calls run before the settings are written. If the settings write fails,
      // the lists have already been marked.
      Client.ProcedureCategories.UpdateAsSyncedToRamp(lstProceduresOfInterestIds);
      Client.RefSource.UpdateAsSyncedToRamp(lstRefSourcesIds);
      Client.RefSourceItems.UpdateAsSyncedToRamp(lstRefSourcesItemsIds);
      // The statement has no WHERE clause, so every row in ConfigRamp receives these values.
      // LastSynced takes the database's time.
      string sqlCommand = "UPDATE ConfigRamp SET TreatmentPlanId = ?TreatmentPlanId, UseDefaultPathway = ?UseDefaultPathway, CheckInTemplatePackageId = ?CheckInTemplatePackageId, EmailTemplateId = ?EmailTemplateId, UseProcedureOfInterests = ?UseProcedureOfInterests, TextTemplate = ?TextTemplate, LastSynced = NOW()";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?TreatmentPlanId", nTreatmentPlanId },
        { "?UseDefaultPathway", bUseDefaultPathway },
        { "?CheckInTemplatePackageId", nCheckInTemplatePackageId },
        { "?EmailTemplateId", nEmailTemplateId },
        { "?UseProcedureOfInterests", bUseProcedureOfInterests },
        { "?TextTemplate", strTextTemplate }
      };
      Client.Execute(sqlCommand, parameters);
      Client.DataSetCaching.Update("ConfigRamp");
      Client.CacheClient?.ClearCache("ConfigRamp");
    }
  }
}
