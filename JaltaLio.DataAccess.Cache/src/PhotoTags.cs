/*
 * Extension methods over the cached photo tag rows that build list-view and combo-box DataSets and
 * look up tags by id or type. Two methods also read other caches through obj.Client. The combo box
 * merges in photo procedures, and the clinical-document list filters by the tag names already
 * attached to that document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
	public static class PhotoTags {
		public static DataSet GetForListView(this IPhotoTags obj) {
			return (from row in obj.GetCacheDataRows().OrderBy(row => row["Name"])
					select new {
						phototagid = Convert.ToInt32(row["phototagid"]),
						name = Convert.ToString(row["name"]),
						description = Convert.ToString(row["description"]),
						type = (Convert.ToInt32(row["type"])==0?"User Defined":
							(Convert.ToInt32(row["type"]) == 1 ? "Consent" :
							(Convert.ToInt32(row["type"]) == 2 ? "System" :
							(Convert.ToInt32(row["type"]) == 3 ? "User Selected" : "")))),
						disabled = Convert.ToBoolean(row["disabled"]),
					}).ToDataSet();
		}

		public static DataSet GetForListViewByTags(this IPhotoTags obj, int[] tags, bool bAvailable) {
			// With bAvailable true, this returns enabled type 0 tags that are not in tags, plus
			// every tag that is in tags whatever its state. With bAvailable false, it returns only
			// the tags in the array. For example, with tags {3} and bAvailable true, enabled type
			// 0 tag 5 is kept, disabled tag 3 is kept, and enabled type 1 tag 8 is dropped.
			return (from row in obj.GetCacheDataRows().Where(row => (!Convert.ToBoolean(row["disabled"]) && Convert.ToInt32(row["type"]) == 0 && bAvailable) ? (Array.IndexOf(tags, Convert.ToInt32(row["phototagid"])) < 0) : (Array.IndexOf(tags, Convert.ToInt32(row["phototagid"])) >= 0)).OrderBy(row => row["Name"])
					select new {
						Id = Convert.ToInt32(row["phototagid"]),
						Name = Convert.ToString(row["name"]),
					}).ToDataSet();
		}

		public static DataSet GetForComboBox(this IPhotoTags obj) {
			var tags = (from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToInt32(row["type"]) == 0).OrderBy(row => row["Name"])
				select new {
					Id = Convert.ToInt32(row["phototagid"]),
					Name = Convert.ToString(row["name"]),
				});

			// Procedure ids are negated, so procedure 4 becomes -4 while tag 4 stays 4.
			var procedures = (from row in obj.Client.PhotoProcedures.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Name"])
				select new {
					Id = (Convert.ToInt32(row["PhotoProcedureId"])) * -1,
					Name = Convert.ToString(row["Name"]),
				});

			// Union drops entries that are equal in both Id and Name, and the merged list is
			// sorted by Name again.
			return (from row in tags.Union(procedures).OrderBy(o => o.Name)
				select new {
					Id = row.Id,
					Name = row.Name
				}).ToDataSet();
		}

		public static DataRow GetById(this IPhotoTags obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				return table.Rows.Find(id);
			}

			return null;
		}

		public static DataSet GetByType(this IPhotoTags obj, int nType = 0) {
			return (from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["Type"]) == nType)
					select new {
						Id = Convert.ToInt32(row["phototagid"]),
						Name = Convert.ToString(row["Name"]),
						Disabled = Convert.ToBoolean(row["Disabled"])
					}).ToDataSet();
		}

		public static DataSet GetForListViewByClinicalDocumentId(this IPhotoTags obj, int nClinicalDocumentId, bool bAvailable) {
			var listTags = new List<string>();
			// With no document id the list stays empty. Then bAvailable true returns all enabled
			// type 0 tags, and bAvailable false returns none.
			if (nClinicalDocumentId > 0) {
				listTags = obj.Client.ClinicalDocumentTags.GetTagByClinicalDocumentId(nClinicalDocumentId);
			}
			
			// Tags are matched to the document by exact name, not by id.
			return (from row in obj.GetCacheDataRows().Where(row => (!Convert.ToBoolean(row["disabled"]) && Convert.ToInt32(row["type"]) == 0 && (bAvailable? !listTags.Contains(Convert.ToString(row["name"])) : listTags.Contains(Convert.ToString(row["name"]))))).OrderBy(row => row["name"])
					select new {
						Id = Convert.ToInt32(row["phototagid"]),
						Name = Convert.ToString(row["name"]),
					}).ToDataSet();
		}
	}
}
