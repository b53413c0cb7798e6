/*
 * Declares a data-access class whose body is empty, so everything comes from its base.
 */
namespace JaltaLio.DataAccess.Web
{
    public class GroupedSalesPackages : DataAccessObject, IGroupedSalesPackages
    {
    }
}
