/*
 * Builds a combo box list of every cached discount scheme, disabled flag not checked, ordered by
 * its id rather than its label, with the label shown as Name.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class DiscountScheme
    {
        public static DataSet GetForComboBox(this IDiscountScheme obj)
        {   
            return EnumerableRowCollectionExtensions.OrderBy(obj.GetCacheDataRows(), row => row["DiscountSchemeId"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["discountschemeid"]),
                    Name = System.Convert.ToString(row["label"]) }
                 )
                .ToDataSet();
        }
    }
}
