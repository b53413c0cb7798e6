/*
 * Builds and records prescription requests. It gathers practice, prescriber, location and patient
 * data from other Client services, trims it to fixed widths and validates it, then hands it to
 * Client.Prescribe to register the prescriber location and produce a request script. It then
 * writes an RxOrderXmlRequests row and uploads the script to a storage slot keyed by that row's
 * Id. InsertPrescriptionScript and the refill-response method drive this path through the private
 * Get* builders, and Insert must run before GetXmlContentStorageId because the slot depends on the
 * new Id. UpdatePrescriptionScript later marks the row answered and stores the response and any
 * error text, while a separate group finds, reads and blanks text held directly in the row's
 * XmlContent, ResponseText and ErrorText columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Data;
using System.Web;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using MySql.Data.Common;
using JaltaLio.Tracing;
using JaltaLio.Cryptography;
using JaltaLio.Log;


namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Summary description for RXOrderXmlRequests.
	/// </summary>
	public class RXOrderXmlRequests : DataAccessObject, IRXOrderXmlRequests
	{
		/// <summary>
		/// Passes the table, key column and Id, the XmlContentStorageId column, a storage folder
		/// path, encrypted: true and an xml extension to the shared storage helper; Upload writes
		/// the request script to the id it returns. The two methods below differ only in column,
		/// folder and extension.
		/// </summary>
		public int GetXmlContentStorageId(int Id)
		{
			return Client.Storage.GetStorageIdBy("RxOrderXmlRequests", "Id", Id, "XmlContentStorageId", "RxOrderXmlRequests/XmlContent", encrypted: true, fileExtension: "xml");
		}

		public int GetResponseTextStorageId(int Id)
		{
			return Client.Storage.GetStorageIdBy("RxOrderXmlRequests", "Id", Id, "ResponseTextStorageId", "RxOrderXmlRequests/ResponseText", encrypted: true, fileExtension: "htm");
		}

		public int GetErrorTextStorageId(int Id)
		{
			return Client.Storage.GetStorageIdBy("RxOrderXmlRequests", "Id", Id, "ErrorTextStorageId", "RxOrderXmlRequests/ErrorText", encrypted: true, fileExtension: "txt");
		}

		/// <summary xml:lang="en">
		/// This method Insert prescription script record.	
		/// </summary>
		public int Insert(int PatientId, int ProviderId, int ServiceFacilityId, int Type, string strMembershipUserName)
		{
			// CreateDate comes from the database's NOW(), not the application clock.
			// ResponseReceived and ErrorReceived are not set here; Update fills them once a
			// response arrives.
			string strQuery = "INSERT INTO RxOrderXmlRequests(CreateDate, PatientId, ProviderId, ServiceFacilityId, MembershipUserName, Type) VALUES (NOW(), ?PatientId, ?ProviderId, ?ServiceFacilityId, ?MembershipUserName, ?Type)";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?PatientId", PatientId);
			parameters.Add("?ProviderId", ProviderId);
			parameters.Add("?ServiceFacilityId", ServiceFacilityId);
			parameters.Add("?MembershipUserName", strMembershipUserName);
			parameters.Add("?Type", Type);
			// InsertPrescriptionScript and InsertRefillResponseNewCropScript treat the value
			// returned here as the new row's Id and key its storage with it.
			return Client.Execute(strQuery, parameters);
		}

		/// <summary xml:lang="en">
		/// This method insert prescription script.	
		/// </summary>
		public DataRow InsertPrescriptionScript(int nProviderId, int nLocationId, int nPatientId)
		{
			// Any failure in the flow, including the throws from GetPractice, GetPrescriber,
			// GetStaffUser and GetLocation, surfaces as one exception prefixed "Insert
			// prescription process failed"; only the inner message is carried over.
			try
			{
				String strScript = "";
				int nRxOrderXmlRequestId = 0;
				bool bErrorReceived = false;
				string strErrorText = "";
				bool bWarningReceived = false;
				string strWarningText = "";
				bool bIsPatientInformationValid = true;

				StringBuilder sbNotValidMessage = new StringBuilder();

				// - If provider require supervising, we need supervising provider to send prescription to prescribe service
				int nPrescriberProviderIdToSent = 0;
				bool bRequireSupervising = Client.ProviderCredentials.GetRequireSupervising(nProviderId); // - if true and provider has supervising provider then
				bool bSupervisingRequired = Client.Providers.GetSupervisingProviderRequiredById(nProviderId); // - else send provider id 
				int nSupervisingProviderIdToSent = Client.ProviderCredentials.GetSupervisingIdByProviderId(nProviderId);		
				int nMidLevelProviderIdToSent = 0;
				int nStaffUserIdToSent = 0;
				// Example: with both flags true and GetSupervisingIdByProviderId returning 7 for
				// provider 3, the prescriber slot is 0, supervising is 7 and mid-level is 3. If
				// either flag is false, the prescriber slot is 3 and the other two are 0.
				if (bRequireSupervising && bSupervisingRequired)
				{
					nPrescriberProviderIdToSent = 0;
					nMidLevelProviderIdToSent = nProviderId;
				}
				else
				{
					nPrescriberProviderIdToSent = nProviderId;
					nSupervisingProviderIdToSent = 0;
					nMidLevelProviderIdToSent = 0;
				}
				// A staff user is sent only when the logged-in user does not map to nProviderId;
				// otherwise the staff slot stays 0 and GetStaffUser returns null.
				if( nProviderId != Client.Providers.GetIdByUserId(Client.LoggedUserId) )
				{
					nStaffUserIdToSent = Client.LoggedUserId;
				}

				// These builders run before patient validation, so missing practice, provider or
				// location data throws even when the patient data is also incomplete.
				// GetPrescriber returns null for an id of 0, so each slot zeroed above yields a
				// null object.
				Practice practice = GetPractice();
				Prescriber prescriberProvider = GetPrescriber(nPrescriberProviderIdToSent);
				Prescriber supervisingProvider = GetPrescriber(nSupervisingProviderIdToSent);
				Prescriber midLevelProvider = GetPrescriber(nMidLevelProviderIdToSent);
				StaffUser staffUser = GetStaffUser(nStaffUserIdToSent);
				Location location = GetLocation(nLocationId);
				// Passing false makes patient problems collect in sbNotValidMessage instead of
				// throwing. A non-empty message skips registration, script building and storage,
				// and the method returns IsPatientInformationValid false with the text in
				// ShowPatientInformationAlert.
				Patient patient = GetPatient(nPatientId, ref sbNotValidMessage, false);

				if( !string.IsNullOrEmpty(sbNotValidMessage.ToString()) )
				{
					bIsPatientInformationValid = false;
				}
				else
				{
					PatientAllergy[] allergies = GetPatientAllergies(nPatientId);
					PatientFreeTextAllergy[] freeTextAllergies = GetPatientFreeTextAllergies(nPatientId);
					PatientMedication[] medications = GetPatientMedications(nPatientId);
					string strPatientPharmacyNCPDP = GetPatientPharmacyNCPDP(nPatientId);
					
					
					
					// The practice address is pushed to the prescribe service before the
					// prescriber location is registered.
					Client.Prescribe.UpdatePractice(practice.Address,
						practice.Apt,
						practice.City,
						practice.State,
						practice.Zip,
						practice.Zip4,
						practice.Country,
						practice.Phone,
						practice.Fax);

					// Each object becomes a DataTable under the name given here. The supervising,
					// mid-level and staff tables are built from null objects when that slot was
					// not chosen above.
					DataSet dsRegisterPrescriberLocationParams = new DataSet();
					DataTable dtPrescriberProvider = Client.Prescribe.ClassToDataTable(prescriberProvider, "LicensedPrescriber");
					dsRegisterPrescriberLocationParams.Tables.Add(dtPrescriberProvider);
					DataTable dtSupervisingProvider = Client.Prescribe.ClassToDataTable(supervisingProvider, "SupervisingPrescriber");
					dsRegisterPrescriberLocationParams.Tables.Add(dtSupervisingProvider);
					DataTable dtMidLevelProvider = Client.Prescribe.ClassToDataTable(midLevelProvider, "MidLevelPrescriber");
					dsRegisterPrescriberLocationParams.Tables.Add(dtMidLevelProvider);
					DataTable dtStaffUser = Client.Prescribe.ClassToDataTable(staffUser, "StaffUser");
					dsRegisterPrescriberLocationParams.Tables.Add(dtStaffUser);
					DataTable dtLocation = Client.Prescribe.ClassToDataTable(location, "Location");
					dsRegisterPrescriberLocationParams.Tables.Add(dtLocation);
					DataRow drRegisterPrescriberLocationResult = Client.Prescribe.RegisterPrescriberLocation(dsRegisterPrescriberLocationParams, true);

					// A registration error stops the flow with ErrorReceived set, and no row is
					// inserted and nothing is uploaded. A warning is recorded, but the script is
					// still built.
					if (!Convert.ToBoolean(drRegisterPrescriberLocationResult["Error"]))
					{
						if (Convert.ToBoolean(drRegisterPrescriberLocationResult["Warning"]))
						{
							bWarningReceived = true;
							// The first placeholder is always the literal "Warning", so only the
							// second one carries the service's message text.
							strWarningText = string.Format(
								"RegisterPrescriberLocation warning: {0}\nMessage: {1}",
								"Warning",
								Convert.ToString(drRegisterPrescriberLocationResult["WarningMessage"]));
						}

						DataSet dsNewPrescriptionNewCropScriptParams = new DataSet();
						DataTable dtPatient = Client.Prescribe.ClassToDataTable(patient, "Patient");
						dsNewPrescriptionNewCropScriptParams.Tables.Add(dtPatient);
						DataTable dtPatientAllergies = Client.Prescribe.ClassCollectionToDataTable<PatientAllergy>(allergies, "PatientAllergies");
						dsNewPrescriptionNewCropScriptParams.Tables.Add(dtPatientAllergies);
						DataTable dtPatientFreeTextAllergies = Client.Prescribe.ClassCollectionToDataTable<PatientFreeTextAllergy>(freeTextAllergies, "PatientFreeTextAllergies");
						dsNewPrescriptionNewCropScriptParams.Tables.Add(dtPatientFreeTextAllergies);
						DataTable dtPatientMedications = Client.Prescribe.ClassCollectionToDataTable<PatientMedication>(medications, "PatientMedications");
						dsNewPrescriptionNewCropScriptParams.Tables.Add(dtPatientMedications);

						// strPatientPharmacyNCPDP is empty when the patient has neither a pharmacy
						// GUID nor a positive pharmacy id on file.
						strScript = Client.Prescribe.GetNewPrescriptionNewCropScript(nPrescriberProviderIdToSent, nSupervisingProviderIdToSent, nMidLevelProviderIdToSent, nLocationId, nStaffUserIdToSent, dsNewPrescriptionNewCropScriptParams, strPatientPharmacyNCPDP);

					}
					else
					{
						strErrorText = "RegisterPrescriberLocation call failed (runPrescriptionNewCropScript): " + Convert.ToString(drRegisterPrescriberLocationResult["ErrorMessage"]);
						bErrorReceived = true;
					}

					if (!bErrorReceived)
					{
						// The row is created only after a script was built, and its Id then yields
						// the storage slot, so the order Insert, GetXmlContentStorageId, Upload
						// must hold. The row records the original nProviderId and the location as
						// ServiceFacilityId, not the ids chosen for the service.
						nRxOrderXmlRequestId = Insert(nPatientId, nProviderId, nLocationId, (int)RXOrderXmlRequestType.NEW_RX_REQUEST, Client.LoggedPracticeMembershipUserName);
						int StorageId = GetXmlContentStorageId(nRxOrderXmlRequestId);
						// Encoding.ASCII replaces each non-ASCII character with '?', so the stored
						// bytes match the script only for ASCII text.
						byte[] requestBytes = Encoding.ASCII.GetBytes(strScript);
						Client.Storage.Upload(StorageId, requestBytes);
						// A download record stamped with the server time is added for the patient
						// only after the upload.
						Client.PatientPrescriptionDownloads.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime());
					}
				}

				// The anonymous object becomes a single DataRow. On the invalid-patient and
				// registration-error paths, Script is empty and RxOrderXmlRequestId stays 0.
				return new { Script = strScript, 
							 RxOrderXmlRequestId = nRxOrderXmlRequestId, 
							 ErrorReceived = bErrorReceived, 
							 ErrorText = strErrorText,
							 WarningReceived = bWarningReceived, 
							 WarningText = strWarningText,
							 IsPatientInformationValid = bIsPatientInformationValid, 
							 ShowPatientInformationAlert = sbNotValidMessage.ToString() }.ToDataRow();
			
			}
			catch( Exception ex)
			{
				throw new Exception(string.Format("Insert prescription process failed: {0}", ex.Message));
			}
		
		}

		/// <summary xml:lang="en">
		/// This method insert refill response.	
		/// </summary>
		public DataRow InsertRefillResponseNewCropScript(int nProviderId, int nLocationId, int nPatientId, string strRefillRequestGuid)
		{
			// Unlike InsertPrescriptionScript, this method has no try/catch, no location
			// registration and no mid-level or staff slot, so exceptions from the builders reach
			// the caller unchanged.
			String strScript = "";
			int nRxOrderXmlRequestId = 0;

			// - If provider require supervising, we need supervising provider to send prescription to prescribe service
			int nPrescriberProviderIdToSent = 0;			
			int nSupervisingProviderId = Client.ProviderCredentials.GetSupervisingIdByProviderId(nProviderId); // - if has supervising provider then send Supervising provider id, else send provider id		
			int nSupervisingProviderIdToSent = 0;
			StringBuilder sbNotValidMessage = new StringBuilder();
			// Example: provider 3 with supervising id 7 sends 7 as prescriber and 3 as
			// supervising. With no supervising id (0), it sends 3 as prescriber and 0 as
			// supervising.
			if (nSupervisingProviderId > 0)
			{
				nPrescriberProviderIdToSent = nSupervisingProviderId;
				nSupervisingProviderIdToSent = nProviderId;
			}
			else
			{
				nPrescriberProviderIdToSent = nProviderId;			
				nSupervisingProviderIdToSent = 0;
			}


			// patient information validation
			Patient patient = GetPatient(nPatientId, ref sbNotValidMessage, true);
			// prepare patient data
			PatientAllergy[] allergies = GetPatientAllergies(nPatientId);
			PatientFreeTextAllergy[] freeTextAllergies = GetPatientFreeTextAllergies(nPatientId);
			PatientMedication[] medications = GetPatientMedications(nPatientId);

			// GetPatient was called with true, so invalid patient data throws before any script or
			// row exists. The patient, allergy and medication tables are named exactly as in
			// InsertPrescriptionScript.
			DataSet dsRefillResponseNewCropScriptParams = new DataSet();
			DataTable dtPatient = Client.Prescribe.ClassToDataTable(patient, "Patient");
			dsRefillResponseNewCropScriptParams.Tables.Add(dtPatient);
			DataTable dtPatientAllergies = Client.Prescribe.ClassCollectionToDataTable<PatientAllergy>(allergies, "PatientAllergies");
			dsRefillResponseNewCropScriptParams.Tables.Add(dtPatientAllergies);
			DataTable dtPatientFreeTextAllergies = Client.Prescribe.ClassCollectionToDataTable<PatientFreeTextAllergy>(freeTextAllergies, "PatientFreeTextAllergies");
			dsRefillResponseNewCropScriptParams.Tables.Add(dtPatientFreeTextAllergies);
			DataTable dtPatientMedications = Client.Prescribe.ClassCollectionToDataTable<PatientMedication>(medications, "PatientMedications");
			dsRefillResponseNewCropScriptParams.Tables.Add(dtPatientMedications);

			strScript = Client.Prescribe.GetRefillResponseNewCropScript(nPrescriberProviderIdToSent, nSupervisingProviderIdToSent, nLocationId, dsRefillResponseNewCropScriptParams, strRefillRequestGuid);
				
			// Insert runs only after the script call returns, so a failing script call leaves no
			// row. The row's type marks it as a refill response, and the ASCII upload follows the
			// same order as the new-prescription path.
			nRxOrderXmlRequestId = Insert(nPatientId, nProviderId, nLocationId, (int)RXOrderXmlRequestType.RESPOND_TO_REFILL_REQUEST, Client.LoggedPracticeMembershipUserName);

			int StorageId = GetXmlContentStorageId(nRxOrderXmlRequestId);
			byte[] requestBytes = Encoding.ASCII.GetBytes(strScript);
			Client.Storage.Upload(StorageId, requestBytes);

			return new { Script = strScript, 
						 RxOrderXmlRequestId = nRxOrderXmlRequestId}.ToDataRow();
			
		}


		/// <summary xml:lang="en">
		/// This method Updates prescription script record.	
		/// </summary>
		public void Update(int Id, bool ErrorReceived)
		{			
			// ResponseReceived is always set true; only the error flag varies. An Id with no
			// matching row changes nothing.
			string strQuery = "UPDATE RxOrderXmlRequests SET ResponseReceived = ?ResponseReceived, ErrorReceived = ?ErrorReceived WHERE Id = ?Id";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			parameters.Add("?ResponseReceived", true);
			parameters.Add("?ErrorReceived", ErrorReceived);
			Client.Execute(strQuery, parameters);
		}

		/// <summary xml:lang="en">
		/// This method Updates prescription script response.	
		/// </summary>
		public void UpdatePrescriptionScript(int nRxOrderXmlRequestId, string strReponseText, bool bErrorReceived, string strErrorText)
		{
			// These calls go through Client.RXOrderXmlRequests, not this instance. Flags are
			// updated first, then the response text is uploaded to the ResponseText slot. Error
			// text gets its own slot only when bErrorReceived is true, so a successful response
			// stores no error file.
			Client.RXOrderXmlRequests.Update(nRxOrderXmlRequestId, bErrorReceived);

			int StorageId = Client.RXOrderXmlRequests.GetResponseTextStorageId(nRxOrderXmlRequestId);
			byte[] requestBytes = Encoding.ASCII.GetBytes(strReponseText);
			Client.Storage.Upload(StorageId, requestBytes);

			if( bErrorReceived )
			{
				int ErrorRespStorageId = Client.RXOrderXmlRequests.GetErrorTextStorageId(nRxOrderXmlRequestId);
				byte[] errorBytes = Encoding.ASCII.GetBytes(strErrorText);
				Client.Storage.Upload(ErrorRespStorageId, errorBytes);
			}
		}

		/// <summary xml:lang="en">
		/// This method will return all ids with xml content.	
		/// </summary>
		public DataSet GetAllIdsWithXmlContent()
		{
			// A row counts as having content when the column differs from the empty string; in SQL
			// a NULL column fails this comparison, so such rows are not returned. The matching
			// GetXmlContentById and DeleteXmlContentById read and blank the same column.
			string strQuery = "SELECT Id FROM RxOrderXmlRequests WHERE XmlContent != ''";
			return Client.GetDataSet(strQuery);
		}

		/// <summary xml:lang="en">
		/// This method will return all ids with response text.	
		/// </summary>
		public DataSet GetAllIdsWithResponseText()
		{
			string strQuery = "SELECT Id FROM RxOrderXmlRequests WHERE ResponseText != ''";
			return Client.GetDataSet(strQuery);
		}

		/// <summary xml:lang="en">
		/// This method will return all ids with error text.	
		/// </summary>
		public DataSet GetAllIdsWithErrorText()
		{
			string strQuery = "SELECT Id FROM RxOrderXmlRequests WHERE ErrorText != ''";
			return Client.GetDataSet(strQuery);
		}

		/// <summary xml:lang="en">
		/// This method will return xml content by id.	
		/// </summary>
		public byte[] GetXmlContentById(int Id)
		{
			// Reads the column straight from the row, not from storage, and returns the text as
			// ASCII bytes; the two readers below follow the same pattern.
			String strQuery = "SELECT XmlContent FROM RxOrderXmlRequests WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			var Value = Client.GetValue<String>(strQuery, parameters);
			return Encoding.ASCII.GetBytes(Value);
		}

		/// <summary xml:lang="en">
		/// This method will return response text by id.	
		/// </summary>
		public byte[] GetResponseTextById(int Id)
		{
			String strQuery = "SELECT ResponseText FROM RxOrderXmlRequests WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			var Value = Client.GetValue<String>(strQuery, parameters);
			return Encoding.ASCII.GetBytes(Value);
		}

		/// <summary xml:lang="en">
		/// This method will return error text by id.	
		/// </summary>
		public byte[] GetErrorTextById(int Id)
		{
			String strQuery = "SELECT ErrorText FROM RxOrderXmlRequests WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			var Value = Client.GetValue<String>(strQuery, parameters);
			return Encoding.ASCII.GetBytes(Value);
		}

		/// <summary xml:lang="en">
		/// This method delete xml Content by id.	
		/// </summary>
		public void DeleteXmlContentById(int Id)
		{
			// Blanks the column to an empty string, so the row drops out of
			// GetAllIdsWithXmlContent. The row itself and its XmlContentStorageId are left
			// untouched.
			string strQuery = "UPDATE RxOrderXmlRequests SET XmlContent = '' WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			Client.Execute(strQuery, parameters);
		}

		/// <summary xml:lang="en">
		/// This method delete response text by id.	
		/// </summary>
		public void DeleteResponseTextById(int Id)
		{
			string strQuery = "UPDATE RxOrderXmlRequests SET ResponseText = '' WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			Client.Execute(strQuery, parameters);
		}

		/// <summary xml:lang="en">
		/// This method delete error text by id.	
		/// </summary>
		public void DeleteErrorTextById(int Id)
		{
			string strQuery = "UPDATE RxOrderXmlRequests SET ErrorText = '' WHERE Id = ?Id;";
			var parameters = new Dictionary<string, object>();
			parameters.Add("?Id", Id);
			Client.Execute(strQuery, parameters);
		}

		/// <summary>
		/// Builds the practice from the service facility named by PrescribeServiceFacilityId on the
		/// cloud row with id 1; if that row is missing, the facility id stays 0. Apt is always
		/// empty and Country is always US. Each required field is then checked in turn, and the
		/// first empty one throws, so a caller sees one missing field at a time.
		/// </summary>
		private Practice GetPractice()
		{
			Practice practice = null;
			int nPracticeServiceFacilityId = 0;

			DataRow drJaltaLioCloudRow = Client.JaltaLioCloud.GetById(1);
			if (drJaltaLioCloudRow != null)
			{
				nPracticeServiceFacilityId = Convert.ToInt32(drJaltaLioCloudRow["PrescribeServiceFacilityId"]);
			}

			DataRow drServiceFacility = Client.ServiceFacilities.GetById(nPracticeServiceFacilityId);
			if (drServiceFacility != null)
			{
				practice = new Practice();				
				// Example: a 40-character address keeps its first 35 characters; State keeps 2,
				// Zip 5 and Zip4 4.
				practice.Address = getStringWithLength(Convert.ToString(drServiceFacility["address"]), 35);
				practice.Apt = "";
				practice.City = getStringWithLength(Convert.ToString(drServiceFacility["city"]), 35);
				practice.State = getStringWithLength(Convert.ToString(drServiceFacility["state"]), 2);
				practice.Zip = getStringWithLength(Convert.ToString(drServiceFacility["zip"]), 5);
				practice.Zip4 = getStringWithLength(Convert.ToString(drServiceFacility["zip4"]), 4);
				practice.Country = "US";
				practice.Phone = getStringWithLength(Convert.ToString(drServiceFacility["phone"]), 50);
				practice.Fax = getStringWithLength(Convert.ToString(drServiceFacility["fax"]), 50);
			}

			if( practice == null )
			{
				throw new Exception("Prescribe Service Facility is not defined");
			}

			if (string.IsNullOrEmpty(practice.Address))
			{
				throw new Exception("Address is missing");
			}
			if (string.IsNullOrEmpty(practice.City))
			{
				throw new Exception("City is missing");
			}
			if (string.IsNullOrEmpty(practice.State))
			{
				throw new Exception("State is missing");
			}
			if (string.IsNullOrEmpty(practice.Zip))
			{
				throw new Exception("Zip is missing");
			}
			if (string.IsNullOrEmpty(practice.Phone))
			{
				throw new Exception("Phone is missing");
			}
			if (string.IsNullOrEmpty(practice.Fax))
			{
				throw new Exception("Fax is missing");
			}

			// validateState returns an empty string for a state it cannot match, which becomes the
			// exception below.
			practice.State = validateState(nPracticeServiceFacilityId, practice.State);
			if (string.IsNullOrEmpty(practice.State))
			{
				throw new Exception("State is non-valid or non-supported");
			}

			return practice;
		}

		/// <summary>
		/// Returns null for an id of 0 or less, so unused prescriber slots stay empty. A positive
		/// id with no provider row throws an Exception with no message. DeaActive is always true,
		/// Email is the only text field not trimmed, and FreeFormCredentials comes from the
		/// credential record the provider row points to.
		/// </summary>
		private Prescriber GetPrescriber(int providerId)
		{
			Prescriber prescriber = null;

			if (providerId > 0)
			{
				int nProviderCredentialId = 0;
				DataRow drProvider = Client.Providers.GetById(providerId);
				if (drProvider != null)
				{
					prescriber = new Prescriber();

					prescriber.JaltaLioId = Convert.ToInt32(drProvider["providerid"]);
					prescriber.LastName = getStringWithLength(Convert.ToString(drProvider["lastname"]), 35);
					prescriber.FirstName = getStringWithLength(Convert.ToString(drProvider["firstname"]), 35);
					prescriber.Middle = getStringWithLength(Convert.ToString(drProvider["middle"]), 35);
					prescriber.DeaActive= true;
					prescriber.NpiNumber = getStringWithLength(Convert.ToString(drProvider["npi"]), 35);
					prescriber.LicenseNumber = getStringWithLength(Convert.ToString(drProvider["license"]), 35);
					prescriber.Email = Convert.ToString(drProvider["email"]);
					prescriber.DeaNumber = getStringWithLength(Convert.ToString(drProvider["dea"]), 30);
					nProviderCredentialId = Convert.ToInt32(drProvider["ProviderCredentialId"]);
					prescriber.FreeFormCredentials = Client.ProviderCredentials.GetInitialsById(nProviderCredentialId);
				}

				if (prescriber == null )
				{
					throw new Exception();
				}
			}

			return prescriber;
		}

		/// <summary>
		/// Follows the same pattern as GetPrescriber: an id of 0 or less gives null, and an unknown
		/// positive id throws. A found user must have both names non-empty after trimming to 35
		/// characters.
		/// </summary>
		private StaffUser GetStaffUser(int userId)
		{
			StaffUser staffUser = null;

			if (userId > 0)
			{
				DataRow drStaffUser = Client.Users.GetById(userId);
				if (drStaffUser != null)
				{
					staffUser = new StaffUser();

					staffUser.JaltaLioId = Convert.ToInt32(drStaffUser["userid"]);
					staffUser.LastName = getStringWithLength(Convert.ToString(drStaffUser["lastname"]), 35);
					staffUser.FirstName = getStringWithLength(Convert.ToString(drStaffUser["firstname"]), 35);

				}

				if (staffUser == null)
				{
					throw new Exception();
				}

				if (string.IsNullOrEmpty(staffUser.LastName))
				{
					throw new Exception("Last Name is missing");
				}

				if (string.IsNullOrEmpty(staffUser.FirstName))
				{
					throw new Exception("First Name is missing");
				}
			}

			return staffUser;
		}

		/// <summary>
		/// Unlike GetPrescriber, there is no guard for id 0, so any id without a facility row
		/// throws. Fields are trimmed as in GetPractice, but a name of up to 50 characters is also
		/// required, and every checked field must be non-empty before the state lookup.
		/// </summary>
		private Location GetLocation(int facilityId)
		{
			Location location = null;

			DataRow drServiceFacility = Client.ServiceFacilities.GetById(facilityId);
			if (drServiceFacility != null)
			{
				 location = new Location();
						
						location.JaltaLioId = Convert.ToInt32(drServiceFacility["servicefacilityid"]);
						location.Name = getStringWithLength(Convert.ToString(drServiceFacility["name"]), 50);
						location.Address = getStringWithLength(Convert.ToString(drServiceFacility["address"]), 35);
						location.City = getStringWithLength(Convert.ToString(drServiceFacility["city"]), 35);
						location.State = getStringWithLength(Convert.ToString(drServiceFacility["state"]), 2);
						location.Zip = getStringWithLength(Convert.ToString(drServiceFacility["zip"]), 5);
						location.Zip4 = getStringWithLength(Convert.ToString(drServiceFacility["zip4"]), 4);
						location.Country = "US";
						location.Phone = getStringWithLength(Convert.ToString(drServiceFacility["phone"]), 50);
						location.Fax = getStringWithLength(Convert.ToString(drServiceFacility["fax"]), 50);
			}

			if (location == null)
			{
				throw new Exception();
			}

			if (string.IsNullOrEmpty(location.Name))
			{
				throw new Exception("Name is missing");
			}
			if (string.IsNullOrEmpty(location.Address))
			{
				throw new Exception("Address is missing");
			}
			if (string.IsNullOrEmpty(location.City))
			{
				throw new Exception("City is missing");
			}
			if (string.IsNullOrEmpty(location.State))
			{
				throw new Exception("State is missing");
			}
			if (string.IsNullOrEmpty(location.Zip))
			{
				throw new Exception("Zip is missing");
			}
			if (string.IsNullOrEmpty(location.Phone))
			{
				throw new Exception("Phone is missing");
			}
			if (string.IsNullOrEmpty(location.Fax))
			{
				throw new Exception("Fax is missing");
			}

			location.State = validateState(facilityId, location.State);
			if (string.IsNullOrEmpty(location.State))
			{
				throw new Exception("State is non-valid or non-supported");
			}

			return location;
		}

		/// <summary>
		/// Builds the patient from several sources and validates it. With bThrowExceptionIfInvalid
		/// false, each problem is appended to sbNotValidMessage as its own line and the caller
		/// decides what to do. If no patient row exists, the method returns null and appends
		/// nothing.
		/// </summary>
		private Patient GetPatient(int patientId, ref StringBuilder sbNotValidMessage, bool bThrowExceptionIfInvalid)
		{
			int patientAge = 0;
			Patient patient = null;
			DataRow drPatient = Client.Patients.GetById(patientId, true);
			if (drPatient != null)
			{
				patient = new Patient();

				patient.JaltaLioId = Convert.ToInt32(drPatient["patientid"]);
				patient.LastName = Convert.ToString(drPatient["lastname"]);
				patient.FirstName = Convert.ToString(drPatient["firstname"]);
				patient.DateOfBirth = Convert.ToDateTime(drPatient["dob"]);
				// Age is measured against server time and drives the under-18 height and weight
				// rule below.
				patientAge = getPatientAge(Client.JaltaLioClock.GetServerDateTime(), patient.DateOfBirth);
			}

			if (patient != null)
			{
				DataRow drPersonalInfo = Client.PatientPersonalInfo.GetFieldsForRxOrderByPatientId(patientId);
				if (drPersonalInfo != null)
				{
					patient.Middle = getStringWithLength(Convert.ToString(drPersonalInfo["middleinitial"]), 35);
					patient.PatientNumber = Convert.ToString(drPersonalInfo["patientnumber"]);
					patient.Gender = Convert.ToString(drPersonalInfo["sex"]);
					// An email that fails Email.IsValidEmail is left unset rather than reported as
					// a problem.
					if (Email.IsValidEmail(Convert.ToString(drPersonalInfo["email"])))
					{
						patient.Email = Convert.ToString(drPersonalInfo["email"]);
					}
				}	
		
				DataRow drPresentAddress = Client.PatientPresentAddress.GetByPatientId(patientId, false);
				if (drPresentAddress != null)
				{
					patient.Address = getStringWithLength(Convert.ToString(drPresentAddress["address"]), 35);
					patient.Apt = getStringWithLength(Convert.ToString(drPresentAddress["apt"]), 35);
					patient.City = getStringWithLength(Convert.ToString(drPresentAddress["city"]), 35);
					patient.State = getStringWithLength(Convert.ToString(drPresentAddress["state"]), 2);
					// Zip and Country are not trimmed here, unlike the practice and location zips.
					patient.Zip = Convert.ToString(drPresentAddress["zip"]);
					patient.Zip4 = getStringWithLength(Convert.ToString(drPresentAddress["zip4"]), 4);
					patient.Country = Convert.ToString(drPresentAddress["country"]);				
					patient.HomePhone = getStringWithLength(Convert.ToString(drPresentAddress["homephone"]), 80);
					patient.CellPhone = getStringWithLength(Convert.ToString(drPresentAddress["cell"]), 80);
				}	

				string workPhone = Client.PatientEmployerAddress.GetPhoneByPatientId(patientId);
				patient.WorkPhone = getStringWithLength(workPhone, 80);

				// An empty country defaults to "United States" before validateCountry maps the
				// name to a two-letter code.
				if (patient.Country == "")
				{
					patient.Country = "United States";
				}

				DataSet dsForVitalSigns = Client.ClinicalVitalSigns.GetByPatientId(patientId);
				// Only the first row of the first table is used. Height and weight count only when
				// above zero and are labelled inches and lbs.
				if (dsForVitalSigns != null && dsForVitalSigns.Tables.Count > 0 && dsForVitalSigns.Tables[0].Rows.Count > 0)
				{
					DataRow drForVitalSigns = dsForVitalSigns.Tables[0].Rows[0];
					if (drForVitalSigns != null)
					{
						int height = Convert.ToInt32(drForVitalSigns["height"]);
						int weight = Convert.ToInt32(drForVitalSigns["Weight"]);

						if (height > 0)
						{
							patient.Height = height.ToString();
							patient.HeightUnits = "inches";
						}
						if (weight > 0)
						{
							patient.Weight = weight.ToString();
							patient.WeightUnits = "lbs.";
						}
					}
				}
			}

			if( patient != null )
			{
				if (string.IsNullOrEmpty(patient.LastName))
				{
					sbNotValidMessage.AppendLine("- Patient last name is missing.");
				}
				if (string.IsNullOrEmpty(patient.FirstName))
				{
					sbNotValidMessage.AppendLine("- Patient first name is missing.");
				}
				if (string.IsNullOrEmpty(patient.Address))
				{
					sbNotValidMessage.AppendLine("- Patient address is missing.");
				}
				if (string.IsNullOrEmpty(patient.City))
				{
					sbNotValidMessage.AppendLine("- Patient city is missing.");
				}
				if (string.IsNullOrEmpty(patient.State))
				{
					sbNotValidMessage.AppendLine("- Patient state is missing.");
				}
				if (string.IsNullOrEmpty(patient.Zip))
				{
					sbNotValidMessage.AppendLine("- Patient zip is missing.");
				}
				if (string.IsNullOrEmpty(patient.Country))
				{
					sbNotValidMessage.AppendLine("- Patient country is missing.");
				}
				// Both validators run even when the field was already reported missing, so an
				// empty state produces both a missing line and a non-valid line. validateCountry
				// throws for a name with no code, whatever bThrowExceptionIfInvalid is.
				patient.State = validateState(patientId, patient.State);
				patient.Country = validateCountry(patientId, patient.Country);
				if (string.IsNullOrEmpty(patient.State))
				{
					sbNotValidMessage.AppendLine("- Patient state is non-valid or non-supported.");
				}
				if (string.IsNullOrEmpty(patient.Country))
				{
					sbNotValidMessage.AppendLine("- Patient country is non-valid or non-supported.");
				}

				// Example: a patient aged 12 with a height but no weight gets only the weight
				// line, and one with neither gets the combined line. Patients aged 18 or over skip
				// this block.
				if (patientAge < 18)
				{
					if (string.IsNullOrEmpty(patient.Height) && string.IsNullOrEmpty(patient.Weight))
					{
						sbNotValidMessage.AppendLine("- Patient Height and Weight is required for this patient due to their age. Please chart a height and weight in vital signs and try again.");
					}
					else if (string.IsNullOrEmpty(patient.Height))
					{
						sbNotValidMessage.AppendLine("- Patient Height is required for this patient due to their age. Please chart a height in vital signs and try again.");
					}
					else if (string.IsNullOrEmpty(patient.Weight))
					{
						sbNotValidMessage.AppendLine("- Patient Weight is required for this patient due to their age. Please chart a weight in vital signs and try again.");
					}
				}

				// With true, all collected lines become one exception message; the refill path
				// relies on this to stop before inserting a row.
				if( bThrowExceptionIfInvalid && !string.IsNullOrEmpty(sbNotValidMessage.ToString()) )
				{
					throw new Exception(sbNotValidMessage.ToString());
				}

				
			}

			return patient;
		}

		/// <summary>
		/// Drug-coded allergies come from the allergy query called with true, and free-text ones in
		/// the method below come from the same query with false. An id of 0 or less, or an empty
		/// result, gives an empty array, never null.
		/// </summary>
		private PatientAllergy[] GetPatientAllergies(int patientId)
		{
			List<PatientAllergy> allergiesList = new List<PatientAllergy>();
			if (patientId > 0)
			{
				// entered by drug search...
				DataSet dsPatientAllergies = Client.ClinicalAllergies.GetByPatientIdForNewPrescription(patientId, true);
				if( dsPatientAllergies != null && dsPatientAllergies.Tables.Count > 0 )
				{
					foreach( DataRow drAllergy in dsPatientAllergies.Tables[0].Rows )
					{
						PatientAllergy allergy = new PatientAllergy();
						allergy.AllergyId = Convert.ToInt32(drAllergy["compositeallergyid"]);
						allergy.Severity = Convert.ToString(drAllergy["severity"]);
						allergy.Comment = Convert.ToString(drAllergy["comments"]);
						allergy.DBTypeId = Convert.ToString(drAllergy["drugdbtypeid"]);
						allergiesList.Add(allergy);
					}
				}				
			}

			return allergiesList.ToArray();
		}

		private PatientFreeTextAllergy[] GetPatientFreeTextAllergies(int patientId)
		{
			List<PatientFreeTextAllergy> allergiesList = new List<PatientFreeTextAllergy>();
			if (patientId > 0)
			{
				// entered by free text...
				DataSet dsPatientAllergies = Client.ClinicalAllergies.GetByPatientIdForNewPrescription(patientId, false);
				if (dsPatientAllergies != null && dsPatientAllergies.Tables.Count > 0)
				{
					foreach (DataRow drAllergy in dsPatientAllergies.Tables[0].Rows)
					{
						PatientFreeTextAllergy allergy = new PatientFreeTextAllergy();
						allergy.JaltaLioId = Convert.ToInt32(drAllergy["callergyid"]);
						allergy.Allergy = Convert.ToString(drAllergy["allergy"]);
						allergy.Severity = Convert.ToString(drAllergy["severity"]);
						allergy.Comment = Convert.ToString(drAllergy["comments"]);
						allergiesList.Add(allergy);
					}
				}

			}

			return allergiesList.ToArray();
		}

		private PatientMedication[] GetPatientMedications(int patientId)
		{
			List<PatientMedication> medicationsList = new List<PatientMedication>();
			if (patientId > 0)
			{
				DataSet dsPatientMedications = Client.ClinicalMedications.GetByPatientIdForNewPrescription(patientId);
				if (dsPatientMedications != null && dsPatientMedications.Tables.Count > 0)
				{
					foreach (DataRow drMedication in dsPatientMedications.Tables[0].Rows)
					{
						PatientMedication medication = new PatientMedication();
						
						medication.PrescriptionGuid = Convert.ToString(drMedication["PrescriptionGuid"]);
						medication.JaltaLioId = Convert.ToInt32(drMedication["cmedicationid"]);
						medication.PrescribedDate = Convert.ToDateTime(drMedication["EntryDate"]);
						medication.PrescriberName = Convert.ToString(drMedication["prescriber"]);
						medication.Dispense = Convert.ToString(drMedication["dispense"]);
						// Falls back to Instructions when AdditionalInstructions is empty.
						medication.AdditionalInstructions = string.IsNullOrEmpty(Convert.ToString(drMedication["AdditionalInstructions"])) ? Convert.ToString(drMedication["Instructions"]) : Convert.ToString(drMedication["AdditionalInstructions"]);
						medication.RefillCount = 0;
						medication.DrugId = Convert.ToInt32(drMedication["drugid"]);
						medication.DrugName = Convert.ToString(drMedication["medname"]);
						medication.DBTypeId = Convert.ToString(drMedication["drugdbtypeid"]);

						// int.TryParse leaves refills at 0 for empty or non-numeric text,
						// replacing the RefillCount set above.
						int refills = 0;
						int.TryParse(Convert.ToString(drMedication["refills"]), out refills);
						medication.RefillCount = refills;
						medicationsList.Add(medication);
					}
				}

			}

			return medicationsList.ToArray();
		}

		/// <summary>
		/// The pharmacy GUID takes precedence over the numeric pharmacy id. With a GUID, the NCPDP
		/// value comes from the prescribe service's pharmacy list and is empty if not found,
		/// without falling back to the id. Otherwise a positive id is looked up in Pharmacies; with
		/// neither, the result is empty.
		/// </summary>
		private string GetPatientPharmacyNCPDP(int patientId)
		{
			int nPharmacyId = 0;
			string strPharmacyGuid = "";
			string strNCPDP = "";

			DataRow drPersonalInfo = Client.PatientPersonalInfo.GetFieldsForRxOrderByPatientId(patientId);
			if (drPersonalInfo != null)
			{
				nPharmacyId = Convert.ToInt32(drPersonalInfo["pharmacy"]);
				strPharmacyGuid = Convert.ToString(drPersonalInfo["pharmacyguid"]);
			}
			if (strPharmacyGuid.Length > 0)
			{
				DataRow drPharmacy = Client.PharmaciesFromPrescribeService.GetByPharmacyGuid(strPharmacyGuid);
				if (drPharmacy != null)
				{
					strNCPDP = drPharmacy["Pharmacy_NCPDP"].ToString();
				}

			}
			else if (nPharmacyId > 0)
			{
				strNCPDP = Client.Pharmacies.GetNCPDPIDById(nPharmacyId);
			}

			return strNCPDP;
		}

		/// <summary>
		/// Cuts the string to at most length characters and returns shorter strings unchanged; for
		/// example, "Michigan" with length 2 gives "Mi".
		/// </summary>
		private string getStringWithLength(string str, int length)
		{
			if (str.Length > length)
			{
				str = str.Substring(0, length);
			}
			return str;
		}

		/// <summary>
		/// Accepts a state when it matches initials in the state list, or when it is a name the
		/// list can map to initials. In both cases the value is returned as given, not converted.
		/// Empty input or no match gives an empty string, which callers treat as non-valid.
		/// </summary>
		private string validateState(int nRecordId, string state)
		{
			if (state.Length > 0)
			{
				// check state initials is exists or not in states listing
				var stateRecord = Client.States.GetByInitials(state);
				if (stateRecord != null)						
                {
					return state;
				}

				// check state has name like MI, or Michigan is exists or not in states listing
				var stateInitials = Client.States.GetInitialsByName(state);
				if (stateInitials.Length > 0)
				{
					return state;
				}
			}

			return "";
		}


		/// <summary>
		/// Looks up the ISO 3166 alpha-2 code for the country name, throws when none is found, and
		/// keeps only US, CA or MX. Example: a lookup giving "US" returns "US", while one giving
		/// "FR" returns an empty string, which GetPatient reports as non-supported. Empty input
		/// returns an empty string without a lookup.
		/// </summary>
		private string validateCountry(int nRecordId, string country)
		{
			
			if (country.Length > 0)
			{
				// check country iso-3166-alpha-2 is exists or not in countries listing
				var iso3166Alpha2 = Client.Countries.GetIso3166Alpha2ByName(country);
				if (string.IsNullOrEmpty(iso3166Alpha2))
				{
					throw new Exception("Country '" + country + "' is not valid");
				}
				if (iso3166Alpha2.Length > 0)
				{
					country = iso3166Alpha2;
				}

				if(country == "US" || country == "CA" || country == "MX")             		
				{
					return country;
				}

			}

			return "";
		}

		/// <summary>
		/// Example: if the year difference is 10 but this year's birthday is still ahead, the DOB
		/// is later than today moved back 10 years, so the age becomes 9. A DOB in the current or a
		/// later year gives 0.
		/// </summary>
		private int getPatientAge(DateTime dtToday, DateTime dtDOB)
		{
			// Calculate the age.
			int patientAge = dtToday.Year - dtDOB.Year;

			// Go back to the year the person was born in case of a leap year
			if (patientAge <= 0)
			{
				patientAge = 0;
			}
			else if (dtDOB > dtToday.AddYears(-patientAge))
			{
				patientAge--;
			}

			return patientAge;
		}
    }

}
