/*
 * Extension methods on IAnswers read cached answer rows through DataAccessCacheObject and reshape
 * them into DataSets or single rows. The query methods filter by question id, sort by OrderNum and
 * project chosen columns into anonymous objects that ToDataSet turns into a DataSet. The two CCC
 * methods first left-join the answers to a second cached table, reached through obj.Client, to
 * attach one chief complaint's comment to each answer. GetById works on the cached DataTable and
 * looks up by key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Answers
    {
        /// <summary>
        /// Returns one question's answers with all their text fields. A DBNull in QuestionId or
        /// AnswerId makes Convert.ToInt32 throw, while DBNull text columns become empty strings.
        /// </summary>
        public static DataSet GetByQuestionId(this IAnswers obj, int nQuestionId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["QuestionId"]) == nQuestionId)
                .OrderBy(row => row["OrderNum"])
                .Select(row => new
                {
                    AnswerId = Convert.ToInt32(row["AnswerId"]),
                    AnswerName = Convert.ToString(row["AnswerName"]),
                    AnswerText = Convert.ToString(row["AnswerText"]),
                    AnswerTextRtf = Convert.ToString(row["AnswerTextRtf"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Uses the same filter and order as GetByQuestionId but keeps only id and name.
        /// </summary>
        public static DataSet GetForListView(this IAnswers obj, int nQuestionId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["QuestionId"]) == nQuestionId)
                .OrderBy(row => row["OrderNum"])
                .Select(row => new
                {
                    AnswerId = Convert.ToInt32(row["AnswerId"]),
                    AnswerName = Convert.ToString(row["AnswerName"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Each answer is paired with the CCCROSAnswers rows that have the same AnswerId and whose
        /// CChiefComplaintID equals nCChiefComplaintID, because anonymous keys compare all their
        /// properties by value. Answers with no such row get a null partner and an empty Comment,
        /// and two matching link rows list an answer twice. The QuestionId filter runs after the
        /// join, and AnswerType is always an empty string.
        /// </summary>
        public static DataSet GetForCCCROSAnswersListViewSelect(this IAnswers obj, int nQuestionId, int nCChiefComplaintID)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .GroupJoin(
                    DataAccessCacheObject.GetCacheDataRows(obj.Client.CCCROSAnswers),
                    row => new { AnswerId = Convert.ToInt32(row["AnswerId"]), CChiefComplaintID = nCChiefComplaintID },
                    CCCROSAnswers => new { AnswerId = Convert.ToInt32(CCCROSAnswers["AnswerId"]), CChiefComplaintID = Convert.ToInt32(CCCROSAnswers["CChiefComplaintID"]) },
                    (row, CCCAnswers) => new { row, CCCAnswers })
                .SelectMany(a => a.CCCAnswers.DefaultIfEmpty(), (a, Answer) => new { a, Answer })
                .Where(a => Convert.ToInt32(a.a.row["QuestionId"]) == nQuestionId)
                .OrderBy(a => a.a.row["OrderNum"])
                .Select(a => new
                {
                    AnswerId = Convert.ToInt32(a.a.row["AnswerId"]),
                    AnswerType = "",
                    AnswerName = Convert.ToString(a.a.row["AnswerName"]),
                    Comment = a.Answer != null ? Convert.ToString(a.Answer["Comment"]) : ""
                })
                .ToDataSet();
        }
            
        /// <summary>
        /// Works like the ROS method above, except that the comments come from the CCCHPIAnswers
        /// cache.
        /// </summary>
        public static DataSet GetForCCCHPIAnswersListViewSelect(this IAnswers obj, int nQuestionId, int nCChiefComplaintID)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .GroupJoin(
                    DataAccessCacheObject.GetCacheDataRows(obj.Client.CCCHPIAnswers),
                    row => new { AnswerId = Convert.ToInt32(row["AnswerId"]), CChiefComplaintID = nCChiefComplaintID },
                    CCCHPIAnswers => new { AnswerId = Convert.ToInt32(CCCHPIAnswers["AnswerId"]), CChiefComplaintID = Convert.ToInt32(CCCHPIAnswers["CChiefComplaintID"]) },
                    (row, CCCAnswers) => new { row, CCCAnswers })
                .SelectMany(a => a.CCCAnswers.DefaultIfEmpty(), (a, Answer) => new { a, Answer })
                .Where(a => Convert.ToInt32(a.a.row["QuestionId"]) == nQuestionId)
                .OrderBy(a => a.a.row["OrderNum"])
                .Select(a => new
                {
                    AnswerId = Convert.ToInt32(a.a.row["AnswerId"]),
                    AnswerType = "",
                    AnswerName = Convert.ToString(a.a.row["AnswerName"]),
                    Comment = a.Answer != null ? Convert.ToString(a.Answer["Comment"]) : ""
                })
                .ToDataSet();
        }
        public static DataRow GetById(this IAnswers obj, int id)
        {
            var cacheTable = DataAccessCacheObject.GetCacheDataTable(obj);
            if (cacheTable != null && cacheTable.Rows.Count > 0)
            {
                // Rows.Find searches on the table's primary key and returns null when no row has
                // that key. The count check returns null for an empty table without searching.
                return cacheTable.Rows.Find(id);
            }
            return null;
        }
    }
}
