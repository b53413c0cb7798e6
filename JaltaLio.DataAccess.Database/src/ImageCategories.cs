/*
 * Reads and writes the ImageCategories table through Client. Get returns the whole table by name,
 * and GetByName finds one row by its Name column. Insert and Update write rows with parameterized
 * SQL. After each write, DataSetCaching.Update and CacheClient.ClearCache are called with the
 * table name; the null-conditional skips ClearCache when there is no CacheClient.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ImageCategories : DataAccessObject, IImageCategories
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(ImageCategories));
        }

        /// <summary>
        /// The name is bound to ?strName rather than written into the SQL text.
        /// Images.InsertFromList calls GetByName through Client.ImageCategories to decide whether
        /// it needs to insert a new category.
        /// </summary>
        public DataRow GetByName(string strName)
        {
            string query = @"SELECT * FROM ImageCategories WHERE name=?strName";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?strName", strName }
            };

            return Client.GetDataRow(query, parameters);
        }

        public int Insert(string strName, bool bDisabled)
        {
            string query = @"INSERT INTO ImageCategories (Name, Disabled) VALUES (?name,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?name", strName },
                { "?disabled", bDisabled }
            };

            int value = Client.Execute(query, parameters);
            // The cache calls come after Execute, so they run only if the write did not throw.
            Client.DataSetCaching.Update(nameof(ImageCategories));
            Client.CacheClient?.ClearCache(nameof(ImageCategories));
            return value;
        }

        public void Update(int nImageCategoryId, string strName, bool bDisabled)
        {
            // Name and Disabled are both overwritten, so a caller that changes only one must pass
            // the current value of the other.
            string query = @"UPDATE ImageCategories SET Name=?name, Disabled=?disabled WHERE ImageCategoryId=?imagecategoryid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?name", strName },
                { "?disabled", bDisabled },
                { "?imagecategoryid", nImageCategoryId },
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(ImageCategories));
            Client.CacheClient?.ClearCache(nameof(ImageCategories));
        }
    }
}
