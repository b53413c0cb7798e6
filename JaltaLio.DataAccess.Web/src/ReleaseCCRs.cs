/*
 * Declares the type with no members beyond what it inherits.
 */
namespace JaltaLio.DataAccess.Web {
    public class ReleaseCCRs : DataAccessObject, IReleaseCCRs  {
    }
}
