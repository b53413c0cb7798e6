/*
 * Selects one of four HTML email templates by account-access purpose.
 */
namespace JaltaLio.DataAccess
{
    public enum MPNHtmlEmailTemplateTypes
    {
        GrantAccess = 0,
        PatientRepresentative = 1,
        UsernameRetrieval = 2,
        ResetPassword = 3
    }
}
