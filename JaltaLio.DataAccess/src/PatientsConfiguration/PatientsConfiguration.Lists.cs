/*
 * Paged list wrappers and create inputs for the social history, family history, medical history
 * and referral source settings. Each Get...sDto wrapper pairs Page, PageSize, TotalPages and
 * TotalRecords with an IEnumerable of records.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.PatientsConfiguration
{
	public class GetSocialHistoryQuestionsDto
	{
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
		/// <summary>
		/// Records is an IEnumerable that starts null unless set. A lazily produced sequence
		/// repeats its work each time it is enumerated.
		/// </summary>
		public IEnumerable<GetSocialHistoryQuestionDto> Records { get; set; }
	}

	public class GetFamilyHistoryProblemsDto
	{
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
		public IEnumerable<GetFamilyHistoryProblemDto> Records { get; set; }
	}

	/// <summary>
	/// The family and medical history create inputs have identical fields but are separate types,
	/// so neither can stand in for the other.
	/// </summary>
	public class CreateFamilyHistoryProblemInputDto
	{
		public string Problem { get; set; }
		public bool Disabled { get; set; }
		public bool SyncMyJaltaLio { get; set; }
	}

	public class GetMedicalHistoryProblemsDto
	{
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
		public IEnumerable<GetMedicalHistoryProblemDto> Records { get; set; }
	}

	public class CreateMedicalHistoryProblemInputDto
	{
		public string Problem { get; set; }
		public bool Disabled { get; set; }
		public bool SyncMyJaltaLio { get; set; }
	}

	public class GetReferralSourcesDto
	{
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
		public IEnumerable<GetReferralSourceDto> Records { get; set; }
	}

	/// <summary>
	/// This is the list row for a referral source. Type is a display string here, while
	/// CreateReferralSourceInputDto takes a numeric TypeId instead.
	/// </summary>
	public class GetReferralSourceDto
	{
		public int Id { get; set; }
		public string Source { get; set; }
		public string Type { get; set; }
		public bool Disabled { get; set; }
	}

	public class CreateReferralSourceInputDto
	{
		public string Source { get; set; }
		public int TypeId { get; set; }
		public bool Disabled { get; set; }
		/// <summary>
		/// Items is a List that starts null, so a producer must create it before adding entries.
		/// </summary>
		public List<ReferralSourceItemInputDto> Items { get; set; }
	}

	/// <summary>
	/// Adds Items to the fields of GetReferralSourceDto.
	/// </summary>
	public class ReferralSourceDto
	{
		public int Id { get; set; }
		public string Source { get; set; }
		public string Type { get; set; }
		public IEnumerable<ReferralSourceItemDto> Items { get; set; }
		public bool Disabled { get; set; }
	}
}
