/*
 * Names interface kinds with explicit integer values, where Default is zero.
 */
namespace JaltaLio.DataAccess
{
    public enum INTERFACE
    {
        Default = 0,
        CBLPath = 1,
        LabCorp = 2,
        D_Path = 3,
        LabsCPL = 4,
    }
}
