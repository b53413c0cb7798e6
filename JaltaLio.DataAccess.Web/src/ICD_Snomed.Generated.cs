/*
 * Provides IICD_Snomed as an empty DataAccessObject subclass with no members of its own.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ICD_Snomed : DataAccessObject, IICD_Snomed
    {
    }
}
