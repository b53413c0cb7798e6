/*
 * Updates a patient's permanent address and phone details with one PUT to the bare
 * PatientPermAddress route. The patient id, eleven address and phone strings and the changed array
 * all go together in one dictionary.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
  /// <summary>
  /// Implements the DAO interface for this class
  /// </summary>
  public class PatientPermAddress : DataAccessObject, IPatientPermAddress
  {

    /// <summary>
    /// Each string goes in as passed, including null. The changed array is added as the same array
    /// object, with no check here on its length.
    /// </summary>
    public void Update(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strPermPhone, string strAltPhone, string strCountry, string strPermPhoneIntl, string strAltPhoneIntl, bool[] changed)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
        { "strAddress", strAddress },
        { "strApt", strApt },
        { "strCity", strCity },
        { "strState", strState },
        { "strZip", strZip },
        { "strZip4", strZip4 },
        { "strPermPhone", strPermPhone },
        { "strAltPhone", strAltPhone },
        { "strCountry", strCountry },
        { "strPermPhoneIntl", strPermPhoneIntl },
        { "strAltPhoneIntl", strAltPhoneIntl },
        { "changed", changed },
      };

      Client.Execute("PatientPermAddress", "PUT", param);
    }
  }
}
