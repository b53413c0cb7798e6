/*
 * Handles cached quick pick codes grouped by procedure category, and Insert, Copy and Delete each
 * take a machine name string. Copy takes a source and a target category id plus a maxId, and
 * returns an int. The tracing attributes on Copy and Delete refer to their parameters by string
 * name, so renaming a parameter needs the attribute changed as well.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IConfigProcedureCategoryQuickPick : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.CurrentConfigProcedureCategoryQuickPickId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "parentId")]
        int Insert(int procedureCategoryId, int systemCodeTypeId, string code, string codeDescription, string codeShortDescription, int parentId, string strMachineName);

        [TracingParameterReplace(TracingParameter.CurrentConfigProcedureCategoryQuickPickId, "procedureCategoryIdFrom")]
        [TracingParameterReplace(TracingParameter.CurrentConfigProcedureCategoryQuickPickIdTo, "procedureCategoryIdTo")]
        int Copy(int procedureCategoryIdFrom, int procedureCategoryIdTo, int maxId, string strMachineName);

        [TracingParameterReplace(TracingParameter.CurrentConfigProcedureCategoryQuickPickId, "id")]
        void Delete(int id, string strMachineName);
    }
}
