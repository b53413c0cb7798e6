/*
 * Fills merge tags in a FullTextControl document with patient treatment-plan, appointment,
 * communication, facility and provider data, taken from a DataSet and from lookups on Client. Each
 * group of tags is handled only when TextExists finds its prefix. Most groups fill their tags from
 * a found row, or else replace them with empty text or "Not scheduled.". LoadPatientTreatmentPlan
 * reads ids from the first plan row once and reuses them in later sections for provider, facility,
 * coordinator, nurse and anesthesiologist lookups and for sorting appointments. The
 * bIsTreatmentPlan2 flag switches each table name to its "2" variant, so a second plan can be
 * merged from the same DataSet.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database.Common;
using Convert = System.Convert;
namespace JaltaLio.DataAccess.Database
{
	public partial class DataPointControls
	{
		/// <summary>
		/// Replaces every "&lt;tf." tag group for one treatment plan. The plan row is read first
		/// because later sections depend on its ids: the provider, facility, coordinator, nurse and
		/// anesthesiologist ids drive Client lookups, and the next-appointment and procedure ids
		/// decide which appointments count as "other". Each later section runs only if its own
		/// prefix appears in the text, so a template with few tags triggers few lookups.
		/// </summary>
		public void LoadPatientTreatmentPlan(FullTextControl fullTextControl, DataSet dataSet, bool bIsTreatmentPlan2)
		{
			// Every id starts at -1 and every detail at empty text. If no plan row exists, these
			// defaults reach the lookups below unchanged, and the referral section blanks its tags
			// because -1 is not greater than 0.
			int providerId = -1;
			int anesthesiologistId = -1;
			int nurseId = -1;
			int coordinatorId = -1;
			int facilityId = -1;
			int procFacilityId = -1;
			int recoveryFacilityId = -1;
			int nextApptDateId = -1;
			int procedureDateId = -1;
			int referralSourceId1 = -1;
			int referralSourceId2 = -1;
			int referralSourceId3 = -1;
			string refSourceDetail1 = "";
			string refSourceDetail2 = "";
			string refSourceDetail3 = "";
			string tableName = "";
			// Nothing in this method runs unless the text holds at least one "<tf." tag, so
			// templates without plan tags cost a single search.
			if (fullTextControl.TextExists("<tf."))
			{
				// The plan and its related tables come in two parallel sets, the second named with
				// a "2" suffix. The same flag picks between them in every section below.
				tableName = (bIsTreatmentPlan2 ? "PatientTreatmentPlans2" : "PatientTreatmentPlans");
				DataRow dataRow = dataSet.FirstOrDefaultByTableName(tableName);
				if (dataRow != null)
				{
					providerId = Convert.ToInt32(dataRow["providerid"]);
					anesthesiologistId = Convert.ToInt32(dataRow["anesthesiologistid"]);
					nurseId = Convert.ToInt32(dataRow["nurseid"]);
					coordinatorId = Convert.ToInt32(dataRow["coordinatorid"]);
					facilityId = Convert.ToInt32(dataRow["facilityid"]);
					procFacilityId = Convert.ToInt32(dataRow["procfacilityid"]);
					recoveryFacilityId = Convert.ToInt32(dataRow["recoveryfacilityid"]);
					Convert.ToInt32(dataRow["treatmentstageid"]);
					Convert.ToInt32(dataRow["anesthesiatypeid"]);
					nextApptDateId = Convert.ToInt32(dataRow["nextapptdateid"]);
					procedureDateId = Convert.ToInt32(dataRow["proceduredateid"]);
					Convert.ToDouble(dataRow["autologousbloodunits"]);
					Convert.ToInt32(dataRow["cproblemid"]);
					referralSourceId1 = Convert.ToInt32(dataRow["referralsourceid"]);
					refSourceDetail1 = Convert.ToString(dataRow["refsourcedetail"]);
					referralSourceId2 = Convert.ToInt32(dataRow["referralsourceid2"]);
					refSourceDetail2 = Convert.ToString(dataRow["refsourcedetail2"]);
					referralSourceId3 = Convert.ToInt32(dataRow["referralsourceid3"]);
					refSourceDetail3 = Convert.ToString(dataRow["refsourcedetail3"]);
				}
				// A referral source prints only for an id above 0. For 0, for a negative id, or
				// when no plan row was found, both the source label and its detail are blanked
				// together.
				if (fullTextControl.TextExists("<tf.referral."))
				{
					if (referralSourceId1 > 0)
					{
						fullTextControl.Replace("<tf.referral.source1>", Client.RefSource.GetLabelById(referralSourceId1));
						fullTextControl.Replace("<tf.referral.detail1>", refSourceDetail1);
					}
					else
					{
						fullTextControl.Replace("<tf.referral.source1>", "");
						fullTextControl.Replace("<tf.referral.detail1>", "");
					}
					if (referralSourceId2 > 0)
					{
						fullTextControl.Replace("<tf.referral.source2>", Client.RefSource.GetLabelById(referralSourceId2));
						fullTextControl.Replace("<tf.referral.detail2>", refSourceDetail2);
					}
					else
					{
						fullTextControl.Replace("<tf.referral.source2>", "");
						fullTextControl.Replace("<tf.referral.detail2>", "");
					}
					if (referralSourceId3 > 0)
					{
						fullTextControl.Replace("<tf.referral.source3>", Client.RefSource.GetLabelById(referralSourceId3));
						fullTextControl.Replace("<tf.referral.detail3>", refSourceDetail3);
					}
					else
					{
						fullTextControl.Replace("<tf.referral.source3>", "");
						fullTextControl.Replace("<tf.referral.detail3>", "");
					}
				}
				// The previous-appointment row is read from its own table. The coordinator tag is
				// filled in this section too, from coordinatorId taken from the plan row, not from
				// the appointment row.
				if (fullTextControl.TextExists("<tf.prevappt."))
				{
					tableName = (bIsTreatmentPlan2 ? "PatientPreviousAppointments2" : "PatientPreviousAppointments");
					dataRow = dataSet.FirstOrDefaultByTableName(tableName);
					if (dataRow != null)
					{
						// Date, time and word date all come from the same apptdate value. The word
						// date uses the "MMMM d, yyyy" pattern: full month name, day without a
						// leading zero, and a four-digit year.
						fullTextControl.Replace("<tf.prevappt.date>", GetDateFormat(Convert.ToDateTime(dataRow["apptdate"])));
						fullTextControl.Replace("<tf.prevappt.time>", Convert.ToDateTime(dataRow["apptdate"]).ToShortTimeString());
						fullTextControl.Replace("<tf.prevappt.duration>", GetDuration(Convert.ToInt32(dataRow["apptduration"])));
						fullTextControl.Replace("<tf.prevappt.provider>", Convert.ToString(dataRow["provider"]));
						fullTextControl.Replace("<tf.prevappt.reason>", Convert.ToString(dataRow["reason"]));
						fullTextControl.Replace("<tf.prevappt.comments>", Convert.ToString(dataRow["comments"]));
						fullTextControl.Replace("<tf.prevappt.worddate>", Convert.ToDateTime(dataRow["apptdate"]).ToString("MMMM d, yyyy"));
					}
					else
					{
						// With no row, both date tags show "Not scheduled." while the other tags
						// become empty, so the sentence still reads in the merged letter.
						fullTextControl.Replace("<tf.prevappt.date>", "Not scheduled.");
						fullTextControl.Replace("<tf.prevappt.time>", "");
						fullTextControl.Replace("<tf.prevappt.duration>", "");
						fullTextControl.Replace("<tf.prevappt.provider>", "");
						fullTextControl.Replace("<tf.prevappt.reason>", "");
						fullTextControl.Replace("<tf.prevappt.comments>", "");
						fullTextControl.Replace("<tf.prevappt.worddate>", "Not scheduled.");
					}
					// Coordinator lookup is independent of whether a previous appointment exists.
					// It depends only on the plan row's coordinatorid, which stays -1 when there
					// is no plan row.
					DataRow coordinatorRow = Client.Coordinators.GetById(coordinatorId);
					if (coordinatorRow != null)
					{
						fullTextControl.Replace("<tf.prevappt.coordinator>", Convert.ToString(coordinatorRow["firstname"]) + " " + Convert.ToString(coordinatorRow["lastname"]));
					}
					else
					{
						fullTextControl.Replace("<tf.prevappt.coordinator>", "");
					}
				}
				// Same fill-or-blank pattern as the previous appointment, read from the
				// next-appointment table.
				if (fullTextControl.TextExists("<tf.nextappt."))
				{
					tableName = (bIsTreatmentPlan2 ? "PatientNextAppointment2" : "PatientNextAppointment");
					DataRow nextApptRow = dataSet.FirstOrDefaultByTableName(tableName);
					if (nextApptRow != null)
					{
						fullTextControl.Replace("<tf.nextappt.date>", GetDateFormat(Convert.ToDateTime(nextApptRow["apptdate"])));
						fullTextControl.Replace("<tf.nextappt.time>", Convert.ToDateTime(nextApptRow["apptdate"]).ToShortTimeString());
						fullTextControl.Replace("<tf.nextappt.duration>", GetDuration(Convert.ToInt32(nextApptRow["apptduration"])));
						fullTextControl.Replace("<tf.nextappt.provider>", Convert.ToString(nextApptRow["provider"]));
						fullTextControl.Replace("<tf.nextappt.reason>", Convert.ToString(nextApptRow["reason"]));
						fullTextControl.Replace("<tf.nextappt.comments>", Convert.ToString(nextApptRow["comments"]));
						fullTextControl.Replace("<tf.nextappt.worddate>", Convert.ToDateTime(nextApptRow["apptdate"]).ToString("MMMM d, yyyy"));
					}
					else
					{
						fullTextControl.Replace("<tf.nextappt.date>", "Not scheduled.");
						fullTextControl.Replace("<tf.nextappt.time>", "");
						fullTextControl.Replace("<tf.nextappt.duration>", "");
						fullTextControl.Replace("<tf.nextappt.provider>", "");
						fullTextControl.Replace("<tf.nextappt.reason>", "");
						fullTextControl.Replace("<tf.nextappt.comments>", "");
						fullTextControl.Replace("<tf.nextappt.worddate>", "Not scheduled.");
					}
				}
				// Same pattern again, for the procedure appointment table.
				if (fullTextControl.TextExists("<tf.procappt."))
				{
					tableName = (bIsTreatmentPlan2 ? "PatientProcedureAppointment2" : "PatientProcedureAppointment");
					DataRow procApptRow = dataSet.FirstOrDefaultByTableName(tableName);
					if (procApptRow != null)
					{
						fullTextControl.Replace("<tf.procappt.date>", GetDateFormat(Convert.ToDateTime(procApptRow["apptdate"])));
						fullTextControl.Replace("<tf.procappt.time>", Convert.ToDateTime(procApptRow["apptdate"]).ToShortTimeString());
						fullTextControl.Replace("<tf.procappt.duration>", GetDuration(Convert.ToInt32(procApptRow["apptduration"])));
						fullTextControl.Replace("<tf.procappt.provider>", Convert.ToString(procApptRow["provider"]));
						fullTextControl.Replace("<tf.procappt.reason>", Convert.ToString(procApptRow["reason"]));
						fullTextControl.Replace("<tf.procappt.comments>", Convert.ToString(procApptRow["comments"]));
						fullTextControl.Replace("<tf.procappt.worddate>", Convert.ToDateTime(procApptRow["apptdate"]).ToString("MMMM d, yyyy"));
					}
					else
					{
						fullTextControl.Replace("<tf.procappt.date>", "Not scheduled.");
						fullTextControl.Replace("<tf.procappt.time>", "");
						fullTextControl.Replace("<tf.procappt.duration>", "");
						fullTextControl.Replace("<tf.procappt.provider>", "");
						fullTextControl.Replace("<tf.procappt.reason>", "");
						fullTextControl.Replace("<tf.procappt.comments>", "");
						fullTextControl.Replace("<tf.procappt.worddate>", "Not scheduled.");
					}
				}
				// Provider details come from Client.Providers by the plan's providerid. The
				// signature block below does its own lookup of the same provider.
				if (fullTextControl.TextExists("<tf.provider."))
				{
					DataRow providerRow = Client.Providers.GetById(providerId);
					if (providerRow != null)
					{
						fullTextControl.Replace("<tf.provider.name>", providerRow["Provider"].ToString());
						fullTextControl.Replace("<tf.provider.license>", providerRow["License"].ToString());
						fullTextControl.Replace("<tf.provider.email>", providerRow["Email"].ToString());
						fullTextControl.Replace("<tf.provider.address>", providerRow["Address"].ToString());
						fullTextControl.Replace("<tf.provider.city>", providerRow["City"].ToString());
						fullTextControl.Replace("<tf.provider.state>", providerRow["State"].ToString());
						// The ZIP has spaces trimmed and hyphens removed, and ZIP+4 is appended
						// after a hyphen only when it is non-blank. For example, "12345-" with
						// Zip4 " 6789 " gives "12345-6789", while an empty Zip4 gives "12345".
						fullTextControl.Replace("<tf.provider.zip>", providerRow["Zip"].ToString().Trim().Replace("-", "") + ((providerRow["Zip4"].ToString().Trim().Length > 0) ? ("-" + providerRow["Zip4"].ToString().Trim().Replace("-", "")) : ""));
						fullTextControl.Replace("<tf.provider.phone>", GetPhoneFromString(providerRow["Phone"].ToString()));
						fullTextControl.Replace("<tf.provider.fax>", GetPhoneFromString(providerRow["Fax"].ToString()));
					}
					else
					{
						fullTextControl.Replace("<tf.provider.name>", "");
						fullTextControl.Replace("<tf.provider.license>", "");
						fullTextControl.Replace("<tf.provider.email>", "");
						fullTextControl.Replace("<tf.provider.address>", "");
						fullTextControl.Replace("<tf.provider.city>", "");
						fullTextControl.Replace("<tf.provider.state>", "");
						fullTextControl.Replace("<tf.provider.zip>", "");
						fullTextControl.Replace("<tf.provider.phone>", "");
						fullTextControl.Replace("<tf.provider.fax>", "");
					}
					// The stream is declared outside the try so that the finally block can close
					// it. Exceptions raised anywhere in the signature step are caught and ignored,
					// so the sections after it still run.
					MemoryStream memoryStream = null;
					try
					{
						string signedByText = "";
						int userId = 0;
						byte[] signature = null;
						DataRow signerRow = Client.Providers.GetById(providerId);
						if (signerRow != null)
						{
							// The provider's UserId links to a user account. If it is 0 or less,
							// no signature image or signed-by text is produced.
							userId = Convert.ToInt32(signerRow["UserId"]);
							signerRow["FirstName"].ToString();
							signerRow["LastName"].ToString();
						}
						if (userId > 0)
						{
							if (Client.Users.GetById(userId) != null)
							{
								// The signed-by line is built only when the user record exists. It
								// uses the server clock, read twice, for the date and the time,
								// and starts and ends with a newline so it sits on its own line.
								signedByText = "\nElectronically signed by " + Convert.ToString(signerRow["firstname"]) + " " + Convert.ToString(signerRow["lastname"]) + " on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
							}
							// The signature bytes are fetched whenever userId is positive, even if
							// the user lookup above returned null.
							signature = Client.Users.GetSignatureByIdFromStorage(userId);
						}
						// An image is inserted only for a non-empty byte array. Otherwise the tag
						// is simply removed.
						if (signature != null && signature.Length != 0)
						{
							int position = 0;
							// Each pass finds the next occurrence of the signature tag at or after
							// position, puts the caret there and inserts the image from a stream
							// over the signature bytes. It then advances position by the tag's
							// length so the same occurrence is not found again. The loop stops
							// when the search returns -1.
							while ((position = fullTextControl.tern1.TerSearchReplace2("<tf.provider.signature>", "", 2, position, -1)) != -1)
							{
								fullTextControl.tern1.TerSetCaretPos(position);
								memoryStream = new MemoryStream(signature);
								fullTextControl.insertSignatureImage(Image.FromStream(memoryStream));
								position += "<tf.provider.signature>".Length;
							}
							// After the images are placed, the remaining tag text becomes the
							// signed-by line. ReplaceNoTrim is used here instead of Replace, as
							// for the appointment lists below.
							fullTextControl.ReplaceNoTrim("<tf.provider.signature>", signedByText);
						}
						else
						{
							fullTextControl.Replace("<tf.provider.signature>", "");
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						// Close is wrapped in its own try so that a failure while closing cannot
						// escape the finally block.
						if (memoryStream != null)
						{
							try
							{
								memoryStream.Close();
							}
							catch
							{
							}
						}
					}
				}
				// Office, procedure location and recovery facility all read
				// Client.ServiceFacilities, each with its own id from the plan row. They share the
				// same ZIP and phone formatting as the provider section.
				if (fullTextControl.TextExists("<tf.office."))
				{
					DataRow officeRow = Client.ServiceFacilities.GetById(facilityId);
					if (officeRow != null)
					{
						fullTextControl.Replace("<tf.office.name>", Convert.ToString(officeRow["name"]));
						fullTextControl.Replace("<tf.office.address>", Convert.ToString(officeRow["address"]));
						fullTextControl.Replace("<tf.office.city>", Convert.ToString(officeRow["city"]));
						fullTextControl.Replace("<tf.office.state>", Convert.ToString(officeRow["state"]));
						fullTextControl.Replace("<tf.office.zip>", Convert.ToString(officeRow["zip"]).Trim().Replace("-", "") + ((Convert.ToString(officeRow["zip4"]).Trim().Length > 0) ? ("-" + Convert.ToString(officeRow["zip4"]).Trim().Replace("-", "")) : ""));
						fullTextControl.Replace("<tf.office.phone>", GetPhoneFromString(Convert.ToString(officeRow["phone"])));
						fullTextControl.Replace("<tf.office.fax>", GetPhoneFromString(Convert.ToString(officeRow["fax"])));
					}
					else
					{
						fullTextControl.Replace("<tf.office.name>", "");
						fullTextControl.Replace("<tf.office.address>", "");
						fullTextControl.Replace("<tf.office.city>", "");
						fullTextControl.Replace("<tf.office.state>", "");
						fullTextControl.Replace("<tf.office.zip>", "");
						fullTextControl.Replace("<tf.office.phone>", "");
						fullTextControl.Replace("<tf.office.fax>", "");
					}
				}
				if (fullTextControl.TextExists("<tf.proclocation."))
				{
					DataRow procLocationRow = Client.ServiceFacilities.GetById(procFacilityId);
					if (procLocationRow != null)
					{
						fullTextControl.Replace("<tf.proclocation.name>", Convert.ToString(procLocationRow["name"]));
						fullTextControl.Replace("<tf.proclocation.address>", Convert.ToString(procLocationRow["address"]));
						fullTextControl.Replace("<tf.proclocation.city>", Convert.ToString(procLocationRow["city"]));
						fullTextControl.Replace("<tf.proclocation.state>", Convert.ToString(procLocationRow["state"]));
						fullTextControl.Replace("<tf.proclocation.zip>", Convert.ToString(procLocationRow["zip"]).Trim().Replace("-", "") + ((Convert.ToString(procLocationRow["zip4"]).Trim().Length > 0) ? ("-" + Convert.ToString(procLocationRow["zip4"]).Trim().Replace("-", "")) : ""));
						fullTextControl.Replace("<tf.proclocation.phone>", GetPhoneFromString(Convert.ToString(procLocationRow["phone"])));
						fullTextControl.Replace("<tf.proclocation.fax>", GetPhoneFromString(Convert.ToString(procLocationRow["fax"])));
					}
					else
					{
						fullTextControl.Replace("<tf.proclocation.name>", "");
						fullTextControl.Replace("<tf.proclocation.address>", "");
						fullTextControl.Replace("<tf.proclocation.city>", "");
						fullTextControl.Replace("<tf.proclocation.state>", "");
						fullTextControl.Replace("<tf.proclocation.zip>", "");
						fullTextControl.Replace("<tf.proclocation.phone>", "");
						fullTextControl.Replace("<tf.proclocation.fax>", "");
					}
				}
				// Recovery facility uses recoveryfacilityid and otherwise matches the office and
				// procedure-location sections field for field.
				if (fullTextControl.TextExists("<tf.recoveryfacility."))
				{
					DataRow recoveryFacilityRow = Client.ServiceFacilities.GetById(recoveryFacilityId);
					if (recoveryFacilityRow != null)
					{
						fullTextControl.Replace("<tf.recoveryfacility.name>", Convert.ToString(recoveryFacilityRow["name"]));
						fullTextControl.Replace("<tf.recoveryfacility.address>", Convert.ToString(recoveryFacilityRow["address"]));
						fullTextControl.Replace("<tf.recoveryfacility.city>", Convert.ToString(recoveryFacilityRow["city"]));
						fullTextControl.Replace("<tf.recoveryfacility.state>", Convert.ToString(recoveryFacilityRow["state"]));
						fullTextControl.Replace("<tf.recoveryfacility.zip>", Convert.ToString(recoveryFacilityRow["zip"]).Trim().Replace("-", "") + ((Convert.ToString(recoveryFacilityRow["zip4"]).Trim().Length > 0) ? ("-" + Convert.ToString(recoveryFacilityRow["zip4"]).Trim().Replace("-", "")) : ""));
						fullTextControl.Replace("<tf.recoveryfacility.phone>", GetPhoneFromString(Convert.ToString(recoveryFacilityRow["phone"])));
						fullTextControl.Replace("<tf.recoveryfacility.fax>", GetPhoneFromString(Convert.ToString(recoveryFacilityRow["fax"])));
					}
					else
					{
						fullTextControl.Replace("<tf.recoveryfacility.name>", "");
						fullTextControl.Replace("<tf.recoveryfacility.address>", "");
						fullTextControl.Replace("<tf.recoveryfacility.city>", "");
						fullTextControl.Replace("<tf.recoveryfacility.state>", "");
						fullTextControl.Replace("<tf.recoveryfacility.zip>", "");
						fullTextControl.Replace("<tf.recoveryfacility.phone>", "");
						fullTextControl.Replace("<tf.recoveryfacility.fax>", "");
					}
				}
				if (fullTextControl.TextExists("<tf.problem."))
				{
					// Problem details come from the first row of the plan's problem table. The
					// date and startdate tags both print EntryDate.
					tableName = (bIsTreatmentPlan2 ? "PatientProblemsForTreatmentPlan2" : "PatientProblemsForTreatmentPlan");
					DataRow problemRow = dataSet.FirstOrDefaultByTableName(tableName);
					if (problemRow != null)
					{
						fullTextControl.Replace("<tf.problem.date>", GetDateFormat(Convert.ToDateTime(problemRow["EntryDate"])));
						fullTextControl.Replace("<tf.problem.startdate>", GetDateFormat(Convert.ToDateTime(problemRow["EntryDate"])));
						fullTextControl.Replace("<tf.problem.enddate>", GetDateFormat(Convert.ToDateTime(problemRow["EndDate"])));
						fullTextControl.Replace("<tf.problem.problem>", Convert.ToString(problemRow["Problem"]));
						fullTextControl.Replace("<tf.problem.comments>", Convert.ToString(problemRow["Comments"]));
						fullTextControl.Replace("<tf.problem.active>", CreateBoolString(Convert.ToBoolean(problemRow["ActiveProblem"])));
						// An injury date in year 1901 or earlier prints as blank, so only later
						// years appear in the letter.
						if (Convert.ToDateTime(problemRow["InjuryDate"]).Year > 1901)
						{
							fullTextControl.Replace("<tf.problem.injurydate>", GetDateFormat(Convert.ToDateTime(problemRow["InjuryDate"])));
						}
						else
						{
							fullTextControl.Replace("<tf.problem.injurydate>", "");
						}
						fullTextControl.Replace("<tf.problem.claimnumber>", Convert.ToString(problemRow["ClaimNumber"]));
						fullTextControl.Replace("<tf.problem.claimdescription>", Convert.ToString(problemRow["ClaimDescription"]));
					}
					else
					{
						fullTextControl.Replace("<tf.problem.date>", "");
						fullTextControl.Replace("<tf.problem.startdate>", "");
						fullTextControl.Replace("<tf.problem.enddate>", "");
						fullTextControl.Replace("<tf.problem.problem>", "");
						fullTextControl.Replace("<tf.problem.comments>", "");
						fullTextControl.Replace("<tf.problem.active>", "");
						fullTextControl.Replace("<tf.problem.injurydate>", "");
						fullTextControl.Replace("<tf.problem.claimnumber>", "");
						fullTextControl.Replace("<tf.problem.claimdescription>", "");
					}
				}
				if (fullTextControl.TextExists("<tf.others."))
				{
					// Nurse and anesthesiologist names go straight into their tags from
					// GetNameById, with no separate branch for a missing record. The coordinator
					// is looked up again here the same way as in the previous-appointment section.
					string nurseName = Client.Nurses.GetNameById(nurseId);
					fullTextControl.Replace("<tf.others.assistant>", nurseName);
					DataRow othersCoordinatorRow = Client.Coordinators.GetById(coordinatorId);
					if (othersCoordinatorRow != null)
					{
						fullTextControl.Replace("<tf.others.coordinator>", Convert.ToString(othersCoordinatorRow["firstname"]) + " " + Convert.ToString(othersCoordinatorRow["lastname"]));
					}
					else
					{
						fullTextControl.Replace("<tf.others.coordinator>", "");
					}
					string anesthesiologistName = Client.Anesthesiologists.GetNameById(anesthesiologistId);
					fullTextControl.Replace("<tf.others.anesthesiologist>", anesthesiologistName);
				}
				// Builds four lists of appointment lines: every appointment; those that are
				// neither the next nor the procedure appointment; those belonging to this plan;
				// and those in this plan that are neither. Each line reads "date time: duration,
				// provider, reason" and ends with "\r\n".
				if (fullTextControl.TextExists("<tf.appointments."))
				{
					string allAppointments = "";
					string otherAppointments = "";
					string planAppointments = "";
					string planOtherAppointments = "";
					tableName = (bIsTreatmentPlan2 ? "PatientAppointments2" : "PatientAppointments");
					// This table is checked with Contains before use. When it is missing or empty,
					// all four lists stay empty and their tags are replaced with empty text.
					DataTable dataTable = dataSet.Tables.Contains(tableName) ? dataSet.Tables[tableName] : null;
					if (dataTable != null && dataTable.Rows.Count > 0)
					{
						foreach (DataRow apptRow in dataTable.Rows)
						{
							int apptId = 0;
							string apptLine = "";
							apptId = Convert.ToInt32(apptRow["apptid"]);
							int apptPlanId = Convert.ToInt32(apptRow["PatientTreatmentPlanId"]);
							apptLine = Convert.ToDateTime(apptRow["apptdate"]).ToShortDateString();
							apptLine = apptLine + " " + Convert.ToDateTime(apptRow["apptdate"]).ToShortTimeString();
							apptLine = apptLine + ": " + GetDuration(Convert.ToInt32(apptRow["apptduration"]));
							apptLine = apptLine + ", " + Convert.ToString(apptRow["provider"]);
							apptLine = apptLine + ", " + Convert.ToString(apptRow["reason"]);
							apptLine += "\r\n";
							allAppointments += apptLine;
							// An appointment is "other" when its id matches neither nextApptDateId
							// nor procedureDateId. With no plan row both stay -1, so every
							// appointment counts as other.
							if (apptId != nextApptDateId && apptId != procedureDateId)
							{
								otherAppointments += apptLine;
							}
							// The plan id is read again for each appointment from the first row's
							// "Item" column of the PatientTreatmentPlanId table, or its "2"
							// variant. If that table has no rows the id stays 0, and only
							// appointments with a PatientTreatmentPlanId of 0 join the plan lists.
							tableName = (bIsTreatmentPlan2 ? "PatientTreatmentPlanId2" : "PatientTreatmentPlanId");
							int treatmentPlanId = 0;
							DataRow planIdRow = dataSet.Tables[tableName].Rows.FirstOrDefault();
							if (planIdRow != null)
							{
								treatmentPlanId = Convert.ToInt32(planIdRow["Item"]);
							}
							// The plan lists apply the same "other" rule as above, restricted to
							// appointments whose PatientTreatmentPlanId equals the plan id.
							if (apptPlanId == treatmentPlanId)
							{
								planAppointments += apptLine;
								if (apptId != nextApptDateId && apptId != procedureDateId)
								{
									planOtherAppointments += apptLine;
								}
							}
						}
					}
					// Trim drops the "\r\n" after the last line, so two appointments "A\r\nB\r\n"
					// become "A\r\nB" and the tag does not add a blank line after itself.
					allAppointments = allAppointments.Trim();
					otherAppointments = otherAppointments.Trim();
					planAppointments = planAppointments.Trim();
					planOtherAppointments = planOtherAppointments.Trim();
					fullTextControl.ReplaceNoTrim("<tf.appointments.all>", allAppointments);
					fullTextControl.ReplaceNoTrim("<tf.appointments.other>", otherAppointments);
					fullTextControl.ReplaceNoTrim("<tf.appointments.tfall>", planAppointments);
					fullTextControl.ReplaceNoTrim("<tf.appointments.tfother>", planOtherAppointments);
				}
			}
		}
		/// <summary>
		/// Fills "&lt;Communication." tags with the patient's name and date of birth, plus the
		/// date, time and content of the first communication row. If there is no communication row,
		/// all four tags are blanked, including name and date of birth.
		/// </summary>
		public void LoadPatientCommunication(FullTextControl fullTextControl, DataSet dataSet)
		{
			// The check uses lowercase "<communication." while the replaced tags are written
			// "<Communication.". Whether these match depends on how TextExists and Replace compare
			// text.
			if (fullTextControl.TextExists("<communication."))
			{
				string patientName = "";
				// Unlike PatientCommunications below, PatientName and PatientGeneralInfo are read
				// without a Contains check, so the caller must supply both tables whenever
				// communication tags are present.
				DataRow nameRow = dataSet.Tables["PatientName"].Rows.FirstOrDefault();
				if (nameRow != null)
				{
					patientName = Convert.ToString(nameRow["Item"]);
				}
				string patientDob = "";
				DataRow generalInfoRow = dataSet.Tables["PatientGeneralInfo"].Rows.FirstOrDefault();
				if (generalInfoRow != null)
				{
					patientDob = Convert.ToDateTime(generalInfoRow["dob"]).ToShortDateString();
				}
				DataRow communicationRow = dataSet.Tables.Contains("PatientCommunications") ? dataSet.Tables["PatientCommunications"].Rows.FirstOrDefault() : null;
				if (communicationRow != null)
				{
					fullTextControl.Replace("<Communication.PatientName>", patientName);
					fullTextControl.Replace("<Communication.PatientDOB>", patientDob);
					fullTextControl.Replace("<Communication.CommunicationDateTime>", Convert.ToDateTime(communicationRow["CommunicationDate"]).ToShortDateString() + " " + Convert.ToDateTime(communicationRow["CommunicationDate"]).ToShortTimeString());
					// Content is written with ReplaceReturn rather than Replace, a separate
					// FullTextControl method used only for this multi-line field.
					fullTextControl.ReplaceReturn("<Communication.CommunicationContent>", communicationRow["Communications"].ToString());
					// Returning here skips the blanking below, which is reached only when no
					// communication row exists.
					return;
				}
				fullTextControl.Replace("<Communication.PatientName>", "");
				fullTextControl.Replace("<Communication.PatientDOB>", "");
				fullTextControl.Replace("<Communication.CommunicationDateTime>", "");
				fullTextControl.Replace("<Communication.CommunicationContent>", "");
			}
		}
		/// <summary>
		/// Runs four independent tag groups in order: the current appointment, the last cancelled
		/// appointment, the appointment's facility, and the telehealth join link. Each runs only
		/// when its tag or prefix appears in the text.
		/// </summary>
		public void LoadPatientAppointment(FullTextControl fullTextControl, DataSet dataSet)
		{
			if (fullTextControl.TextExists("<appointment."))
			{
				DataRow apptRow = dataSet.FirstOrDefaultByTableName("PatientAppointmentsForLoadAppts");
				if (apptRow != null)
				{
					fullTextControl.Replace("<appointment.date>", GetDateFormat(Convert.ToDateTime(apptRow["apptdate"])));
					fullTextControl.Replace("<appointment.time>", Convert.ToDateTime(apptRow["apptdate"]).ToShortTimeString());
					fullTextControl.Replace("<appointment.duration>", GetDuration(Convert.ToInt32(apptRow["apptduration"])));
					fullTextControl.Replace("<appointment.provider>", Convert.ToString(apptRow["provider"]));
					fullTextControl.Replace("<appointment.reason>", Convert.ToString(apptRow["reason"]));
					fullTextControl.Replace("<appointment.comments>", Convert.ToString(apptRow["comments"]));
					// The amount uses thousands separators and two decimals, with an explicit
					// minus for negatives. For example, 1234.5 gives "1,234.50" and -12 gives
					// "-12.00".
					fullTextControl.Replace("<appointment.paymentamount>", Convert.ToDouble(apptRow["amountcollected"]).ToString("#,##0.00;-#,##0.00"));
					fullTextControl.Replace("<appointment.paymenttype>", Convert.ToString(apptRow["collectionmethod"]));
					fullTextControl.Replace("<appointment.transnumber>", Convert.ToString(apptRow["transactionid"]));
					fullTextControl.Replace("<appointment.facility>", Convert.ToString(apptRow["facility"]));
					fullTextControl.Replace("<appointment.worddate>", Convert.ToDateTime(apptRow["apptdate"]).ToString("MMMM d, yyyy"));
				}
				else
				{
					fullTextControl.Replace("<appointment.date>", "");
					fullTextControl.Replace("<appointment.time>", "");
					fullTextControl.Replace("<appointment.duration>", "");
					fullTextControl.Replace("<appointment.provider>", "");
					fullTextControl.Replace("<appointment.reason>", "");
					fullTextControl.Replace("<appointment.comments>", "");
					fullTextControl.Replace("<appointment.paymentamount>", "");
					fullTextControl.Replace("<appointment.paymenttype>", "");
					fullTextControl.Replace("<appointment.transnumber>", "");
					fullTextControl.Replace("<appointment.facility>", "");
					fullTextControl.Replace("<appointment.worddate>", "");
				}
			}
			// The prefix is checked without a trailing dot, so any text that starts with
			// "<cancelledappointment" triggers this section.
			if (fullTextControl.TextExists("<cancelledappointment"))
			{
				int reasonApptCancelId = -1;
				DataRow cancelledRow = dataSet.FirstOrDefaultByTableName("LastAppointmentCancelled");
				if (cancelledRow != null)
				{
					fullTextControl.Replace("<cancelledappointment.date>", GetDateFormat(Convert.ToDateTime(cancelledRow["apptdate"])));
					// This time uses the fixed "h:mm tt" pattern rather than ToShortTimeString as
					// elsewhere, so 2:05 PM prints as "2:05 PM" regardless of the culture's short
					// time pattern.
					fullTextControl.Replace("<cancelledappointment.time>", Convert.ToDateTime(cancelledRow["apptdate"]).ToString("h:mm tt"));
					fullTextControl.Replace("<cancelledappointment.provider>", Convert.ToString(cancelledRow["Provider"]));
					reasonApptCancelId = Convert.ToInt32(cancelledRow["ReasonApptCancelID"]);
				}
				else
				{
					fullTextControl.Replace("<cancelledappointment.date>", "");
					fullTextControl.Replace("<cancelledappointment.time>", "");
					fullTextControl.Replace("<cancelledappointment.provider>", "");
					fullTextControl.Replace("<cancelledappointment.reason>", "");
				}
				// This runs in both branches. Without a cancelled row the id stays -1, and the
				// reason tag has already been blanked above before this replacement.
				string cancelReason = Client.ReasonApptCancel.GetLabelById(reasonApptCancelId);
				fullTextControl.Replace("<cancelledappointment.reason>", cancelReason);
			}
			// Facility fields come from a dedicated table. Unlike the plan's facilities, the ZIP
			// is printed as stored, with no ZIP+4 joining.
			if (fullTextControl.TextExists("<facility"))
			{
				DataRow facilityRow = dataSet.FirstOrDefaultByTableName("PatientAppointmentsFacilityName");
				if (facilityRow != null)
				{
					fullTextControl.Replace("<facility.name>", Convert.ToString(facilityRow["name"]));
					fullTextControl.Replace("<facility.address>", Convert.ToString(facilityRow["address"]));
					fullTextControl.Replace("<facility.city>", Convert.ToString(facilityRow["city"]));
					fullTextControl.Replace("<facility.state>", Convert.ToString(facilityRow["state"]));
					fullTextControl.Replace("<facility.zip>", Convert.ToString(facilityRow["zip"]));
					fullTextControl.Replace("<facility.phone>", GetPhoneFromString(Convert.ToString(facilityRow["phone"])));
					fullTextControl.Replace("<facility.fax>", GetPhoneFromString(Convert.ToString(facilityRow["fax"])));
				}
				else
				{
					fullTextControl.Replace("<facility.name>", string.Empty);
					fullTextControl.Replace("<facility.address>", string.Empty);
					fullTextControl.Replace("<facility.city>", string.Empty);
					fullTextControl.Replace("<facility.state>", string.Empty);
					fullTextControl.Replace("<facility.zip>", string.Empty);
					fullTextControl.Replace("<facility.phone>", string.Empty);
					fullTextControl.Replace("<facility.fax>", string.Empty);
				}
			}
			// Reads the same PatientAppointmentsForLoadAppts table as the appointment section, but
			// only for its TelehealthJoinURL column.
			if (fullTextControl.TextExists("<Telehealth.AppointmentJoinURL>"))
			{
				DataRow telehealthRow = dataSet.FirstOrDefaultByTableName("PatientAppointmentsForLoadAppts");
				if (telehealthRow != null)
				{
					fullTextControl.Replace("<Telehealth.AppointmentJoinURL>", Convert.ToString(telehealthRow["TelehealthJoinURL"]));
					// Being the last section, returning here only skips the blanking line that
					// handles a missing row.
					return;
				}
				fullTextControl.Replace("<Telehealth.AppointmentJoinURL>", string.Empty);
			}
		}
	}
}
