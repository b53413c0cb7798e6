/*
 * Extension methods on IPatientInsurance report whether an insurance is Medicaid by looking for
 * "medicaid" anywhere in the company name, ignoring case. The id overload reads that name from the
 * row GetById returns and gives false when there is none.
 */
using System;

namespace JaltaLio.DataAccess
{
    public static class PatientInsurance
    {
        public static bool IsMedicaId(this IPatientInsurance obj, int nPatientInsuranceId)
        {
            var row = obj.GetById(nPatientInsuranceId);
            if (row != null)
            {
                return obj.IsMedicaId(Convert.ToString(row["company"]));
            }
            else
            {
                return false;
            }
        }

        public static bool IsMedicaId(this IPatientInsurance obj, string strCompany)
        {
            // A null company name throws at ToLower.
            if (strCompany.ToLower().Contains("medicaid"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
