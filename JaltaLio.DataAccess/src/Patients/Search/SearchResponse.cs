/*
 * One page of patient search results with paging counts. Each record carries identity, contact and
 * photo fields.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Patients.Search
{
	public class SearchResponse
	{
		public List<SearchPatient> Records { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int RecordsCount { get; set; }
		public int TotalRecords { get; set; }
	}

	/// <summary>
	/// Photo is a string, unlike the byte arrays in MergeTagsData, and DOB reads DateTime.MinValue
	/// when unset.
	/// </summary>
	public class SearchPatient
	{
		public int PatientId { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public DateTime DOB { get; set; }
		public string Email { get; set; }
		public string PatientNumber { get; set; }
		public string Gender { get; set; }
		public string MobilePhone { get; set; }
		public string Photo { get; set; }
	}
}
