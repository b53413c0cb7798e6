/*
 * Declares data access for a patient's family members: insert, update, delete, one-row read and
 * list-view read. The tracing attributes name a method parameter by string. Renaming a parameter
 * without changing its string breaks that link, and the compiler does not catch it.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientFamily : IDataAccessObject
    {
        /// <summary>
        /// TracingParameterSet appears on the method that creates the row and returns its int id.
        /// TracingParameterReplace ties the patient trace value to nPatientId.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientFamilyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments);

        /// <summary>
        /// Update and Delete identify the row only by nFamilyMemberId, without a patient id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientFamilyId, "nFamilyMemberId")]
        void Update(int nFamilyMemberId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments);

        [TracingParameterReplace(TracingParameter.CurrentPatientFamilyId, "nFamilyMemberId")]
        void Delete(int nFamilyMemberId);

        DataRow GetById(int nFamilyMemberId);
        DataSet GetByPatientForListView(int nPatientId);
    }
}
