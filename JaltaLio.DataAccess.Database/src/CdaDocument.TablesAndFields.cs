/*
 * Builds narrative table content for a CDA document. getBody turns one pipe-delimited record into
 * a table row, and getTable wraps header and body rows into one bordered table. The two care-plan
 * builders emit captioned tables only for sections that have rows. getListItem formats one problem
 * entry, and getProviderIdForAppt maps an appointment to a provider id through the provider's
 * name. The string fields hold patient, appointment, provider and facility values for
 * transition-of-care output.
 */
using JaltaLio.Cda;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Generates a Cda summary document
	/// </summary>
	public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
		/// <summary>
		/// Makes one cell per '|'-separated field. For example, "Aspirin|10mg" with ids {"med",""}
		/// and nRecord 2 gives two cells, and only the first gets content ID "med2". strContentId
		/// needs at least as many entries as there are fields, or indexing past its end throws.
		/// </summary>
		private StrucDocTr getBody(string strRecords, string[] strContentId, int nRecord)
		{
			int nFieldNo = 0;
			// The array is sized from the same split the loop walks, so every slot is filled. An
			// empty strRecords still yields one empty field and one cell.
			StrucDocTd[] content = new StrucDocTd[strRecords.Split('|').Count()];

			foreach (string strField in strRecords.Split('|'))
			{
				StrucDocContent[] strucContent;
				// An empty id gives the cell no content element, so only fields with an id get an
				// anchor.
				if (strContentId[nFieldNo] != "")
				{
					// Appending the record number keeps ids distinct across rows that share the
					// same strContentId entries.
					strucContent = new StrucDocContent[] { new StrucDocContent() { ID = strContentId[nFieldNo] + nRecord.ToString() } };
				}
				else
				{
					strucContent = null;
				}

				content[nFieldNo] = new StrucDocTd() { Text = new string[] { strField }, Items = strucContent };

				nFieldNo++;
			}

			return new StrucDocTr() { Items = content };
		}

		private StrucDocText getTable(StrucDocTr[] head, StrucDocTr[] body)
		{
			// Produces a single table with one thead and one tbody. Every body row shares the
			// given header rows.
			StrucDocText strucDocText = new StrucDocText();

			strucDocText.Items = new StrucDocTable[]
			{
				new StrucDocTable()
				{
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[] { new StrucDocTbody() { tr = body } }
				}
			};

			return strucDocText;
		}

		private StrucDocText getTableCarePlan(StrucDocTr[] head, StrucDocTr[] bodyCarePlan, StrucDocTr[] bodyTestPending, StrucDocTr[]
			bodyFutureAppointments, StrucDocTr[] bodyReferralOtherProviders, StrucDocTr[] bodyFutureScheduledTests)
		{
			StrucDocText strucDocText = new StrucDocText();

			// nTable is the next free slot. Each non-empty section is placed at the front of the
			// array, in the order checked below, not the parameter order. For example, if only
			// pending tests and referrals have rows, they land in slots 0 and 1.
			int nTable = 0;
			StrucDocTable strucDocTableCarePlan = new StrucDocTable();
			StrucDocTable strucDocTableTestPending = new StrucDocTable();
			StrucDocTable strucDocTableFutureAppointments = new StrucDocTable();
			StrucDocTable strucDocTableReferralOtherProviders = new StrucDocTable();
			StrucDocTable strucDocTableFutureScheduledTests = new StrucDocTable();
			// Five slots, one per possible section. Slots with no section stay null.
			StrucDocTable[] arrStrucDocTable = new StrucDocTable[5];

			// Each body array must be non-null; an empty array skips that section and its caption.
			if (bodyCarePlan.Length != 0)
			{
				strucDocTableCarePlan = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption(){Text = new string[] { "Care Plan" }},
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head},
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyCarePlan }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableCarePlan;
				nTable++;
			}

			// Future scheduled tests are checked second, so they come before pending tests even
			// though that parameter comes later.
			if (bodyFutureScheduledTests.Length != 0)
			{
				strucDocTableFutureScheduledTests = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption() { Text = new  string[] { "Future Scheduled Tests" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyFutureScheduledTests }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableFutureScheduledTests;
				nTable++;
			}

			if (bodyTestPending.Length != 0)
			{
				strucDocTableTestPending = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption() { Text = new string[] { "Diagnostic Tests Pending" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyTestPending }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableTestPending;
				nTable++;
			}

			if (bodyFutureAppointments.Length != 0)
			{
				strucDocTableFutureAppointments = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption() { Text = new string[] { "Future Appointments" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyFutureAppointments }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableFutureAppointments;
				nTable++;
			}

			if (bodyReferralOtherProviders.Length != 0)
			{
				strucDocTableReferralOtherProviders = new JaltaLio.Cda.StrucDocTable()
				{
					caption =new StrucDocCaption() { Text = new string[] { "Referrals to Other Providers" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyReferralOtherProviders }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableReferralOtherProviders;
				nTable++;
			}

			// Items receives all five slots, including any null ones after the last section
			// placed.
			strucDocText.Items = arrStrucDocTable;

			return strucDocText;
		}

		/// <summary>
		/// A transition-of-care variant with only three possible sections: Care Plan, Future
		/// Scheduled Tests and Referrals to Other Providers, placed in that order when non-empty.
		/// </summary>
		private StrucDocText getTableCarePlanTransitionOfCare(StrucDocTr[] head, StrucDocTr[] bodyCarePlan, StrucDocTr[] bodyReferralOtherProviders, StrucDocTr[] bodyFutureScheduledTests)
		{
			StrucDocText strucDocText = new StrucDocText();

			int nTable = 0;
			StrucDocTable strucDocTableCarePlan = new StrucDocTable();
			StrucDocTable strucDocTableFutureScheduledTests = new StrucDocTable();
			StrucDocTable strucDocTableReferralOtherProviders = new StrucDocTable();
			// Sized for five like the full builder, although at most three slots are filled here.
			StrucDocTable[] arrStrucDocTable = new StrucDocTable[5];

			if (bodyCarePlan.Length != 0)
			{
				strucDocTableCarePlan = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption() { Text = new string[] { "Care Plan" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyCarePlan }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableCarePlan;
				nTable++;
			}

			if (bodyFutureScheduledTests.Length != 0)
			{
				strucDocTableFutureScheduledTests = new JaltaLio.Cda.StrucDocTable()
				{
					caption = new StrucDocCaption() { Text = new string[] { "Future Scheduled Tests" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyFutureScheduledTests }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableFutureScheduledTests;
				nTable++;
			}

			if (bodyReferralOtherProviders.Length != 0)
			{
				strucDocTableReferralOtherProviders = new JaltaLio.Cda.StrucDocTable()
				{
					caption =new StrucDocCaption() { Text = new string[] { "Referrals to Other Providers" } },
					border = "1",
					width = "100%",
					thead = new StrucDocThead() { tr = head },
					tbody = new StrucDocTbody[]
					{
						new StrucDocTbody() { tr = bodyReferralOtherProviders }
					}
				};
				arrStrucDocTable[nTable] = strucDocTableReferralOtherProviders;
				nTable++;
			}

			strucDocText.Items = arrStrucDocTable;

			return strucDocText;
		}

		/// <summary>
		/// Builds one problem list entry. With nRecord 3, the content ID is "problem3", and the
		/// text reads "description: Status - status Health Status: health status".
		/// </summary>
		private StrucDocItem getListItem(string strDescription, string strStatus, string strHealthStatus, int nRecord)
		{
			return new StrucDocItem
			{
				Items =
					new StrucDocContent[]
					{
						new StrucDocContent()
						{
							// The record number keeps each problem's content ID distinct within
							// the list.
							ID = "problem" + nRecord.ToString(),
							Text = new string[] {string.Format("{0}: Status - {1} Health Status: {2}",
								strDescription, strStatus, strHealthStatus) }
						}
					}
			};
		}

		/// <summary>
		/// Looks up the provider's name for the appointment, then resolves that name to an id. The
		/// result is 0 when the lookup returns an empty name.
		/// </summary>
		public int getProviderIdForAppt(int nApptId)
		{
			int nProviderId = 0;

			string strProviderName = Client.PatientAppointments.GetProviderById(nApptId, true);
			// The id lookup runs only for a non-empty name, so an empty name leaves the default of
			// 0.
			if (strProviderName != string.Empty)
			{
				nProviderId = Client.Providers.GetIdByName(strProviderName);
			}

			return nProviderId;
		}

		//Member variables for transition of care data
		string _strLanguage = "";
		string _strLanguageCode = "";
		/// <summary>
		/// Every field starts as an empty string, so a read before assignment gets "" rather than
		/// null.
		/// </summary>
		string _PatientSnn = "";
		string _PatientHomeOrCellPhone = "";
		string _PatientHomeOrCellPhoneUse = "";
		string _PatientFirstName = "";
		string _PatientLastName = "";
		string _PatientSex = "";
		string _PatientSexName = "";
		string _PatientDob = "";
		string _PatientMaritalStatus = "";
		string _PatientMaritalStatusName = "";
		string _PatientRace = "";
		string _PatientRaceValue = "";
		string _PatientEthnicity = "";
		string _PatientEthnicityValue = "";
		string _PatientAddress = "";
		string _PatientApt = "";
		string _PatientCity = "";
		string _PatientState = "";
		string _PatientZip = "";
		string _PatientCountry = "";
		string _PatientCountryCode = "";
		string _ApptFacility = "";
		string _ApptProvider = "";
		string _ApptProcedureCode = "";
		string _ApptProcedureDescription = "";
		string _ApptProviderFisrtName = "";
		string _ApptProviderLastName = "";
		string _ApptProviderNpi = "";
		string _ApptProviderAddress = "";
		string _ApptProviderPhone = "";
		string _ApptProviderCity = "";
		string _ApptProviderState = "";
		string _ApptProviderZip = "";
		string _ApptProviderCountry = "";
		string _ApptProviderCountryCode = "";
		string _ApptProviderTaxonomyCode = "";
		string _ApptProviderTaxonomyType = "";
		string _ApptFacilityNpi = "";
		string _ApptFacilityTaxId = "";
		string _ApptFacilityName = "";
		string _ApptFacilityPhone = "";
		string _ApptFacilityAddress = "";
		string _ApptFacilityCity = "";
		string _ApptFacilityState = "";
		string _ApptFacilityZip = "";
		string _ApptFacilityCountry = "";
		string _ApptFacilityTaxonomyCode = "";
		string _ApptFacilityTaxonomyType = "";
	}
}
