/*
 * Data transfer shapes for team management: listing and reading users, activating and inactivating
 * them, reading, inserting, editing and deleting providers, listing provider credentials, and
 * inserting and reading commissions. Inputs name the practice through PracticeMembershipUserName
 * plus a User or PracticeUser value. The read inputs default these to empty strings, while the
 * activate, inactivate, insert, edit, delete and commission inputs leave them null until set.
 * Output types default their strings to empty, and nullable input members let a caller leave a
 * filter, page or date unset.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.TeamManagement
{
    /// <summary>
    /// Filter, FilterEmail and FilterUsername have no default, so each one is null unless the
    /// caller sets it.
    /// </summary>
    public class GetUsersInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public string Filter { get; set; }
        public string FilterEmail { get; set; }
        public string FilterUsername { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        /// <summary>
        /// These three nullable flags each have three states: true, false or not given.
        /// </summary>
        public bool? IncludeInactive { get; set; }
        public bool? IncludeActive { get; set; }
        public bool? IncludeCommission { get; set; }
        /// <summary>
        /// Null when not set; nothing here makes it an empty array.
        /// </summary>
        public int[] ExcludeId { get; set; }
    }

    /// <summary>
    /// Names the caller the same way GetUsersInputDto does and picks one user by UserId, which is 0
    /// when not set.
    /// </summary>
    public class GetUserInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string User { get; set; } = "";
        public int UserId { get; set; }
    }

    public class ActivateUserInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
    }

    public class InactivateUserInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
    }

    /// <summary>
    /// Uses PracticeUser where the user inputs above use User; Page and PageSize stay null when
    /// omitted.
    /// </summary>
    public class GetProvidersInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public string Filter { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }

    public class GetProviderInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int UserId { get; set; }
    }

    /// <summary>
    /// Looks up by ProviderId, while GetProviderInputDto looks up by UserId; both ids default to 0.
    /// </summary>
    public class GetProviderByIdInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int ProviderId { get; set; }
    }

    /// <summary>
    /// Keeps a primary and a secondary State, DEA and License as separate strings. Active and
    /// ActiveResource are independent flags, and ProviderId, CredentialId and ResourceId are
    /// independent ids.
    /// </summary>
    public class GetProviderDto
    {
        public int UserId { get; set; }
        public int ProviderId { get; set; }
        public string Provider { get; set; } = "";
        public bool Active { get; set; }
        public string Gender { get; set; } = "";
        public string NPI { get; set; } = "";
        public string State { get; set; } = "";
        public string DEA { get; set; } = "";
        public string License { get; set; } = "";
        public string SecondaryState { get; set; } = "";
        public string SecondaryDEA { get; set; } = "";
        public string SecondaryLicense { get; set; } = "";
        public int CredentialId { get; set; }
        public int ResourceId { get; set; }
        public bool ActiveResource { get; set; }
    }

    /// <summary>
    /// Repeats every member of GetProviderDto and adds address and phone fields; AddressState is a
    /// separate member from State, so the two can differ.
    /// </summary>
    public class GetProviderDetailsDto
    {
        public int UserId { get; set; }
        public int ProviderId { get; set; }
        public string Provider { get; set; } = "";
        public bool Active { get; set; }
        public string Gender { get; set; } = "";
        public string NPI { get; set; } = "";
        public string State { get; set; } = "";
        public string DEA { get; set; } = "";
        public string License { get; set; } = "";
        public string SecondaryState { get; set; } = "";
        public string SecondaryDEA { get; set; } = "";
        public string SecondaryLicense { get; set; } = "";
        public int CredentialId { get; set; }
        public int ResourceId { get; set; }
        public bool ActiveResource { get; set; }
        public string Address { get; set; } = "";
        public string City { get; set; } = "";
        public string AddressState { get; set; } = "";
        public string Zip { get; set; } = "";
        public string Zip4 { get; set; } = "";
        public string WorkPhone { get; set; } = "";
        public string CellPhone { get; set; } = "";
        public string Fax { get; set; } = "";
    }

    /// <summary>
    /// Carries only the owning UserId and the Provider string; the other provider fields are not
    /// part of an insert.
    /// </summary>
    public class InsertProviderInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
        public string Provider { get; set; }
    }

    /// <summary>
    /// Has the same provider members as GetProviderDto, plus the two practice identifiers, which,
    /// unlike the provider strings, have no empty-string default.
    /// </summary>
    public class EditProviderInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
        public int ProviderId { get; set; }
        public string Provider { get; set; } = "";
        public bool Active { get; set; }
        public string Gender { get; set; } = "";
        public string NPI { get; set; } = "";
        public string State { get; set; } = "";
        public string DEA { get; set; } = "";
        public string License { get; set; } = "";
        public string SecondaryState { get; set; } = "";
        public string SecondaryDEA { get; set; } = "";
        public string SecondaryLicense { get; set; } = "";
        public int CredentialId { get; set; }
        public int ResourceId { get; set; }
        public bool ActiveResource { get; set; }
    }

    /// <summary>
    /// Identifies the provider only through UserId; there is no ProviderId member.
    /// </summary>
    public class DeleteProviderInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
    }

    public class GetProviderCredentialsInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
    }

    /// <summary>
    /// Records starts as an empty list, so a result with no credentials enumerates as empty rather
    /// than null.
    /// </summary>
    public class GetProviderCredentialsDto
    {
        public List<GetProviderCredentialRecordDto> Records { get; set; } = new List<GetProviderCredentialRecordDto>();
    }

    /// <summary>
    /// CanPrescribe, RequireSupervising and IsSupervising are independent booleans that default to
    /// false.
    /// </summary>
    public class GetProviderCredentialRecordDto
    {
        public int ProviderCredentialId { get; set; }
        public string Initials { get; set; } = "";
        public string Description { get; set; } = "";
        public bool CanPrescribe { get; set; }
        public bool RequireSupervising { get; set; }
        public bool IsSupervising { get; set; }
    }

    /// <summary>
    /// Procedures and Products are null unless set. Percentage and Flat are both nullable, so a
    /// caller can supply either one, both or neither; Category, CostType and CommissionType are
    /// free strings.
    /// </summary>
    public class InsertCommissionInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
        public string Category { get; set; }
        public List<int> Procedures { get; set; }
        public List<int> Products { get; set; }
        public string CostType { get; set; }
        public double? Percentage { get; set; }
        public double? Flat { get; set; }
        public string CommissionType { get; set; }
    }

    /// <summary>
    /// Items has no initializer, unlike Records in GetProviderCredentialsDto, so it is null until
    /// assigned.
    /// </summary>
    public class GetCommissionCategoryDto
    {
        public string Name { get; set; } = "";
        public List<GetCommissionItemDto> Items { get; set; }
    }

    /// <summary>
    /// Seller and Provider each hold a Flat and Percentage pair and are null unless assigned.
    /// </summary>
    public class GetCommissionItemDto
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string CostType { get; set; } = "";
        public GetCommissionTypeDto Seller { get; set; }
        public GetCommissionTypeDto Provider { get; set; }
    }

    public class GetCommissionTypeDto
    {
        public double? Flat { get; set; }
        public double? Percentage { get; set; }
    }

    /// <summary>
    /// Filter, IncludeEmpty, Page, PageSize and DateStart are optional; the nullable types tell an
    /// unset value apart from false, zero or a real date.
    /// </summary>
    public class GetCommissionInputDto
    {
        public string PracticeMembershipUserName { get; set; }
        public string PracticeUser { get; set; }
        public int UserId { get; set; }
        public string Category { get; set; }
        public string Filter { get; set; }
        public bool? IncludeEmpty { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public DateTime? DateStart { get; set; }
    }
}
