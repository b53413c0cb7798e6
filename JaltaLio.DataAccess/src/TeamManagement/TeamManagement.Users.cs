/*
 * Shapes for listing, reading, creating and editing users, plus paged lists of providers,
 * resources and commission categories. The paged wrappers put Page, PageSize, TotalPages and
 * TotalRecords around a List of rows; GetUsersDto adds separate active and inactive counts. Create
 * and edit each come as an input class and a result class, and every list property starts null
 * unless set.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.TeamManagement
{
	public class GetUsersDto
	{
		public List<GetUsersRecordDto> Records { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		/// <summary>
		/// TotalRecordsActive and TotalRecordsInactive sit beside TotalRecords. This class does not
		/// check that the two add up to it.
		/// </summary>
		public int TotalRecordsActive { get; set; }
		public int TotalRecordsInactive { get; set; }
		public int TotalRecords { get; set; }
	}

	/// <summary>
	/// A list row holding only identity, name, the active flag and a photo URL. The fuller contact
	/// fields live on GetUserDto.
	/// </summary>
	public class GetUsersRecordDto
	{
		public int UserId { get; set; }
		public string UserName { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public bool Active { get; set; }
		public string PhotoUrl { get; set; }
	}

	public class GetUserDto
	{
		public int UserId { get; set; }
		public string UserName { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public string Title { get; set; }
		public string Email { get; set; }
		public bool Active { get; set; }
		/// <summary>
		/// LastLogin is nullable, so a missing value is null rather than the DateTime.MinValue that
		/// non-nullable dates fall back to.
		/// </summary>
		public DateTime? LastLogin { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Zip4 { get; set; }
		public string WorkPhone { get; set; }
		public string CellPhone { get; set; }
		public string Fax { get; set; }
		/// <summary>
		/// ProviderId is a plain int, so an unset value reads as 0.
		/// </summary>
		public int ProviderId { get; set; }
		public string PhotoUrl { get; set; }
	}

	/// <summary>
	/// Takes only the user name, email and names. CreateUserDto returns those same four with a
	/// UserId added.
	/// </summary>
	public class CreateUserInputDto
	{
		public string UserName { get; set; }
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}

	public class CreateUserDto
	{
		public int UserId { get; set; }
		public string UserName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
	}

	/// <summary>
	/// Carries UserId, ProviderId and the editable name and contact fields, but no UserName or
	/// Active flag.
	/// </summary>
	public class EditUserInputDto
	{
		public int UserId { get; set; }
		public int ProviderId { get; set; }
		public string Email { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public string CellPhone { get; set; }
		public string Title { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Zip4 { get; set; }
		public string WorkPhone { get; set; }
		public string Fax { get; set; }
	}

	/// <summary>
	/// Holds exactly the fields of EditUserInputDto in a different order, so a result can be
	/// compared to its input field by field.
	/// </summary>
	public class EditUserDto
	{
		public int UserId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Title { get; set; }
		public string Email { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Zip4 { get; set; }
		public string WorkPhone { get; set; }
		public string CellPhone { get; set; }
		public string Fax { get; set; }
		public int ProviderId { get; set; }
	}

	public class GetProvidersDto
	{
		public List<GetProvidersRecordDto> Records { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
	}

	/// <summary>
	/// Each row links a ProviderId to a UserId and UserName, with its own Active flag.
	/// </summary>
	public class GetProvidersRecordDto
	{
		public int ProviderId { get; set; }
		public string Provider { get; set; }
		public bool Active { get; set; }
		public int UserId { get; set; }
		public string UserName { get; set; }
	}

	public class GetResourcesDto
	{
		public List<GetResourcesRecordDto> Records { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
	}

	/// <summary>
	/// Follows the same paging shape as the other wrappers, but names its list Categories instead
	/// of Records.
	/// </summary>
	public class GetCommissionDto
	{
		public List<GetCommissionCategoryDto> Categories { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int TotalRecords { get; set; }
	}
}
