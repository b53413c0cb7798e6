/*
 * Turns cached question-template rows of one template type into DataSets for a list view, a
 * checkbox list or a combo box. Each method filters the rows, projects them into a small item type
 * and calls ToDataSet. The checkbox and combo-box forms drop disabled rows and show the display
 * name, falling back to the template name when the display name is empty.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class QuestionTemplates
    {
        /// <summary>
        /// Keeps disabled rows and renders their flag as "yes" or "no". Column names are written in
        /// mixed case, which works because DataRow lookup by name is case-insensitive.
        /// </summary>
        public static DataSet GetForListView(this IQuestionTemplates obj, int nTemplateType)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["TemplateType"]) == nTemplateType
                    orderby row["TemplateName"]
                    select new TemplateListItem<int, string, string, string>(Convert.ToInt32(row["questiontemplateid"]), Convert.ToString(row["templatename"]), Convert.ToString(row["displayname"]), Convert.ToBoolean(row["disabled"]) ? "yes" : "no")).ToDataSet();
        }

        public static DataSet GetForListViewWithCheckbox(this IQuestionTemplates obj, int nTemplateType)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false && Convert.ToInt32(row["TemplateType"]) == nTemplateType
                    orderby row["TemplateName"]
                    select new TemplateCheckItem<int, string, string, string>(Convert.ToInt32(row["questiontemplateid"]), "", (Convert.ToString(row["displayname"]).Length > 0 ? Convert.ToString(row["displayname"]) : Convert.ToString(row["templatename"])), Convert.ToBoolean(row["disabled"]) ? "yes" : "no")).ToDataSet();
        }

        /// <summary>
        /// Unlike the other two, this sorts after projection by the chosen Name. A row with an
        /// empty display name and template name "Zeta" therefore sorts as "Zeta".
        /// </summary>
        public static DataSet GetForComboBox(this IQuestionTemplates obj, int nTemplateType)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false && Convert.ToInt32(row["TemplateType"]) == nTemplateType
                    select new IdNameItem<int, string>(Convert.ToInt32(row["questiontemplateid"]), (Convert.ToString(row["displayname"]).Length > 0 ? Convert.ToString(row["displayname"]) : Convert.ToString(row["templatename"])))).OrderBy(o => o.Name).ToDataSet();
        }
    }
}
