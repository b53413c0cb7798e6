/*
 * Reads and updates the single birthday-email settings row, keyed by Id 1, from the cache.
 * GetTemplateInformation left-joins that row to the cached document templates twice to add the
 * female and male template names. UpdateIfNeeded reads the row through GetById and calls Update
 * only when a value has changed.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Cache
{
    public static class BirthdayEmails
    {
        public static DataRow GetTemplateInformation(this IBirthdayEmails obj)
        {
            // Both joins read the same template rows under different keys. DefaultIfEmpty keeps
            // the settings row when a template id has no match, and that template name is then
            // left empty.
            return (from rowBirthdayEmails in obj.GetCacheDataRows()
                    join rowFemaleTemplate in obj.Client.DocumentTemplates.GetCacheDataRows()
                        on Convert.ToInt32(rowBirthdayEmails["FemaleTemplateId"])
                        equals Convert.ToInt32(rowFemaleTemplate["DocumentTemplateId"])
                        into rowFemaleTemplateJoin
                    from rowFemaleTemplate in rowFemaleTemplateJoin.DefaultIfEmpty()
                    join rowMaleTemplate in obj.Client.DocumentTemplates.GetCacheDataRows()
                        on Convert.ToInt32(rowBirthdayEmails["MaleTemplateId"])
                        equals Convert.ToInt32(rowMaleTemplate["DocumentTemplateId"])
                        into rowMaleTemplateJoin
                    from rowMaleTemplate in rowMaleTemplateJoin.DefaultIfEmpty()
                    where (Convert.ToInt32(rowBirthdayEmails["Id"]) == 1)
                    select new
                    {
                        eTimePriorToSendType = Convert.ToInt32(rowBirthdayEmails["TimePriorToSendType"]),
                        nTimePriorToSendValue = Convert.ToInt32(rowBirthdayEmails["TimePriorToSendValue"]),
                        nFemaleTemplateId = Convert.ToInt32(rowBirthdayEmails["FemaleTemplateId"]),
                        nMaleTemplateId = Convert.ToInt32(rowBirthdayEmails["MaleTemplateId"]),
                        strFemaleTemplateName = rowFemaleTemplate == null ? "" : Convert.ToString(rowFemaleTemplate["TemplateName"]),
                        strMaleTemplateName = rowMaleTemplate == null ? "" : Convert.ToString(rowMaleTemplate["TemplateName"]),
                        strEmailSubject = Convert.ToString(rowBirthdayEmails["EmailSubject"]),
                        bDisabled = Convert.ToBoolean(rowBirthdayEmails["Disabled"])
                    }).ToDataRow(null);
        }

        /// <summary>
        /// Takes no id because the settings live in one row with a fixed key.
        /// </summary>
        public static DataRow GetById(this IBirthdayEmails obj)
        {
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    // The key is fixed at 1, matching the Id filter in GetTemplateInformation; a
                    // missing row gives null here.
                    return dt.Rows.Find(1);
                }

            }
            return null;
        }

        public static void UpdateIfNeeded(this IBirthdayEmails obj, int eTimePriorToSendType,
            int nTimePriorToSendValue,
            int nFemaleTemplateId,
            int nMaleTemplateId,
            string strEmailSubject,
            bool bDisabled)
        {
            DataRow row = obj.GetById();
            // When no settings row exists, nothing is written, so this method never creates the
            // row.
            if (row != null)
            {
                // String comparison is case-sensitive, so a subject that differs only in case,
                // such as "Happy Birthday" against "happy birthday", still triggers Update. When
                // all six values match, the call is skipped.
                if (Convert.ToInt32(row["TimePriorToSendType"]) != eTimePriorToSendType ||
                    Convert.ToInt32(row["TimePriorToSendValue"]) != nTimePriorToSendValue ||
                    Convert.ToInt32(row["FemaleTemplateId"]) != nFemaleTemplateId ||
                    Convert.ToInt32(row["MaleTemplateId"]) != nMaleTemplateId ||
                    Convert.ToString(row["EmailSubject"]) != strEmailSubject ||
                    Convert.ToBoolean(row["Disabled"]) != bDisabled
                    )
                {
                    obj.Update(eTimePriorToSendType, nTimePriorToSendValue, nFemaleTemplateId, nMaleTemplateId, strEmailSubject, bDisabled);
                }
            }
        }
    }
}
