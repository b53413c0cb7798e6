/*
 * Code kinds numbered 0 to 3, from TEST_CODE to CUSTOMPROFILE_CODE.
 */
namespace JaltaLio.DataAccess
{
    public enum ProfileCodeType
    {
        TEST_CODE = 0,
        PANEL_CODE = 1,
        PROFILE_CODE = 2,
        CUSTOMPROFILE_CODE = 3
    }
}
