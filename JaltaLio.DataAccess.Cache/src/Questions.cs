/*
 * Extension methods over the cached question rows of an IQuestions source. One builds a list-view
 * DataSet of a template's questions ordered by OrderNum; the others fetch a row by primary key and
 * read its questiontype, returning 0 when missing.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;


namespace JaltaLio.DataAccess.Cache
{
	public static class Questions
	{
		#region Query Defaults
		/// <summary>
		/// When bCheckBox is true the projection gains an empty FindingText column between
		/// QuestionId and QuestionName; otherwise only those two columns are produced.
		/// </summary>
		public static DataSet GetForListView(this IQuestions obj, int nQuestionTemplateId, bool bCheckBox)
		{
			if(bCheckBox)
				return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["QuestionTemplateId"]) == nQuestionTemplateId).OrderBy(row => row["OrderNum"])
														   select new
														   {
															   QuestionId = Convert.ToInt32(row["questionid"]),
															   FindingText = "",
															   QuestionName = Convert.ToString(row["questionname"])
														   });
			
			return DataAccessCacheExtensions.ToDataSet(from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["QuestionTemplateId"]) == nQuestionTemplateId).OrderBy(row => row["OrderNum"])
													   select new
													   {
														   QuestionId = Convert.ToInt32(row["questionid"]),
														   QuestionName = Convert.ToString(row["questionname"])
													   });
		}

		#endregion

		#region Row Value Queries

		/// <summary>
		/// Find searches the table's primary key; an empty or null cache, or an unknown id, yields
		/// null.
		/// </summary>
		public static DataRow GetById(this IQuestions obj, int id)
		{
			DataTable dtData = obj.GetCacheDataTable();
			
			if(dtData != null && dtData.Rows.Count > 0)
				return dtData.Rows.Find(id);
			
			return null;
		}

		public static int GetTypeById(this IQuestions obj, int id)
		{
			var row = obj.GetById(id);

			if(row != null) return Convert.ToInt32(row["questiontype"]);

			return 0;
		}

		#endregion
	}
}
