/*
 * Interface an order template targets; Default at 0 is what an unset field holds.
 */
namespace JaltaLio.DataAccess
{
    public enum OrderTemplatesInterface
    {
        Default = 0,
        CBLPath = 1,
        LabCorp = 2,
        D_Path = 3,
        LabsCPL = 4,
        LabsLabTech = 5,
        LabsBioRef = 6
    }
}
