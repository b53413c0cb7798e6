/*
 * Reads cached procedures alongside their per-server link rows, which carry a consent document
 * template id, a consent package id and a treatment plan id. GetForListView splits enabled
 * procedures into linked and unlinked for one HL7 message server. GetMessageServersInfo returns
 * only the linked procedures, with their Disabled flag. Both left-join on procedure id plus the
 * requested server id, so rows for other servers never match, and both sort by procedure name.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class HL7MessageServerProcedures
    {
        public static DataSet GetForListView(this IHL7MessageServerProcedures obj, int nHL7MessageServerId, bool bAvailable)
        {
            return (from procedures in DataAccessCacheObject.GetCacheDataRows(obj.Client.Procedures)
                    join hl7MessageServerProcedures in DataAccessCacheObject.GetCacheDataRows(obj)
                    on new { ProcedureId = Convert.ToInt32(procedures["ProcedureId"]), HL7MessageServerId = nHL7MessageServerId } equals
                                                 new { ProcedureId = Convert.ToInt32(hl7MessageServerProcedures["ProcedureId"]), HL7MessageServerId = Convert.ToInt32(hl7MessageServerProcedures["HL7MessageServerId"]) }
                                                 into hl7MessageServerProceduresJoin
                    from hl7MessageServerProcedures in hl7MessageServerProceduresJoin.DefaultIfEmpty()
                    where (!Convert.ToBoolean(procedures["Disabled"])) &&
                                                 (bAvailable == ((hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["hl7messageserverprocedureid"])) == 0))
                    orderby procedures["Name"]
                    select new { ProcedureId = new int[] { Convert.ToInt32(procedures["ProcedureId"]), (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentdocumenttemplateid"])), (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentpackageid"])), (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["treatmentplanid"])) }, Procedure = Convert.ToString(procedures["Name"]), consentdocumenttemplateid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentdocumenttemplateid"])), consentpackageid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentpackageid"])), treatmentplanid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["treatmentplanid"])) }).ToDataSet();
        }

        public static DataSet GetMessageServersInfo(this IHL7MessageServerProcedures obj, int nHL7MessageServerId)
        {
            return (from procedures in DataAccessCacheObject.GetCacheDataRows(obj.Client.Procedures)
                    join hl7MessageServerProcedures in DataAccessCacheObject.GetCacheDataRows(obj)
                    on new { ProcedureId = Convert.ToInt32(procedures["ProcedureId"]), HL7MessageServerId = nHL7MessageServerId } equals
                                                 new { ProcedureId = Convert.ToInt32(hl7MessageServerProcedures["ProcedureId"]), HL7MessageServerId = Convert.ToInt32(hl7MessageServerProcedures["HL7MessageServerId"]) }
                                                 into hl7MessageServerProceduresJoin
                    from hl7MessageServerProcedures in hl7MessageServerProceduresJoin.DefaultIfEmpty()
                    where ((hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["hl7messageserverprocedureid"])) != 0)
                    orderby procedures["Name"]
                    select new { ProcedureId = Convert.ToInt32(procedures["ProcedureId"]), Procedure = Convert.ToString(procedures["Name"]), Disabled = Convert.ToBoolean(procedures["Disabled"]), consentdocumenttemplateid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentdocumenttemplateid"])), consentpackageid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["consentpackageid"])), treatmentplanid = (hl7MessageServerProcedures == null ? 0 : Convert.ToInt32(hl7MessageServerProcedures["treatmentplanid"])) }).ToDataSet();
        }
    }
}
