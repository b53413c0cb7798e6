/*
 * Empty base class that lets IN1 and IN2 objects share one list.
 */
namespace JaltaLio.HL7.PelraTo.Outgoing
{
    public class InsuranceInfo
    {
    }
}
