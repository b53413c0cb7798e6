/*
 * Carries the id of a patient in the response after an add.
 */
namespace JaltaLio.DataAccess.Patients.Add
{
    public class AddResponse
    {
        public int PatientId { get; set; }
    }
}
