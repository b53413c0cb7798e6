using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalProceduresICD9cm_codes.
    /// </summary>
    public interface IClinicalProceduresICD9cm_codes
        : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the diagnosis codes linked to one clinical procedure. Insert adds codes for the
        /// same procedure key, so a read after Insert reflects what was written under that key.
        /// </summary>
        DataSet Get
        ( 
            int nCProcedureId
        );

        /// <summary>
        /// Inserts the diagnosis codes of a clinical procedure.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProceduresICD9cm_codeId )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProcedureId, "nCProcedureId" )]
        void Insert
        (
            int nCProcedureId,
            string[][] lstDiagCodes
        );

        #endregion
    }
}
