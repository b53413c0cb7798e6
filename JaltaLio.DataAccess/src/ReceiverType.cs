/*
 * Message type codes at 0 to 6, with None at -1 so that 0 stays ADT.
 */
namespace JaltaLio.DataAccess
{
    public enum ReceiverType 
    {
        ADT = 0,
        ZIN = 1,
        ZBA = 2, 
        DFT = 3,
        REF = 4,
        MDM = 5,
        QBP = 6,
        None = -1
    }
}
