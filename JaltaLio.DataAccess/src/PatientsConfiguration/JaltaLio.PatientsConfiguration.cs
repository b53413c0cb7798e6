/*
 * Defines request and result shapes for patient configuration lists: social history questions with
 * responses, family and medical history problems, referral sources with items, and counts of
 * these. Top-level requests carry the practice membership user name and user. List requests add an
 * optional page, page size and include-disabled flag, plus a sort column and order. Some string
 * and collection properties start as "" or an empty list while others start as null, so callers
 * cannot assume non-null.
 */
namespace JaltaLio.DataAccess.PatientsConfiguration
{
    using System.Collections.Generic;

    /// <summary>
    /// Each Include flag is a plain bool, so it is false unless set.
    /// </summary>
    public class ConfigurationCountsInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public bool IncludeSocialHistoryCount { get; set; }
        public bool IncludeFamilyHistoryCount { get; set; }
        public bool IncludeMedicalHistoryCount { get; set; }
        public bool IncludeReferralSourcesCount { get; set; }
    }

    /// <summary>
    /// Each count is int?, so it can be null, a state distinct from 0. The four counts match the
    /// four Include flags of ConfigurationCountsInputDto by name.
    /// </summary>
    public class ConfigurationCountsDto
    {
        public int? SocialHistoryCount { get; set; }
        public int? FamilyHistoryCount { get; set; }
        public int? MedicalHistoryCount { get; set; }
        public int? ReferralSourcesCount { get; set; }
    }

    /// <summary>
    /// Page, PageSize and IncludeDisabled are nullable, so unset they are null rather than 0 or
    /// false. SortColumn and Order start as "".
    /// </summary>
    public class GetSocialHistoryQuestionsInputDto
    {
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? IncludeDisabled { get; set; }
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public string SortColumn { get; set; } = "";
        public string Order { get; set; } = "";
    }

    public class GetSocialHistoryQuestionInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public int Id { get; set; }
    }

    public class CreateSocialHistoryQuestionInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        /// <summary>
        /// Question has no initializer and is null until set, unlike the two user fields above it.
        /// </summary>
        public string Question { get; set; }
        public bool Disabled { get; set; }
        /// <summary>
        /// Starts as an empty list, so it can be enumerated at once; it is null only if a caller
        /// assigns null.
        /// </summary>
        public List<CreateSocialHistoryResponseInputDto> Responses { get; set; } = new List<CreateSocialHistoryResponseInputDto>();
    }

    public class CreateSocialHistoryResponseInputDto
    {
        /// <summary>
        /// Response has no initializer and is null until set.
        /// </summary>
        public string Response { get; set; }
    }

    public class UpdateSocialHistoryQuestionInputDto
    {
        public int Id { get; set; }
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public string Question { get; set; }
        public bool Disabled { get; set; }
        public List<UpdateSocialHistoryResponseInputDto> Responses { get; set; } = new List<UpdateSocialHistoryResponseInputDto>();
    }

    public class UpdateSocialHistoryResponseInputDto
    {
        /// <summary>
        /// Id is nullable here, unlike SocialHistoryResponseDto.Id, so a response entry can be sent
        /// with no id.
        /// </summary>
        public int? Id { get; set; }
        public string Response { get; set; }
    }

    public class GetSocialHistoryQuestionDto
    {
        public int Id { get; set; }
        public string Question { get; set; }
        /// <summary>
        /// Responses is one string here, whereas SocialHistoryQuestionDto holds them as a sequence
        /// of SocialHistoryResponseDto.
        /// </summary>
        public string Responses { get; set; }
        public bool Disabled { get; set; }
    }

    public class SocialHistoryQuestionDto
    {
        public int Id { get; set; }
        public string Question { get; set; }
        public bool Disabled { get; set; }
        /// <summary>
        /// Declared as IEnumerable but initialized with a List, so it is empty rather than null by
        /// default.
        /// </summary>
        public IEnumerable<SocialHistoryResponseDto> Responses { get; set; } = new List<SocialHistoryResponseDto>();
    }

    public class SocialHistoryResponseDto
    {
        public int Id { get; set; }
        public string Response { get; set; }
    }

    /// <summary>
    /// Same paging and sorting fields and defaults as GetSocialHistoryQuestionsInputDto, in a
    /// different order.
    /// </summary>
    public class GetFamilyHistoryProblemsInputDto
    {
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? IncludeDisabled { get; set; }
        public string SortColumn { get; set; } = "";
        public string Order { get; set; } = "";
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
    }

    public class GetFamilyHistoryProblemDto
    {
        public int Id { get; set; }
        public string Problem { get; set; } = "";
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
    }

    /// <summary>
    /// Unlike the list requests, the user fields here have no initializer and default to null. The
    /// same holds for the single-item and update requests for medical history and referral sources.
    /// </summary>
    public class GetFamilyHistoryProblemInputDto
    {
        public int Id { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Problem has no initializer, so it is null until set, while the result DTOs start Problem as
    /// "".
    /// </summary>
    public class UpdateFamilyHistoryProblemInputDto
    {
        public int Id { get; set; }
        public string Problem { get; set; }
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Same four properties and defaults as GetFamilyHistoryProblemDto.
    /// </summary>
    public class FamilyHistoryProblemDto
    {
        public int Id { get; set; }
        public string Problem { get; set; } = "";
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
    }

    public class GetMedicalHistoryProblemsInputDto
    {
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? IncludeDisabled { get; set; }
        public string SortColumn { get; set; } = "";
        public string Order { get; set; } = "";
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
    }

    /// <summary>
    /// Mirrors GetFamilyHistoryProblemDto property for property, including Problem starting as "".
    /// </summary>
    public class GetMedicalHistoryProblemDto
    {
        public int Id { get; set; }
        public string Problem { get; set; } = "";
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
    }

    public class GetMedicalHistoryProblemInputDto
    {
        public int Id { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    public class UpdateMedicalHistoryProblemInputDto
    {
        public int Id { get; set; }
        public string Problem { get; set; }
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    public class MedicalHistoryProblemDto
    {
        public int Id { get; set; }
        public string Problem { get; set; } = "";
        public bool SyncMyJaltaLio { get; set; }
        public bool Disabled { get; set; }
    }

    public class GetReferralSourcesInputDto
    {
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? IncludeDisabled { get; set; }
        public string SortColumn { get; set; } = "";
        public string Order { get; set; } = "";
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
    }

    public class GetReferralSourceInputDto
    {
        public int Id { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    public class ReferralSourceItemInputDto
    {
        /// <summary>
        /// Item starts as "" rather than null.
        /// </summary>
        public string Item { get; set; } = "";
    }

    public class UpdateReferralSourceInputDto
    {
        public int Id { get; set; }
        public string Source { get; set; }
        public int TypeId { get; set; }
        /// <summary>
        /// Items has no initializer, so it is null unless the caller sets it, unlike the Responses
        /// lists of the social history requests.
        /// </summary>
        public List<UpdateReferralSourceItemInputDto> Items { get; set; }
        public bool Disabled { get; set; }
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
    }

    public class UpdateReferralSourceItemInputDto
    {
        /// <summary>
        /// Id is nullable, so an item can be sent without one, as with
        /// UpdateSocialHistoryResponseInputDto.
        /// </summary>
        public int? Id { get; set; }
        public string Item { get; set; }
    }

    public class ReferralSourceItemDto
    {
        public int Id { get; set; }
        public string Item { get; set; } = "";
    }
}
