/*
 * Connects the logged-in practice to its Booker account and turns Booker's JSON results into
 * ADO.NET tables. Each public call first reads the practice's stored access token from
 * booker.Practices, passes it to Client.BookerService, and copies the returned items into
 * DataTables or DataSets. Appointment and customer results go through the mapping methods. These
 * read fields by path with fallback defaults, can shift times out of Eastern time depending on a
 * config switch, and then flatten the typed lists into tables by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using static System.Convert;
using static System.Configuration.ConfigurationManager;

namespace JaltaLio.DataAccess.Database
{
	public class Booker : DataAccessObject, IBooker
	{
		#region IBooker Implementation

		/// <summary>
		/// Takes two lookups: the practice ID for the logged-in membership user name, then that
		/// practice's BookerId. Both queries skip rows marked disabled.
		/// </summary>
		public string GetClientId()
		{
			var practiceId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
			const string sql = @"SELECT BookerId FROM booker.Practices WHERE PracticeId = ?practiceId AND disabled = 0";
			return Client.GetValue<string>(sql, new Dictionary<string, object>
			{
				{"?practiceId", practiceId}
			}, null, true);
		}

		public DataTable GetLocations()
		{
			// The two columns are filled by position in Rows.Add, so the order of the values below
			// must match the order of the columns added here.
			var data = new DataTable();
			data.Columns.Add(new DataColumn("ID", typeof(int)));
			data.Columns.Add(new DataColumn("BusinessName", typeof(string)));

			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Get Locations from booker.com
			foreach (dynamic it in Client.BookerService.GetLocations(accessToken))
				data.Rows.Add(
					it.ID.ToObject<int>() ?? 0,
					it.BusinessName.ToObject<string>() ?? ""
				);

			return data;
		}

		public DataTable GetEmployees(int locationId)
		{
			// The columns are ID, FirstName and LastName, filled by position from each employee
			// Booker returns for the given location.
			var data = new DataTable();
			data.Columns.Add(new DataColumn("ID", typeof(int)));
			data.Columns.Add(new DataColumn("FirstName", typeof(string)));
			data.Columns.Add(new DataColumn("LastName", typeof(string)));

			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Get Employees from booker.com
			foreach (dynamic it in Client.BookerService.GetEmployees(locationId, accessToken))
				data.Rows.Add(
					it.ID.ToObject<int>() ?? 0,
					it.FirstName.ToObject<string>() ?? "",
					it.LastName.ToObject<string>() ?? ""
				);

			return data;
		}

		public DataTable GetTreatments(int locationId)
		{
			// Category and subcategory names are read from nested objects on each treatment, so
			// the result holds one flat row per treatment.
			var data = new DataTable();
			data.Columns.Add(new DataColumn("ID", typeof(int)));
			data.Columns.Add(new DataColumn("CategoryName", typeof(string)));
			data.Columns.Add(new DataColumn("SubCategoryName", typeof(string)));
			data.Columns.Add(new DataColumn("Name", typeof(string)));

			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Get Treatments from booker.com
			foreach (dynamic it in Client.BookerService.GetTreatments(locationId, accessToken))
				data.Rows.Add(
					it.ID.ToObject<int>() ?? 0,
					it.Category.Name.ToObject<string>() ?? "",
					it.SubCategory.Name.ToObject<string>() ?? "",
					it.Name.ToObject<string>() ?? ""
				);

			return data;
		}

		/// <summary>
		/// The Booker call gets the date range and paging values unchanged. Its result is a DataSet
		/// with an Appointments table and a Customers table.
		/// </summary>
		public DataSet GetAppointmentsDate(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize)
		{
			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Call Get Appointments from booker.com
			JArray appointments = Client.BookerService.GetAppointmentsDate(locationId, fromDate, toDate, pageNumber, pageSize, accessToken);

			// function call to convert from booker.com's appointments to JaltaLio appointments
			return GetDataSetFromBookerAppointments(appointments);
		}

		/// <summary>
		/// Same as GetAppointmentsDate except for the Booker call it makes; the result goes through
		/// the same conversion and so has the same two tables.
		/// </summary>
		public DataSet GetAppointmentsModified(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize)
		{
			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Call Get Appointments from booker.com
			JArray appointments = Client.BookerService.GetAppointmentsModified(locationId, fromDate, toDate, pageNumber, pageSize, accessToken);

			// function call to convert from booker.com's appointments to JaltaLio appointments
			return GetDataSetFromBookerAppointments(appointments);
		}

		/// <summary>
		/// Returns a DataSet holding only a Customers table, built from the array Booker returns
		/// for the given range and page.
		/// </summary>
		public DataSet GetCustomersCreated(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize)
		{
			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Call Get Customers from booker.com
			JArray customers = Client.BookerService.GetCustomersCreated(locationId, fromDate, toDate, pageNumber, pageSize, accessToken);

			// function call to convert from booker.com's customers to JaltaLio customers
			return GetDataSetFromBookerCustomers(customers);
		}

		/// <summary>
		/// Same as GetCustomersCreated except for the Booker call it makes; the result goes through
		/// the same conversion.
		/// </summary>
		public DataSet GetCustomersModified(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize)
		{
			// Get Bokker access token from JaltaLio database
			var accessToken = getAccessToken();

			// Call Get Customers from booker.com
			JArray customers = Client.BookerService.GetCustomersModified(locationId, fromDate, toDate, pageNumber, pageSize, accessToken);

			// function call to convert from booker.com's customers to JaltaLio customers
			return GetDataSetFromBookerCustomers(customers);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Builds two parallel lists, one appointment and one customer per array element. Each
		/// customer row carries its appointment's ID as the link between the tables, so a customer
		/// with three appointments gives three customer rows.
		/// </summary>
		private DataSet GetDataSetFromBookerAppointments(JArray appointments)
		{
			var dataSet = new DataSet();
			var mAppointments = new List<Appointment>();
			var mCustomers = new List<Customer>();

			foreach (JObject it in appointments)
			{
				mAppointments.Add(MapAppointment(it));
				// If the element has no Customer property, GetValue("Customer") returns null and
				// MapCustomer falls back to every default, giving a row with only AppointmentId
				// set.
				mCustomers.Add(MapCustomer(GetValue<int>(it, 0, "ID"), it.GetValue("Customer")));
			}

			var dtAppointments = this.createDataTable(mAppointments);
			var dtCustomers = this.createDataTable(mCustomers);

			dataSet.AddDataTables(dtAppointments, "Appointments");
			dataSet.AddDataTables(dtCustomers, "Customers");

			return dataSet;
		}

		private DataSet GetDataSetFromBookerCustomers(JArray customers)
		{
			var dataSet = new DataSet();
			var cust = new List<Customer>();

			foreach (JObject it in customers)
			{
				// These customers have no appointment, so AppointmentId is 0. Each element is
				// expected to wrap its data in a Customer property; without one, the row holds
				// only defaults.
				cust.Add(MapCustomer(0, it.GetValue("Customer")));
			}

			var dtCustomers = this.createDataTable(cust);

			dataSet.AddDataTables(dtCustomers, "Customers");

			return dataSet;
		}

		/// <summary>
		/// Any call that needs the practice ID runs this query first; rows with disabled set are
		/// never matched.
		/// </summary>
		private int getPracticeIdByMembershipUserName(string membershipUserName)
		{
			const string sql = @"SELECT practiceId FROM booker.Practices WHERE MembershipUserName = ?membershipUserName AND disabled = 0";
			return Client.GetValue<int>(sql, new Dictionary<string, object>
			{
				{"?membershipUserName", membershipUserName}
			}, null, true);
		}

		/// <summary>
		/// Makes two round trips per call, so each public Booker method costs two queries before
		/// any remote request.
		/// </summary>
		private string getAccessToken()
		{
			// Get PractinceID from JaltaLio database
			var practiceId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

			const string sql = @"SELECT AccessToken FROM booker.Practices WHERE PracticeId = ?practiceId AND disabled = 0";
			return Client.GetValue<string>(sql, new Dictionary<string, object>
			{
				{"?practiceId", practiceId}
			}, null, true);
		}

		/// <summary>
		/// Fields that are missing or JSON null take the listed defaults. Start and end fall back
		/// to the current time, and that fallback still passes through ConvertFromEasternTime, so
		/// it can be shifted as if it were Eastern.
		/// </summary>
		private Appointment MapAppointment(JObject mAppointment)
		{
			try
			{
				return new Appointment
				{
					Id = GetValue<int>(mAppointment, 0, "ID"),
					StartDateTime = ConvertFromEasternTime(GetValue<DateTime>(mAppointment, DateTime.Now, "StartDateTime")),
					EndDateTime = ConvertFromEasternTime(GetValue<DateTime>(mAppointment, DateTime.Now, "EndDateTime")),
					TreatmentId = GetValue<int>(mAppointment, 0, "TreatmentID"),
					TreatmentName = GetValue<string>(mAppointment, "", "TreatmentName"),
					EmployeeId = GetValue<int>(mAppointment, 0, "EmployeeID"),
					EmployeeFirstName = GetValue<string>(mAppointment, "", "EmployeeFirstName"),
					EmployeeLastName = GetValue<string>(mAppointment, "", "EmployeeLastName"),
					Notes = GetValue<string>(mAppointment, "", "Notes"),
					Confirmable = GetValue<bool>(mAppointment, true, "Confirmable"),
					DateCheckIn = ConvertFromEasternTime(GetValue<DateTime>(mAppointment, new DateTime(1900, 1, 1), "DateCheckIn")),
					IsCheckout = GetValue<bool>(mAppointment, false, "IsCheckout"),
					IsOrderPaidOrClosed = GetValue<bool>(mAppointment, false, "IsOrderPaidOrClosed"),
					IsCancelled = GetValue<bool>(mAppointment, false, "IsCancelled"),
					IsNoShow = GetValue<bool>(mAppointment, false, "IsNoShow"),
					Status = GetValue<string>(mAppointment, "", "Status", "Name"),
					IsOrderClosed = GetValue<bool>(mAppointment, false, "IsOrderClosed")
				};
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Nested fields are read by path. For example, Country reads Address, then Country, then
		/// Name, and yields an empty string if any step is missing.
		/// </summary>
		private Customer MapCustomer(int AppointmentId, JToken mCustomer)
		{
			try
			{
				return new Customer
				{
					Id = GetValue<int>(mCustomer, 0, "ID"),
					AppointmentId = AppointmentId,
					FirstName = GetValue<string>(mCustomer, "", "FirstName"),
					LastName = GetValue<string>(mCustomer, "", "LastName"),
					DateOfBirth = ConvertFromEasternTime(GetValue<DateTime>(mCustomer, new DateTime(1900, 1, 1), "DateOfBirth")),
					Gender = GetValue<string>(mCustomer, "", "Gender", "Name"),
					Street1 = GetValue<string>(mCustomer, "", "Address", "Street1"),
					Street2 = GetValue<string>(mCustomer, "", "Address", "Street2"),
					City = GetValue<string>(mCustomer, "", "Address", "City"),
					State = GetValue<string>(mCustomer, "", "Address", "State"),
					Zip = GetValue<string>(mCustomer, "", "Address", "Zip"),
					Country = GetValue<string>(mCustomer, "", "Address", "Country", "Name"),
					CellPhone = GetValue<string>(mCustomer, "", "CellPhone"),
					HomePhone = GetValue<string>(mCustomer, "", "HomePhone"),
					WorkPhone = GetValue<string>(mCustomer, "", "WorkPhone"),
					WorkPhoneExt = GetValue<string>(mCustomer, "", "WorkPhoneExt"),
					Email = GetValue<string>(mCustomer, "", "Email"),
					PreferredCommunicationMethod = GetValue<string>(mCustomer, "", "PreferredCommunicationMethod", "Name"),
					Occupation = GetValue<string>(mCustomer, "", "Occupation"),
					IsActive = GetValue<bool>(mCustomer, true, "IsActive"),
					AllowReceiveEmails = GetValue<bool>(mCustomer, false, "AllowReceiveEmails"),
					AllowReceiveSMS = GetValue<bool>(mCustomer, false, "AllowReceiveSMS")
				};
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Walks the path one name at a time by recursing on the rest of the array. For the path
		/// "Status","Name", it finds Status in the object, then calls itself with ["Name"] on that
		/// child and converts the leaf with ToObject&lt;T&gt;. Several cases return the default: a
		/// null token, an empty token, a token that is not a JSON object, a missing key, or a JSON
		/// null leaf.
		/// </summary>
		private T GetValue<T>(JToken token, T defaultValue, params string[] path)
		{
			if (token != null && token.HasValues && path.Length > 0)
			{
				var jObject = token as JObject;
				if (jObject != null)
				{
					JToken trytoken = null;
					if (jObject.TryGetValue(path[0], out trytoken))
					{
						if (path.Length > 1)
						{
							return GetValue(trytoken, defaultValue, path.Skip(1).Take(path.Length - 1).ToArray());
						}
						else
						{
							if (trytoken.Type != JTokenType.Null)
							{
								// ToObject can throw if the JSON value can't be converted to T,
								// for example text in an int field; only missing or null values
								// get the default.
								return trytoken.ToObject<T>();
							}
						}
					}
				}
			}

			return defaultValue;
		}

		private DateTime ConvertFromEasternTime(DateTime dateTime)
		{
			// The setting is read on every conversion. A missing key yields a null string, which
			// Convert.ToBoolean treats as false; any text other than true or false throws.
			var isConvert = Convert.ToBoolean(AppSettings["Booker.ConvertFromEasternTime"]);
			var result = dateTime;

			if (isConvert)
			{
				// The input is taken as Eastern time regardless of its Kind and converted to
				// machine local time.
				var tst = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
				// For example, 09:00 Eastern on a machine set to UTC becomes 14:00, or 13:00
				// during daylight saving time.
				result = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), tst, TimeZoneInfo.Local);
			}

			return result;
		}

		/// <summary>
		/// Column order follows GetProperties, and each row is built in that same order, so value i
		/// always lands in column i. Nullable property types become columns of their underlying
		/// type, because DataColumn does not take Nullable&lt;T&gt;.
		/// </summary>
		private DataTable createDataTable<T>(IEnumerable<T> list)
		{
			PropertyInfo[] info = typeof(T).GetProperties();

			var dt = new DataTable();
			foreach (var mInfo in info)
			{
				dt.Columns.Add(new DataColumn(mInfo.Name, Nullable.GetUnderlyingType(mInfo.PropertyType) ?? mInfo.PropertyType));
			}

			foreach (var o in list)
			{
				object[] row = new object[info.Length];
				for (int i = 0; i < info.Length; i++)
				{
					row[i] = info[i].GetValue(o);
				}
				dt.Rows.Add(row);
			}

			return dt;
		}
		#endregion
	}
}
