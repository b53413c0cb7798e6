using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalProducts.
    /// </summary>
    public interface IClinicalProducts : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical products 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );

        /// <summary>
        /// Gets the info of ClinicalProducts
        /// </summary>
        DataRow GetInfoById( int nCProductID );


        /// <summary>
        /// Gets a specific clinical product by the key identifier.
        /// </summary>
        DataRow GetById( int nCProductID );

        /// <summary>
        /// Inserts a new ClinicalProduct to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProductId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtUsed,
            int nProductID,
            double dQuantity,
            double dCost,
            string strLotNumber,
            string strSerialNumber,
            int nIncomeUserId,
            int nSellerUserId
        );

        /// <summary>
        /// Inserts a new ClinicalProduct to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProductId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int InsertFromProductPackage
        (
            int nPatientId,
            int nPackageId,
            bool bUsePackagePricing
        );

        /// <summary>
        /// Updates the information of a patient ClinicalProducts.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalProductId, "nCProductID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Update
        (
            int nPatientId,
            int nCProductID,
            DateTime dtUsed,
            int nProductID,
            double dQuantity,
            double dCost,
            string strLotNumber,
            string strSerialNumber
        );

        /// <summary>
        /// Deletes a clinical product.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalProductId, "nCProductID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Delete
        (
            int nPatientId, 
            int nCProductID
        );

        #endregion
    }
}
