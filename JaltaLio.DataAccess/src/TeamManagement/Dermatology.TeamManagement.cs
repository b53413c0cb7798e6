/*
 * Defines request and result shapes for commission and resource operations. Requests carry
 * PracticeMembershipUserName and PracticeUser rather than a User property. Most default these to
 * "", but InsertResourceInputDto and DeleteResourceInputDto leave them null until set.
 */
namespace JaltaLio.DataAccess.TeamManagement
{
    using System;

    public class CopyCommissionInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int UserId { get; set; }
        /// <summary>
        /// TargetUserIds has no initializer, so it is null until set, while UserId beside it is a
        /// single int.
        /// </summary>
        public int[] TargetUserIds { get; set; }
    }

    public class GetCommissionHistoryInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int UserId { get; set; }
    }

    public class GetCommissionHistoryDto
    {
        public DateTime StartDate { get; set; }
        /// <summary>
        /// EndDate is nullable while StartDate is not, so an entry can have a start with no end.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }

    public class GetResourcesInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        /// <summary>
        /// Filter is null by default, unlike the two user fields above it, and Page and PageSize
        /// are nullable ints.
        /// </summary>
        public string Filter { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }

    public class GetResourcesRecordDto
    {
        public int ResourceId { get; set; }
        public string Resource { get; set; } = "";
        public bool Active { get; set; }
    }

    public class GetResourceInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int UserId { get; set; }
    }

    /// <summary>
    /// Carries user, provider and resource ids side by side with the resource name and active flag.
    /// </summary>
    public class GetResourceDto
    {
        public int UserId { get; set; }
        public int ProviderId { get; set; }
        public int ResourceId { get; set; }
        public string Resource { get; set; } = "";
        public bool Active { get; set; }
    }

    public class InsertResourceInputDto
    {
        public string PracticeMembershipUserName { get; set; }

        public string PracticeUser { get; set; }

        public int UserId { get; set; }

        public string Resource { get; set; }
    }

    public class DeleteResourceInputDto
    {
        public string PracticeMembershipUserName { get; set; }

        public string PracticeUser { get; set; }

        public int UserId { get; set; }
    }

    /// <summary>
    /// Selects by Id rather than by UserId, unlike GetResourceInputDto.
    /// </summary>
    public class GetResourceByIdInputDto
    {
        public string PracticeMembershipUserName { get; set; } = "";
        public string PracticeUser { get; set; } = "";
        public int Id { get; set; }
    }
}
