/*
 * Declares an empty data-access class whose behavior comes only from DataAccessObject.
 */
namespace JaltaLio.DataAccess.Database
{
    public class HL7MessageServerPatientPracticeIds : DataAccessObject, IHL7MessageServerPatientPracticeIds
    {
    }
}
