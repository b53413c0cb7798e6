/*
 * Declares a data-access class with an empty body that only inherits its base.
 */
namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerPatientPracticeIds : DataAccessObject, IHL7MessageServerPatientPracticeIds
    {
    }
}
