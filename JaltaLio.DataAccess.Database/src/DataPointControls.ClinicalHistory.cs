/*
 * Fills text templates with clinical-history data. Each template is fetched from Client.Snippets
 * by category 1 and an object id, and its <prefix.field> placeholders are swapped for values from
 * DataRows. The single-row methods either put a column value in place of each placeholder or, when
 * the row or a related lookup is missing, put an empty string there so no raw tag is left. The
 * GetAll/GetCurrent methods loop over a DataTable, call a single-row method for each row and join
 * the results. The separator is ", ", or a line break when Client.Snippets reports that line
 * breaks are on for that object id. Provider, facility, smoking-status and description lookups go
 * through Client. GetPreCertification also writes <mrprecert.*> values into the FullTextControl it
 * is given, so it changes the caller's control as well as returning text.
 */
using System;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Fills object id 22's template for one surgery row. It then uses the provider and
        /// facility ids from that row to look up address and contact rows. Each value is written
        /// under both the &lt;surgery.*&gt; and the &lt;mrsurgery.*&gt; tag, so a template may use
        /// either prefix. It returns "" when the template is empty; otherwise it returns the filled
        /// text plus one trailing space.
        /// </summary>
        public string GetSurgery(DataRow dataRow, DataSet dataSet)
        {
            // Newlines become spaces so each surgery stays on one line when GetAllSurgeries joins
            // several with ", ".
            string Ret = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 22).Replace("\n", " ");

            if (!string.IsNullOrEmpty(Ret))
            {
                // When no row is given, both ids stay -1, and the provider and facility lookups
                // below are still made with that value.
                int ProviderId = -1;
                int FacilityId = -1;

                if (dataRow != null)
                {
                    // These columns must hold numbers, because Convert.ToInt32 throws on DBNull.
                    FacilityId = Convert.ToInt32(dataRow["facilityid"]);
                    ProviderId = Convert.ToInt32(dataRow["providerid"]);

                    // The date and time both come from the one surgerydate column and use the
                    // current culture's short date and short time patterns.
                    Ret = ReplaceString(Ret, "<surgery.surgerydate>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortDateString());
                    Ret = ReplaceString(Ret, "<surgery.time>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortTimeString());
                    Ret = ReplaceString(Ret, "<surgery.facility>", Convert.ToString(dataRow["facility"]));
                    Ret = ReplaceString(Ret, "<surgery.provider>", Convert.ToString(dataRow["provider"]));
                    Ret = ReplaceString(Ret, "<surgery.anesthesiologist>", Convert.ToString(dataRow["anesthesiologist"]));
                    Ret = ReplaceString(Ret, "<surgery.anesthesiatype>", Convert.ToString(dataRow["anesthesiatype"]));
                    Ret = ReplaceString(Ret, "<surgery.nurse>", Convert.ToString(dataRow["nurse"]));
                    Ret = ReplaceString(Ret, "<surgery.assistant>", Convert.ToString(dataRow["nurse"]));
                    Ret = ReplaceString(Ret, "<surgery.coordinator>", Convert.ToString(dataRow["coordinator"]));
                    Ret = ReplaceString(Ret, "<surgery.referringprovider>", Convert.ToString(dataRow["refprovider"]));
                    Ret = ReplaceString(Ret, "<surgery.reason>", Convert.ToString(dataRow["reason"]));
                    Ret = ReplaceString(Ret, "<surgery.comments>", Convert.ToString(dataRow["comments"]));
                    Ret = ReplaceString(Ret, "<surgery.comment>", Convert.ToString(dataRow["comments"]));
                    // The day count is whatever GetElapsedTimeDays makes of the surgery date; its
                    // format is set by that helper.
                    Ret = ReplaceString(Ret, "<surgery.postsurgerydays>", GetElapsedTimeDays(Convert.ToDateTime(dataRow["surgerydate"])));

                    // This is the same set of values again for templates written with the
                    // mrsurgery prefix.
                    Ret = ReplaceString(Ret, "<mrsurgery.surgerydate>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortDateString());
                    Ret = ReplaceString(Ret, "<mrsurgery.time>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortTimeString());
                    Ret = ReplaceString(Ret, "<mrsurgery.facility>", Convert.ToString(dataRow["facility"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.provider>", Convert.ToString(dataRow["provider"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.anesthesiologist>", Convert.ToString(dataRow["anesthesiologist"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.anesthesiatype>", Convert.ToString(dataRow["anesthesiatype"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.nurse>", Convert.ToString(dataRow["nurse"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.assistant>", Convert.ToString(dataRow["nurse"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.coordinator>", Convert.ToString(dataRow["coordinator"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.referringprovider>", Convert.ToString(dataRow["refprovider"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.reason>", Convert.ToString(dataRow["reason"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.comments>", Convert.ToString(dataRow["comments"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.comment>", Convert.ToString(dataRow["comments"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.postsurgerydays>", GetElapsedTimeDays(Convert.ToDateTime(dataRow["surgerydate"])));
                }
                else
                {
                    // With no surgery row, every surgery tag is blanked so the output shows no raw
                    // placeholders.
                    Ret = ReplaceString(Ret, "<surgery.surgerydate>", "");
                    Ret = ReplaceString(Ret, "<surgery.time>", "");
                    Ret = ReplaceString(Ret, "<surgery.facility>", "");
                    Ret = ReplaceString(Ret, "<surgery.provider>", "");
                    Ret = ReplaceString(Ret, "<surgery.anesthesiologist>", "");
                    Ret = ReplaceString(Ret, "<surgery.anesthesiatype>", "");
                    Ret = ReplaceString(Ret, "<surgery.nurse>", "");
                    Ret = ReplaceString(Ret, "<surgery.assistant>", "");
                    Ret = ReplaceString(Ret, "<surgery.coordinator>", "");
                    Ret = ReplaceString(Ret, "<surgery.referringprovider>", "");
                    Ret = ReplaceString(Ret, "<surgery.reason>", "");
                    Ret = ReplaceString(Ret, "<surgery.comments>", "");
                    Ret = ReplaceString(Ret, "<surgery.comment>", "");
                    Ret = ReplaceString(Ret, "<surgery.postsurgerydays>", "");

                    Ret = ReplaceString(Ret, "<mrsurgery.surgerydate>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.time>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facility>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.provider>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.anesthesiologist>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.anesthesiatype>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.nurse>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.assistant>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.coordinator>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.referringprovider>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.reason>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.comments>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.comment>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.postsurgerydays>", "");

                }

                // The dataRow parameter is reused to hold the provider row. The surgery row is not
                // read after this point.
                dataRow = Client.Providers.GetById(ProviderId);
                if (dataRow != null)
                {
                    Ret = ReplaceString(Ret, "<surgery.provideraddress>", dataRow["Address"].ToString());
                    Ret = ReplaceString(Ret, "<surgery.providercity>", dataRow["City"].ToString());
                    Ret = ReplaceString(Ret, "<surgery.providerstate>", dataRow["State"].ToString());
                    // Zip and Zip4 are joined with nothing between them, so "12345" and "6789"
                    // become "123456789".
                    Ret = ReplaceString(Ret, "<surgery.providerzip>", dataRow["Zip"].ToString() + dataRow["Zip4"].ToString());
                    // Phone and fax numbers go through GetPhoneFromString before they are
                    // inserted.
                    Ret = ReplaceString(Ret, "<surgery.providerphone>", GetPhoneFromString(dataRow["Phone"].ToString()));
                    Ret = ReplaceString(Ret, "<surgery.providerfax>", GetPhoneFromString(dataRow["Fax"].ToString()));

                    Ret = ReplaceString(Ret, "<mrsurgery.provideraddress>", dataRow["Address"].ToString());
                    Ret = ReplaceString(Ret, "<mrsurgery.providercity>", dataRow["City"].ToString());
                    Ret = ReplaceString(Ret, "<mrsurgery.providerstate>", dataRow["State"].ToString());
                    Ret = ReplaceString(Ret, "<mrsurgery.providerzip>", dataRow["Zip"].ToString() + dataRow["Zip4"].ToString());
                    Ret = ReplaceString(Ret, "<mrsurgery.providerphone>", GetPhoneFromString(dataRow["Phone"].ToString()));
                    Ret = ReplaceString(Ret, "<mrsurgery.providerfax>", GetPhoneFromString(dataRow["Fax"].ToString()));
                }
                else
                {
                    // If the provider lookup finds nothing, which can include the -1 case, the
                    // provider tags are blanked.
                    Ret = ReplaceString(Ret, "<surgery.provideraddress>", "");
                    Ret = ReplaceString(Ret, "<surgery.providercity>", "");
                    Ret = ReplaceString(Ret, "<surgery.providerstate>", "");
                    Ret = ReplaceString(Ret, "<surgery.providerzip>", "");
                    Ret = ReplaceString(Ret, "<surgery.providerphone>", "");
                    Ret = ReplaceString(Ret, "<surgery.providerfax>", "");

                    Ret = ReplaceString(Ret, "<mrsurgery.provideraddress>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.providercity>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.providerstate>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.providerzip>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.providerphone>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.providerfax>", "");
                }

                // A separate variable holds the facility row, looked up with the facility id read
                // from the surgery row.
                DataRow Row = Client.ServiceFacilities.GetById(FacilityId);
                if (Row != null)
                {
                    Ret = ReplaceString(Ret, "<surgery.facilityaddress>", Convert.ToString(Row["address"]));
                    Ret = ReplaceString(Ret, "<surgery.facilitycity>", Convert.ToString(Row["city"]));
                    Ret = ReplaceString(Ret, "<surgery.facilitystate>", Convert.ToString(Row["state"]));
                    Ret = ReplaceString(Ret, "<surgery.facilityzip>", Convert.ToString(Row["zip"]) + Convert.ToString(Row["zip4"]));
                    Ret = ReplaceString(Ret, "<surgery.facilityphone>", GetPhoneFromString(Convert.ToString(Row["phone"])));
                    Ret = ReplaceString(Ret, "<surgery.facilityfax>", GetPhoneFromString(Convert.ToString(Row["fax"])));

                    Ret = ReplaceString(Ret, "<mrsurgery.facilityaddress>", Convert.ToString(Row["address"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.facilitycity>", Convert.ToString(Row["city"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.facilitystate>", Convert.ToString(Row["state"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityzip>", Convert.ToString(Row["zip"]) + Convert.ToString(Row["zip4"]));
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityphone>", GetPhoneFromString(Convert.ToString(Row["phone"])));
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityfax>", GetPhoneFromString(Convert.ToString(Row["fax"])));
                }
                else
                {
                    // If the facility lookup finds nothing, the facility tags are blanked so the
                    // template stays free of tags.
                    Ret = ReplaceString(Ret, "<surgery.facilityaddress>", "");
                    Ret = ReplaceString(Ret, "<surgery.facilitycity>", "");
                    Ret = ReplaceString(Ret, "<surgery.facilitystate>", "");
                    Ret = ReplaceString(Ret, "<surgery.facilityzip>", "");
                    Ret = ReplaceString(Ret, "<surgery.facilityphone>", "");
                    Ret = ReplaceString(Ret, "<surgery.facilityfax>", "");

                    Ret = ReplaceString(Ret, "<mrsurgery.facilityaddress>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facilitycity>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facilitystate>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityzip>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityphone>", "");
                    Ret = ReplaceString(Ret, "<mrsurgery.facilityfax>", "");
                }

                // The trailing space is added only to a non-empty template result.
                return Ret + " ";
            }

            // When the template is empty, the result is "" whatever the row holds. GetAllSurgeries
            // then adds no separator until some earlier result is non-empty.
            return "";
        }

        /// <summary>
        /// Fills object id 28's template for one pre-certification row. The same values are also
        /// written, as &lt;mrprecert.*&gt; tags, straight into fullTextControl2. The second set
        /// includes an authorization value that the returned text does not have. The template must
        /// not be null, because its Length is read. When it is empty, only the control's tags are
        /// blanked and "" is returned.
        /// </summary>
        public string GetPreCertification(DataRow dataRow, DataRow dataRowProcCodes, DataSet dataSet, FullTextControl fullTextControl2)
        {
            string Ret = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 28);
            // FacilityId stays -1 when dataRow is null, and the location lookup below is still
            // made with it.
            int FacilityId = -1;
            string ProcedureString = "";

            // Row values are only filled in when the template has text.
            if (Ret.Length > 0)
            {
                if (dataRow != null)
                {
                    String CertStatus = "";
                    String DiagCodes = "";
                    // The facility comes from the procfacilityid column. The numeric certstatus
                    // code is turned into a word by the switch below.
                    FacilityId = Convert.ToInt32(dataRow["procfacilityid"]);
                    int CertificationStatusId = Convert.ToInt32(dataRow["certstatus"]);

                    // Codes 0 to 3 map to a label. Any other code leaves CertStatus as "", so the
                    // status tag becomes empty.
                    switch (CertificationStatusId)
                    {
                        case 0:
                            CertStatus = "Open";
                            break;
                        case 1:
                            CertStatus = "Approved";
                            break;
                        case 2:
                            CertStatus = "Denied";
                            break;
                        case 3:
                            CertStatus = "Not Required";
                            break;
                    }

                    // Columns diagcode1 to diagcode8 are read in order, blank ones are skipped,
                    // and the rest are joined with ", ". For example, "A", "", "B" and five blanks
                    // give "A, B". A DBNull column turns into "" through ToString, so it is
                    // skipped as blank. Codes are trimmed only for the emptiness check and are
                    // inserted as stored.
                    for (int i = 1; i <= 8; i++)
                    {
                        String DiagCode = dataRow["diagcode" + i.ToString()].ToString();
                        if (DiagCode.Trim().Length > 0)
                        {
                            if (DiagCodes.Length > 0) DiagCodes += ", ";
                            DiagCodes += DiagCode;
                        }
                    }

                    Ret = ReplaceString(Ret, "<precertification.opendate>", Convert.ToDateTime(dataRow["precertificationdate"]).ToShortDateString());
                    Ret = ReplaceString(Ret, "<precertification.name>", dataRow["precertificationname"].ToString());
                    Ret = ReplaceString(Ret, "<precertification.status>", CertStatus);
                    Ret = ReplaceString(Ret, "<precertification.insref#>", dataRow["insuranceid"].ToString());
                    Ret = ReplaceString(Ret, "<precertification.reason>", dataRow["reason"].ToString());
                    Ret = ReplaceString(Ret, "<precertification.comments>", dataRow["comments"].ToString());
                    Ret = ReplaceString(Ret, "<precertification.diagcodes>", DiagCodes);

                    // These writes go to the control rather than to Ret, so they take effect even
                    // though Ret is returned separately.
                    fullTextControl2.Replace("<mrprecert.opendate>", Convert.ToDateTime(dataRow["precertificationdate"]).ToShortDateString());
                    fullTextControl2.Replace("<mrprecert.name>", dataRow["precertificationname"].ToString());
                    fullTextControl2.Replace("<mrprecert.status>", CertStatus);
                    fullTextControl2.Replace("<mrprecert.insref#>", dataRow["insuranceid"].ToString());
                    fullTextControl2.Replace("<mrprecert.reason>", dataRow["reason"].ToString());
                    fullTextControl2.Replace("<mrprecert.comments>", dataRow["comments"].ToString());
                    fullTextControl2.Replace("<mrprecert.diagcodes>", DiagCodes);
                    fullTextControl2.Replace("<mrprecert.authorization>", dataRow["Authorization"].ToString());
                }
                else
                {
                    // Without a row, the location tag is blanked here as well. That leaves nothing
                    // for the location lookup below to fill in, either in Ret or in the control.
                    Ret = ReplaceString(Ret, "<precertification.opendate>", "");
                    Ret = ReplaceString(Ret, "<precertification.name>", "");
                    Ret = ReplaceString(Ret, "<precertification.status>", "");
                    Ret = ReplaceString(Ret, "<precertification.insref#>", "");
                    Ret = ReplaceString(Ret, "<precertification.location>", "");
                    Ret = ReplaceString(Ret, "<precertification.reason>", "");
                    Ret = ReplaceString(Ret, "<precertification.comments>", "");
                    Ret = ReplaceString(Ret, "<precertification.diagcodes>", "");

                    fullTextControl2.Replace("<mrprecert.opendate>", "");
                    fullTextControl2.Replace("<mrprecert.name>", "");
                    fullTextControl2.Replace("<mrprecert.status>", "");
                    fullTextControl2.Replace("<mrprecert.insref#>", "");
                    fullTextControl2.Replace("<mrprecert.location>", "");
                    fullTextControl2.Replace("<mrprecert.reason>", "");
                    fullTextControl2.Replace("<mrprecert.comments>", "");
                    fullTextControl2.Replace("<mrprecert.diagcodes>", "");
                    fullTextControl2.Replace("<mrprecert.authorization>", "");
                }

                // The location is looked up once, after both branches, and the name goes into both
                // the text and the control.
                var local_ServiceFacilitiesName = Client.ServiceFacilities.GetNameById(FacilityId);
                Ret = ReplaceString(Ret, "<precertification.location>", local_ServiceFacilitiesName);
                fullTextControl2.Replace("<mrprecert.location>", local_ServiceFacilitiesName);

                // Only the first column of the procedure-code row is used; a null row gives "".
                ProcedureString = dataRowProcCodes == null ? "" : Convert.ToString(dataRowProcCodes[0]);

                Ret = ReplaceString(Ret, "<precertification.procedures>", ProcedureString);
                fullTextControl2.Replace("<mrprecert.procedures>", ProcedureString);
            }
            else
            {
                // The replacements on Ret have no effect here because the method returns "". The
                // control's tags are still cleared, so it is not left with raw tags.
                Ret = ReplaceString(Ret, "<precertification.opendate>", "");
                Ret = ReplaceString(Ret, "<precertification.name>", "");
                Ret = ReplaceString(Ret, "<precertification.status>", "");
                Ret = ReplaceString(Ret, "<precertification.insref#>", "");
                Ret = ReplaceString(Ret, "<precertification.location>", "");
                Ret = ReplaceString(Ret, "<precertification.reason>", "");
                Ret = ReplaceString(Ret, "<precertification.comments>", "");
                Ret = ReplaceString(Ret, "<precertification.diagcodes>", "");
                Ret = ReplaceString(Ret, "<precertification.procedures>", "");

                fullTextControl2.Replace("<mrprecert.opendate>", "");
                fullTextControl2.Replace("<mrprecert.name>", "");
                fullTextControl2.Replace("<mrprecert.status>", "");
                fullTextControl2.Replace("<mrprecert.insref#>", "");
                fullTextControl2.Replace("<mrprecert.location>", "");
                fullTextControl2.Replace("<mrprecert.reason>", "");
                fullTextControl2.Replace("<mrprecert.comments>", "");
                fullTextControl2.Replace("<mrprecert.diagcodes>", "");
                fullTextControl2.Replace("<mrprecert.procedures>", "");
                fullTextControl2.Replace("<mrprecert.authorization>", "");
                return "";
            }

            return Ret + " ";
        }

        /// <summary>
        /// Joins every allergy row's GetAllergy text. The separator is a blank line when line
        /// breaks are on for object id 3, and ", " otherwise. A separator is added only once Ret
        /// holds text. So results "A", "", "B" give "A, , B", while leading empty results add
        /// nothing.
        /// </summary>
        public string GetAllAllergies(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 3)) Delimiter = "\n\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += Delimiter;
                }

                Ret += GetAllergy(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Works like GetAllAllergies and reads the same setting, but uses a single newline as the
        /// line-break separator.
        /// </summary>
        public string GetCurrentAllergies(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 3)) Delimiter = "\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += Delimiter;
                }

                Ret += GetAllergy(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Immunization texts are always joined with ", "; no line-break setting is read.
        /// </summary>
        public string GetAllImmunizations(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += ", ";
                }

                Ret += GetImmunization(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Diagnosis texts are joined with a blank line when line breaks are on for object id 7,
        /// and with ", " otherwise.
        /// </summary>
        public string GetAllDiagnosis(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 7)) Delimiter = "\n\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0) Ret += Delimiter;

                Ret += GetDiagnosis(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// The body is the same as GetAllDiagnosis. Which diagnoses appear depends only on the
        /// table the caller passes.
        /// </summary>
        public string GetCurrentDiagnosis(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 7)) Delimiter = "\n\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0) Ret += Delimiter;

                Ret += GetDiagnosis(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Hospitalization texts are always joined with ", ".
        /// </summary>
        public string GetAllHospitalizations(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += ", ";
                }

                Ret += GetHospitalization(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Reads the line-break setting for object id 24, the same id GetMedication uses for its
        /// template, and uses a single newline when it is on.
        /// </summary>
        public string GetCurrentMedications(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 24)) Delimiter = "\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += Delimiter;
                }

                Ret += GetMedication(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Fills object id 24's template for one medication row, with newlines flattened to spaces.
        /// A null row or an empty template gives "". Otherwise the result is the filled text plus a
        /// trailing space.
        /// </summary>
        public string GetMedication(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string Ret = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 24).Replace("\n", " ");
                if (!string.IsNullOrEmpty(Ret))
                {
                    int ProviderId = -1;

                    // ProviderId must be numeric, because DBNull would throw. Ids of 0 or less
                    // skip the provider-name lookup below.
                    ProviderId = Convert.ToInt32(dataRow["ProviderId"]);

                    Ret = ReplaceString(Ret, "<Medication.Name>", Convert.ToString(dataRow["medname"]));
                    Ret = ReplaceString(Ret, "<Medication.Date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));
                    Ret = ReplaceString(Ret, "<Medication.Instructions>", Convert.ToString(dataRow["Instructions"]));

                    // The provider name is looked up only for a positive id. Otherwise the tag is
                    // left for the clearing pass below.
                    if (ProviderId > 0)
                    {
                        string ProviderName = Client.Providers.GetNameById(ProviderId);
                        Ret = ReplaceString(Ret, "<Medication.Provider>", ProviderName);
                    }

                    // This clearing pass must come after the filling. It only blanks tags the
                    // filling left behind, mainly the provider tag when the id was 0 or less.
                    Ret = ReplaceString(Ret, "<Medication.Name>", "");
                    Ret = ReplaceString(Ret, "<Medication.Date>", "");
                    Ret = ReplaceString(Ret, "<Medication.Instructions>", "");
                    Ret = ReplaceString(Ret, "<Medication.Provider>", "");

                    return Ret + " ";
                }
            }

            return "";
        }

        /// <summary>
        /// Procedure texts are joined with a blank line when line breaks are on for object id 8,
        /// and with ", " otherwise.
        /// </summary>
        public string GetAllProcedures(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 8)) Delimiter = "\n\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += Delimiter;
                }

                Ret += GetProcedure(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Surgery texts are always joined with ", ", even though each one already ends with a
        /// space.
        /// </summary>
        public string GetAllSurgeries(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += ", ";
                }

                Ret += GetSurgery(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Social-history texts are joined with a blank line when line breaks are on for object id
        /// 32, and with ", " otherwise.
        /// </summary>
        public string GetAllSocialHistory(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            string Delimiter = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 32)) Delimiter = "\n\n";

            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += Delimiter;
                }

                Ret += GetClinicalsocialHistory(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Fills object id 32's template for one social-history row. Unlike most formatters here,
        /// it does not flatten newlines and adds no trailing space. With a null row the date is
        /// blank, both ids stay -1, and the lookups below still run with -1.
        /// </summary>
        public string GetClinicalsocialHistory(DataRow dataRow, DataSet dataSet)
        {
            string lSnippetText;

            lSnippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 32);
            int iSmokingStatusId = -1;
            int iSocialHistoryDescriptionId = -1;
            string entryDate = String.Empty;
            string historyDescription = String.Empty;
            string smokingStatusRecode = String.Empty;
            string Comments = String.Empty;
            // The flag marks a placeholder entry. It is set when both ids are 0 and the comments
            // read "none indicated", ignoring case and surrounding spaces.
            bool bEmptySocialHistoryItem = false;

            if (dataRow != null)
            {

                entryDate = Convert.ToDateTime(dataRow["EntryDate"]).ToShortDateString();
                Comments = Convert.ToString(dataRow["Comments"]);

                iSmokingStatusId = Convert.ToInt32(dataRow["smokingstatusid"]);
                iSocialHistoryDescriptionId = Convert.ToInt32(dataRow["socialhistorydescriptionid"]);
                // For such an entry the lookups are skipped and the comments text is shown as the
                // description.
                if (iSocialHistoryDescriptionId == 0 && iSmokingStatusId == 0 && Comments.ToLower().Trim() == "none indicated")  bEmptySocialHistoryItem = true;
            }

            // The entry date is filled in either case: the row's short date, or "" when there is
            // no row.
            lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.EntryDate>", entryDate);

            if (!bEmptySocialHistoryItem)
            {
                // The smoking-status text is the recode and the label joined by a space. If no
                // status row is found, it stays "".
                DataRow SocialStatusRow = Client.SmokingStatus.GetById(iSmokingStatusId);
                if (SocialStatusRow != null)
                {
                    smokingStatusRecode = Convert.ToString(SocialStatusRow["recode"]) + " " + Convert.ToString(SocialStatusRow["label"]);
                }

                // The description label is looked up by id. For a null row this happens with -1.
                historyDescription = Client.SocialHistoryDescriptions.GetLabelById(iSocialHistoryDescriptionId);

                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.Description>", historyDescription);
                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.SmokingStatus>", smokingStatusRecode);
                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.Comments>", Comments);
            }
            else
            {
                // For a placeholder entry, the "none indicated" text goes into the description
                // slot and the other two tags are blanked.
                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.Description>", Comments);
                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.SmokingStatus>", "");
                lSnippetText = ReplaceString(lSnippetText, "<SocialHistory.Comments>", "");
            }

            return lSnippetText;

        }

        /// <summary>
        /// Family-history texts are always joined with ", ".
        /// </summary>
        public string GetAllFamilyHistory(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += ", ";
                }

                Ret += GetFamilyHistory(dr, dataSet);
            }

            return Ret;
        }

        /// <summary>
        /// Fills object id 27's template for one family-history row, with newlines flattened. A
        /// null row or an empty template gives "". Otherwise the result is the filled text plus a
        /// trailing space.
        /// </summary>
        public string GetFamilyHistory(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string Ret = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 27).Replace("\n", " ");
                if (!string.IsNullOrEmpty(Ret))
                {
                    // The description and date are filled for every row, including "none
                    // indicated" rows.
                    Ret = ReplaceString(Ret, "<FamilyHistory.Description>", dataRow["label"].ToString());
                    Ret = ReplaceString(Ret, "<FamilyHistory.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // A label of "none indicated", ignoring case and surrounding spaces, blanks
                    // the relationship and comment. Only the statement itself is shown.
                    if (dataRow["label"].ToString().ToLower().Trim() != "none indicated")
                    {
                        Ret = ReplaceString(Ret, "<FamilyHistory.Relationship>", dataRow["relationship"].ToString());
                        Ret = ReplaceString(Ret, "<FamilyHistory.Comment>", dataRow["comments"].ToString());
                    }
                    else
                    {
                        Ret = ReplaceString(Ret, "<FamilyHistory.Relationship>", "");
                        Ret = ReplaceString(Ret, "<FamilyHistory.Comment>", "");
                    }
                    return Ret + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Pathology texts are always joined with ", ".
        /// </summary>
        public string GetAllPathology(DataTable dataTable, DataSet dataSet)
        {
            string Ret = "";
            foreach (DataRow dr in dataTable.Rows)
            {
                if (Ret.Length > 0)
                {
                    Ret += ", ";
                }
                Ret += GetPathology(dr, dataSet);
            }
            return Ret;
        }
        /// <summary>
        /// Fills object id 31's template for one pathology row. It uses string.Replace, which
        /// matches case-sensitively, instead of ReplaceString. There is no newline flattening and
        /// no trailing space. A null row gives "", and an empty template is returned as it came
        /// back.
        /// </summary>
        public string GetPathology(DataRow dataRow, DataSet dataSet)
        {
            string Ret = string.Empty;
            if (dataRow != null)
            {

                Ret = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 31);

                if (!string.IsNullOrEmpty(Ret))
                {
                    string pathologyDate = string.Empty;
                    string type = string.Empty;
                    string site = string.Empty;
                    string comments = string.Empty;

                    // PathologyDate must hold a date, because DBNull would throw in
                    // Convert.ToDateTime.
                    pathologyDate = GetDateFormat(Convert.ToDateTime(dataRow["PathologyDate"]));

                    if (dataRow["PathologyType"] != null)
                    {
                        type = Convert.ToString(dataRow["PathologyType"]);
                    }
                    if (dataRow["PathologySite"] != null)
                    {
                        site = Convert.ToString(dataRow["PathologySite"]);
                    }
                    // A DBNull in these columns becomes "" through Convert.ToString.
                    comments = Convert.ToString(dataRow["PathologyComments"]);

                    Ret = Ret.Replace("<Pathology.Date>", pathologyDate);
                    Ret = Ret.Replace("<Pathology.Type>", type);
                    Ret = Ret.Replace("<Pathology.Site>", site);
                    Ret = Ret.Replace("<Pathology.Comments>", comments);

                }
            }
            return Ret;
        }

        /// <summary>
        /// Builds one string for a table of problem rows from object id 14's template. Each row
        /// gets a fresh copy of the template, and the copies are joined with ", ". The template
        /// must not be null. An empty template, or a null or empty table, gives "".
        /// </summary>
        public string GetClinicalProblemsString(DataTable dataTable)
        {
            // iCnt only tells the first entry from the rest, so that no separator is put before
            // the first one.
            int iCnt = 0;
            string txtSnippet = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 14);
            string txtSnippet2 = "";
            string txtAllSnippet = "";

            if (txtSnippet.Length > 0)
            {
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        txtSnippet2 = txtSnippet;
                        // A problem of "none indicated" is compared after lower-casing but without
                        // trimming. Such a row keeps only its date and problem text, and every
                        // other tag is blanked.
                        if (Convert.ToString(dr["Problem"]).ToLower() == "none indicated")
                        {
                            txtSnippet2 = txtSnippet2.Replace("<Problem.Date>", GetDateFormat(Convert.ToDateTime(dr["entrydate"])));
                            txtSnippet2 = txtSnippet2.Replace("<Problem.StartDate>", "");
                            txtSnippet2 = txtSnippet2.Replace("<Problem.EndDate>", "");
                            txtSnippet2 = txtSnippet2.Replace("<Problem.Problem>", Convert.ToString(dr["Problem"]));
                            txtSnippet2 = txtSnippet2.Replace("<Problem.Comments>", "");
                            txtSnippet2 = txtSnippet2.Replace("<Problem.Active>", "");

                            txtSnippet2 = txtSnippet2.Replace("<Problem.InjuryDate>", "");
                            txtSnippet2 = txtSnippet2.Replace("<Problem.ClaimNumber>", "");
                            txtSnippet2 = txtSnippet2.Replace("<Problem.ClaimDescription>", "");
                        }
                        else
                        {
                            // The date and the start date both come from entrydate.
                            txtSnippet2 = txtSnippet2.Replace("<Problem.Date>", GetDateFormat(Convert.ToDateTime(dr["entrydate"])));

                            txtSnippet2 = txtSnippet2.Replace("<Problem.StartDate>", GetDateFormat(Convert.ToDateTime(dr["entrydate"])));
                            // An end date is shown only when CProblemId is positive and the year
                            // is after 1900. A stored year of 1900 or earlier counts as no end
                            // date.
                            if (Convert.ToInt32(dr["CProblemId"]) > 0)
                            {
                                if (Convert.ToDateTime(dr["EndDate"]).Year <= 1900)
                                {
                                    txtSnippet2 = txtSnippet2.Replace("<Problem.EndDate>", "");
                                }
                                else
                                {
                                    txtSnippet2 = txtSnippet2.Replace("<Problem.EndDate>", GetDateFormat(Convert.ToDateTime(dr["EndDate"])));
                                }
                            }
                            else
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.EndDate>", "");
                            }

                            // A DBNull problem is checked for explicitly and gives an empty
                            // problem tag.
                            if (dr["Problem"] == DBNull.Value)
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.Problem>", "");
                            }
                            else
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.Problem>", Convert.ToString(dr["Problem"]));
                            }

                            txtSnippet2 = txtSnippet2.Replace("<Problem.Comments>", Convert.ToString(dr["Comments"]));
                            // The active flag goes through CreateBoolString only for a positive
                            // CProblemId. Otherwise it is blank.
                            if (Convert.ToInt32(dr["CProblemId"]) > 0)
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.Active>", CreateBoolString(Convert.ToBoolean(dr["ActiveProblem"])));
                            }
                            else
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.Active>", "");
                            }

                            if (Convert.ToInt32(dr["CProblemId"]) > 0)
                            {
                                // An injury date is shown only for a year after 1901. Unlike the
                                // end date, a year of 1901 is blanked here too.
                                if (Convert.ToDateTime(dr["InjuryDate"]).Year > 1901)
                                {
                                    txtSnippet2 = txtSnippet2.Replace("<Problem.InjuryDate>", GetDateFormat(Convert.ToDateTime(dr["InjuryDate"])));
                                }
                                else
                                {
                                    txtSnippet2 = txtSnippet2.Replace("<Problem.InjuryDate>", "");
                                }
                            }
                            else
                            {
                                txtSnippet2 = txtSnippet2.Replace("<Problem.InjuryDate>", "");
                            }

                            // Claim fields are filled for every row that is not "none indicated",
                            // whatever its CProblemId.
                            txtSnippet2 = txtSnippet2.Replace("<Problem.ClaimNumber>", Convert.ToString(dr["ClaimNumber"]));
                            txtSnippet2 = txtSnippet2.Replace("<Problem.ClaimDescription>", Convert.ToString(dr["ClaimDescription"]));
                        }

                        // The first entry is added without a separator, and every later entry is
                        // prefixed with ", ".
                        if (iCnt == 0)
                        {
                            iCnt++;
                            txtAllSnippet += txtSnippet2;
                        }
                        else
                        {
                            txtAllSnippet = txtAllSnippet + ", " + txtSnippet2;
                        }
                    }
                }
            }
            return txtAllSnippet;
        }

    }
}
