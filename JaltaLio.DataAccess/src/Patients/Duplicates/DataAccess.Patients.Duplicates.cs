/*
 * Request and response shapes for a paged lookup of patients by last name, first name and date of
 * birth.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Patients.Duplicates
{
	public class DuplicatesRequest
	{
		public int Page { get; set; }
		public int PageSize { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public DateTime DOB { get; set; }
	}

	/// <summary>
	/// Records starts null unless set. Page, PageSize and TotalPages describe paging, while
	/// RecordsCount and TotalRecords are set independently, and nothing here keeps them consistent.
	/// </summary>
	public class DuplicatesResponse
	{
		public List<DuplicatesPatient> Records { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int RecordsCount { get; set; }
		public int TotalRecords { get; set; }
	}

	/// <summary>
	/// Age is stored as its own int beside DOB, and nothing here keeps the two consistent. Deleted
	/// defaults to false.
	/// </summary>
	public class DuplicatesPatient
	{
		public int PatientId { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public DateTime DOB { get; set; }
		public bool Deleted { get; set; }
		public DateTime CreatedDate { get; set; }
		public int Age { get; set; }
		public string Photo { get; set; }
	}
}
