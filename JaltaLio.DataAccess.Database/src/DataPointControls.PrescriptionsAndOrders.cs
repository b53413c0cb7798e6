/*
 * Builds printable prescription and lab-order text by loading a stored template snippet into a
 * FullTextControl and replacing its angle-bracket placeholders with values from the rows and
 * tables passed in, plus lookups made through Client. Each method creates its own control inside a
 * using block and reads the result with getText before the control is disposed. Scalar fields are
 * filled with Replace. Repeated item blocks are filled with ReplaceOne and then cleared with
 * Replace, and numbered slots are filled and then blanked up to a fixed count. A comma cleanup
 * runs last, and a filled form is returned with one trailing space.
 */
using Ionic.Zip;
using System;
using System.Data;
using System.Linq;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Fills the stored prescription template. The first row is preferred whenever its "Item"
        /// column is non-empty. Otherwise the patient's last prescription row is used. Returns ""
        /// when no template is stored. dataSet is not read.
        /// </summary>
        public string GetPrescription(DataRow dataRowLastPrescriptionPharmacyGuid, DataRow dataRowLastPatientPrescription, DataRow dataRowLastPatientPrescriptionFromPrescribeService, DataTable dataTablePrescriptionDetails, DataSet dataSet)
        {
            string sText = "";
            // The template is looked up by the Sources category and the Prescriptions source id.
            // When it is null or empty, the method returns at once without reading any argument,
            // so null rows and tables cause no error in that case. Every conversion below runs
            // only when a template exists, so the column rules described further down apply only
            // then.
            string PrescriptionFormText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.Sources, (int)SnippetSource.Prescriptions);
            if (!string.IsNullOrEmpty(PrescriptionFormText))
            {
                int iPrescriberId = -1;
                int iStaffId = -1;
                // ilineItemNumber counts detail rows. After the detail loop it becomes the first
                // slot number to blank, so it has to start at 0 for the first detail row to fill
                // Medication1. iPrescriberLocationId starts at 0 rather than -1 and reaches
                // GetPrescriberLocationAddressPhone unchanged when no prescription row is chosen.
                int iPrescriberLocationId = 0, ilineItemNumber = 0;

                string strPharmacyId = "";
                int iDoFacilityId = -1;
                bool isDoPrescription = false;
                string strTempName = "";
                // The control exists only inside this using block, so the filled text is read with
                // getText inside it. Every Replace below works on the one loaded template, and the
                // order of the calls decides which placeholders are still present when each one
                // runs.
                using (FullTextControl fullTextControl = new FullTextControl(Client))
                {
                    fullTextControl.Clear();
                    fullTextControl.setText(PrescriptionFormText);

                    if (dataRowLastPrescriptionPharmacyGuid != null)
                    {
                        // Convert.ToString turns a DBNull Item into an empty string, so a pharmacy
                        // row whose Item is null is treated like a missing pharmacy row, and the
                        // patient's own prescription row is used instead.
                        strPharmacyId = Convert.ToString(dataRowLastPrescriptionPharmacyGuid["Item"]);
                    }

                    DataRow rowPrescription = null;
                    // A non-empty "Item" value in the pharmacy-GUID row selects that row as the
                    // prescription source and marks it as a Do prescription. The prescriber is
                    // then looked up in Providers instead of Prescribers, and its
                    // ServiceFacilityId is passed on for the location.
                    if (strPharmacyId == "")
                    {
                        rowPrescription = dataRowLastPatientPrescription;
                    }
                    else
                    {
                        rowPrescription = dataRowLastPrescriptionPharmacyGuid;
                        isDoPrescription = true;
                    }

                    // On the Do path the chosen row is the pharmacy row, which is known to be
                    // non-null. The blank branch below is therefore reached only when the pharmacy
                    // row gives no Item and dataRowLastPatientPrescription is also null.
                    if (rowPrescription != null)
                    {
                        if (isDoPrescription)
                        {
                            // These columns are read only on the Do path. The patient-prescription
                            // row is never asked for ServiceFacilityId or Provider, so
                            // iDoFacilityId stays -1 and strTempName stays "" on that path.
                            iDoFacilityId = Convert.ToInt32(rowPrescription["ServiceFacilityId"]);
                            strTempName = rowPrescription["Provider"].ToString();
                        }

                        // If no row is available, the ids stay at -1 and 0. The prescriber lookup,
                        // the location lookup and the staff-name lookup then receive those values.
                        iPrescriberId = Convert.ToInt32(rowPrescription["PrescriberId"]);
                        iStaffId = Convert.ToInt32(rowPrescription["StaffId"]);
                        // Convert.ToInt32 throws on DBNull, so PrescriberId, StaffId and
                        // prescriberlocationid must hold numbers in whichever row was chosen. A
                        // null in any of them ends the whole fill with an exception instead of
                        // printing a blank field.
                        iPrescriberLocationId = Convert.ToInt32(rowPrescription["prescriberlocationid"]);
                        
                        // Values printed through ToString turn DBNull into an empty string, so
                        // these text fields print blank when their column is null. PrescribedDate
                        // is handled differently: Convert.ToDateTime throws on DBNull, and
                        // ToShortDateString formats the date with the current culture's short date
                        // pattern.
                        fullTextControl.Replace("<PrescriptionInfo.Prescription#>", rowPrescription["PrescriptionId"].ToString());
                        fullTextControl.Replace("<PrescriptionInfo.PrescriptionDate>", Convert.ToDateTime(rowPrescription["PrescribedDate"]).ToShortDateString());
                        fullTextControl.Replace("<PrescriptionInfo.Allergies>", rowPrescription["Allergies"].ToString());
                        // ReplaceNoTrim keeps the whitespace and line breaks of the multi-line
                        // comment text, while Replace is used for single-value fields.
                        fullTextControl.ReplaceNoTrim("<PrescriptionInfo.Comments>", rowPrescription["Comments"].ToString());

                        fullTextControl.Replace("<pharmacy.name>", rowPrescription["PharmName"].ToString());
                        fullTextControl.Replace("<pharmacy.city>", rowPrescription["PharmCity"].ToString());
                        // The location test trims, so a PharmLocation of only spaces counts as
                        // empty. For example, PharmLocation "Main St" with PharmAddress "12 Oak
                        // Rd" prints "Main St - 12 Oak Rd", while an empty location prints only
                        // "12 Oak Rd".
                        if (rowPrescription["PharmLocation"].ToString().Trim().Length > 0)
                        {
                            fullTextControl.Replace("<pharmacy.location>", rowPrescription["PharmLocation"].ToString() + " - " + rowPrescription["PharmAddress"].ToString());
                        }
                        else
                        {
                            fullTextControl.Replace("<pharmacy.location>", rowPrescription["PharmAddress"].ToString());
                        }
                        fullTextControl.Replace("<pharmacy.phone>", GetPhoneFromString(rowPrescription["PharmPhone"].ToString()));
                        fullTextControl.Replace("<pharmacy.fax>", GetPhoneFromString(rowPrescription["PharmFax"].ToString()));
                        // GetPhoneFromString is applied to the location-only and address values as
                        // well as the phone and fax values, so those strings receive the same
                        // formatting.
                        fullTextControl.Replace("<pharmacy.locationonly>", GetPhoneFromString(rowPrescription["PharmLocation"].ToString()));
                        fullTextControl.Replace("<pharmacy.address>", GetPhoneFromString(rowPrescription["PharmAddress"].ToString()));
                    }
                    else
                    {
                        // With no prescription row, each placeholder that the filled branch would
                        // have set is still replaced, here with an empty string, so no raw tag is
                        // left in the output. Comments again go through ReplaceNoTrim, which
                        // matches the call used when the row exists.
                        fullTextControl.Replace("<PrescriptionInfo.Prescription#>", "");
                        fullTextControl.Replace("<PrescriptionInfo.PrescriptionDate>", "");
                        fullTextControl.Replace("<PrescriptionInfo.Allergies>", "");
                        fullTextControl.ReplaceNoTrim("<PrescriptionInfo.Comments>", "");

                        fullTextControl.Replace("<pharmacy.name>", "");
                        fullTextControl.Replace("<pharmacy.city>", "");
                        fullTextControl.Replace("<pharmacy.location>", "");
                        fullTextControl.Replace("<pharmacy.phone>", "");
                        fullTextControl.Replace("<pharmacy.fax>", "");
                        fullTextControl.Replace("<pharmacy.locationonly>", "");
                        fullTextControl.Replace("<pharmacy.address>", "");
                    }
                    // This is the same empty-Item test that picked the row above, so this branch
                    // agrees with isDoPrescription. The id in iPrescriberId belongs to Prescribers
                    // on this path and to Providers on the other. The two tests must therefore
                    // change together, or the id would be looked up in the wrong table.
                    if (strPharmacyId == "")
                    {
                        // When no prescription row was chosen, iPrescriberId is still -1 here.
                        // Whatever GetById returns for that id decides the branch, and a null
                        // result takes the blank fallback.
                        DataRow rowPresriber = Client.Prescribers.GetById(iPrescriberId);
                        if (rowPresriber != null)
                        {
                            // The Prescribers row supplies the lower-case prescriber and
                            // statelicense columns, while the Providers row on the Do path
                            // supplies Provider and License. Convert.ToString prints a DBNull
                            // value in either row as an empty string.
                            fullTextControl.Replace("<prescriptioninfo.prescribedby>", Convert.ToString(rowPresriber["prescriber"]));
                            fullTextControl.Replace("<prescriptioninfo.statelicense>", Convert.ToString(rowPresriber["statelicense"]));
                        }
                        else
                        {
                            // If the prescriber record is missing, the Provider column of the Do
                            // row is used as a fallback. On the non-Do path strTempName is always
                            // "", so the name prints blank.
                            fullTextControl.Replace("<prescriptioninfo.prescribedby>", strTempName);
                            // With no Prescribers record, the license tag is cleared so that it
                            // does not appear raw in the form.
                            fullTextControl.Replace("<prescriptioninfo.statelicense>", "");
                        }
                    }
                    else
                    {
                        // On the Do path the provider is fetched from Providers with the
                        // PrescriberId column value read from the pharmacy row.
                        DataRow rowPresriberDo = Client.Providers.GetById(iPrescriberId);
                        if (rowPresriberDo != null)
                        {
                            fullTextControl.Replace("<prescriptioninfo.prescribedby>", Convert.ToString(rowPresriberDo["Provider"]));
                            fullTextControl.Replace("<prescriptioninfo.statelicense>", Convert.ToString(rowPresriberDo["License"]));
                        }
                        else
                        {
                            // Here the fallback name is the Provider text read from the Do row
                            // itself, so a Do prescription still prints a prescriber name when the
                            // Providers record is missing. Only the license is left blank.
                            fullTextControl.Replace("<prescriptioninfo.prescribedby>", strTempName);
                            fullTextControl.Replace("<prescriptioninfo.statelicense>", "");
                        }
                    }

                    string strAddress = "", strPhone = "", strFax = "";
                    // The three ref strings start empty, so any value the helper leaves unchanged
                    // prints as blank. Both ids are passed on every call, and on the non-Do path
                    // iDoFacilityId is still -1.
                    GetPrescriberLocationAddressPhone(iPrescriberLocationId, iDoFacilityId, ref strAddress, ref strPhone, ref strFax);

                    // The location address, phone and fax come only from
                    // GetPrescriberLocationAddressPhone, not from any row read in this method.
                    fullTextControl.Replace("<prescriptionlocation.locationaddress>", strAddress);
                    fullTextControl.Replace("<prescriptionlocation.locationphone>", strPhone);
                    fullTextControl.Replace("<prescriptionlocation.locationfax>", strFax);
                    // Staff.GetNameById receives -1 when no prescription row was chosen, and
                    // whatever it returns is inserted as the staff value.
                    fullTextControl.Replace("<prescriptioninfo.staff>", Client.Staff.GetNameById(iStaffId));

                    // A null or empty details table skips the loop and leaves ilineItemNumber at
                    // 0. Numbered slots 1 to 8 are then blanked, and the item tags are left for
                    // the Replace calls after the loop.
                    if (dataTablePrescriptionDetails != null && dataTablePrescriptionDetails.Rows.Count > 0)
                    {
                        // Rows are taken in the table's current order. That order fixes both the
                        // slot numbers and which repeated item block each row fills.
                        foreach (DataRow dataRowPrescriptionDetail in dataTablePrescriptionDetails.Rows)
                        {
                            // The counter is advanced before it is used, so the first row builds
                            // the placeholder <prescriptioninfo.Medication1>, the second builds
                            // Medication2, and so on.
                            ilineItemNumber++;

                            string itemNumberName = "Medication" + ilineItemNumber;
                            string itemValue = "";

                            // ToString turns a DBNull dispense value into an empty string, which
                            // then takes the "#0" branch below. A null column therefore prints
                            // "#0" instead of failing.
                            string strDispense = dataRowPrescriptionDetail["dispense"].ToString();
                            // An empty dispense value, or the unselected UI value with spaces and
                            // case ignored, becomes "#0". Any other value gets a "#" prefix when
                            // it lacks one. For example, "30" becomes "#30".
                            if ((strDispense.Replace(" ", "").ToLower() == "<selectdispense>") || (strDispense.Trim().Length == 0))
                            {
                                // "#0" is the value placed in both the numbered slot and the item
                                // block, so the dispense part of the combined text is never empty.
                                strDispense = "#0";
                            }
                            else
                            {
                                // The "#" test trims first, so a value such as " #30" already
                                // counts as prefixed and is left unchanged.
                                if (!strDispense.Trim().StartsWith("#"))
                                {
                                    strDispense = "#" + strDispense;
                                }
                            }
                            string strRefills = dataRowPrescriptionDetail["refills"].ToString();
                            // Refills follow the same pattern. For example, "2" becomes "2
                            // Refills" and an empty value becomes "0 Refills". A value that
                            // already contains "refills" in any case is left as it is.
                            if ((strRefills.Replace(" ", "").ToLower() == "<selectrefill>") || (strRefills.Trim().Length == 0))
                            {
                                // After these checks neither dispense nor refills is empty, so
                                // only the medication name and the instructions can leave an empty
                                // part in the combined text. For example, empty instructions give
                                // "Aspirin, , #30, 2 Refills", which the final cleanup turns into
                                // "Aspirin #30, 2 Refills".
                                strRefills = "0 Refills";
                            }
                            else
                            {
                                if (!strRefills.Trim().ToLower().Contains("refills"))
                                {
                                    strRefills = strRefills + " Refills";
                                }
                            }
                            // This builds the combined slot text in the form "name, instructions,
                            // #dispense, N Refills". Empty parts leave ", ," runs that the cleanup
                            // at the end of the method collapses.
                            itemValue = dataRowPrescriptionDetail["medname"].ToString() + ", " + dataRowPrescriptionDetail["instructions"].ToString() + ", " + strDispense + ", " + strRefills;


                            // The same row feeds both template layouts. The numbered slot receives
                            // the combined text, while the <item.*> block receives each field on
                            // its own, so a template can use either layout.
                            fullTextControl.Replace("<prescriptioninfo." + itemNumberName + ">", itemValue);
                            // ReplaceOne fills only the first remaining <item.*> placeholder, so
                            // each detail row takes the next repeated item block of the template
                            // in document order. Rows with no block left are dropped from the item
                            // section.
                            fullTextControl.ReplaceOne("<item.medication>", dataRowPrescriptionDetail["MedName"].ToString());
                            fullTextControl.ReplaceOne("<item.instructions>", dataRowPrescriptionDetail["Instructions"].ToString());
                            // The item block receives the normalized dispense and refills text. A
                            // raw "30" therefore appears as "#30" in both layouts, and an empty
                            // value appears as "#0" or "0 Refills".
                            fullTextControl.ReplaceOne("<item.dispense>", strDispense);
                            fullTextControl.ReplaceOne("<item.refills>", strRefills);
                            // dosagetimeunits and dosagetimetype go through Convert.ToInt32, so a
                            // DBNull in either column throws and ends the fill.
                            // GetPrescriptionDetailDuration receives the unit count as its first
                            // argument and the type as its second.
                            fullTextControl.ReplaceOne("<item.duration>", GetPrescriptionDetailDuration(Convert.ToInt32(dataRowPrescriptionDetail["dosagetimeunits"]), Convert.ToInt32(dataRowPrescriptionDetail["dosagetimetype"])));
                            // ExpirationDate is converted with Convert.ToDateTime, so every detail
                            // row needs a non-null date, and the date prints in the current
                            // culture's short date form. NdcNumber and ScheduleLevel use ToString
                            // and print blank on DBNull.
                            fullTextControl.ReplaceOne("<item.expirationdate>", Convert.ToDateTime(dataRowPrescriptionDetail["ExpirationDate"]).ToShortDateString());
                            fullTextControl.ReplaceOne("<item.ndcnumber>", dataRowPrescriptionDetail["NdcNumber"].ToString());
                            fullTextControl.ReplaceOne("<item.schedulelevel>", dataRowPrescriptionDetail["ScheduleLevel"].ToString());

                        }
                    }
                    // Skips the slot just filled. If there were no detail rows this starts at 1,
                    // so slots 1 to 8 are blanked; after 3 rows it starts at 4 and blanks 4 to 8.
                    // Slots above 8 are never blanked.
                    ilineItemNumber++;
                    for (; ilineItemNumber < 9; ilineItemNumber++)
                    {
                        // The loop above builds "Medication" with a capital M and this one uses
                        // lowercase, so blanking unused slots depends on Replace matching
                        // placeholders without regard to case.
                        string itemNumberName = "medication" + ilineItemNumber;
                        string itemValue = "";
                        fullTextControl.Replace("<prescriptioninfo." + itemNumberName + ">", itemValue);
                    }
                    // Clears any <item.*> blocks that no detail row filled. This must come after
                    // the loop, because a Replace placed earlier would remove every block before
                    // ReplaceOne could fill it.
                    fullTextControl.Replace("<item.medication>", "");
                    fullTextControl.Replace("<item.instructions>", "");
                    fullTextControl.Replace("<item.dispense>", "");
                    fullTextControl.Replace("<item.refills>", "");
                    fullTextControl.Replace("<item.duration>", "");
                    fullTextControl.Replace("<item.expirationdate>", "");
                    fullTextControl.Replace("<item.ndcnumber>", "");
                    fullTextControl.Replace("<item.schedulelevel>", "");
                    // Cleans up separators left by empty values. For example, "Aspirin, , #0"
                    // becomes "Aspirin #0". It runs on the whole document, so literal ", ," text
                    // in the template is removed as well.
                    fullTextControl.Replace(", ,", "");
                    // Each cleanup pass is a Replace over the whole document, so it also reaches
                    // pharmacy, prescriber and comment text. For example, a comment containing
                    // ",," loses that pair as well.
                    fullTextControl.Replace(",,", "");
                    // The comma-before-period pairs are handled after the double-comma pairs. For
                    // example, "Aspirin, ." becomes "Aspirin.", and the next line handles ",."
                    // written without a space.
                    fullTextControl.Replace(", .", ".");
                    fullTextControl.Replace(",.", ".");

                    // The trailing space is always appended to a filled form. An empty template
                    // returns "" instead, so callers can tell the two cases apart.
                    sText = fullTextControl.getText() + " ";
                }
            }
            else
            {
                return "";
            }

            return sText;
        }
        /// <summary>
        /// Fills the stored order template with order, account, provider, billing, diagnosis,
        /// service, histology-jar and microbiology data. Returns "" when no template is stored.
        /// dataSet is not read.
        /// </summary>
        public string GetOrder(DataRow dataRowLastPatientOrder, DataRow dataRowReferringDoctorId, DataTable dataTablePatientOrderDiagnoses, DataTable dataTablePatientOrderServices, DataTable dataTablePatientOrderHistology, DataSet dataSet)
        {
            string sText = "";
            // The lookup is the same as for the prescription form but uses the Orders source id.
            // Arguments are read only after a template is found, so with no template the method
            // returns "" even when every row and table is null.
            string strOrderFormText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.Sources, (int)SnippetSource.Orders);
            if (!string.IsNullOrEmpty(strOrderFormText))
            {
                // A new control is created on each call and disposed when the block ends, so
                // nothing filled for one order carries over to another.
                using (FullTextControl fullTextControl = new FullTextControl(Client))
                {
                    fullTextControl.Clear();
                    fullTextControl.setText(strOrderFormText);
                    // These locals hold the order row's codes and flags so that the later blocks
                    // can run whether or not a row exists. With no row, ilab stays 0 and the
                    // status and bill codes stay 0, which matches none of the literal codes 1 to 3
                    // or 1 to 8 tested later.
                    int ilab = 0;
                    int iHospitalPatientStatus = 0;
                    int iProvider = -1;
                    int iReferringProviderId = -1;
                    int iBillType = 0;
                    bool isSecondaryInsuranceInformationAttached = false;
                    bool isIncludeInsuranceCardCopy = false;
                    int iHistologyClinicalPhotoAttached = 0;
                    int iSpecimenFor = 0;
                    string strSpecimenForOther = string.Empty;
                    bool isMicrobiologyAerobicBacterial = false;
                    bool isMicrobiologyFungus = false;
                    bool isMicrobiologyViral = false;
                    string strMicrobiologyOther = string.Empty;

                    // A null order row leaves every flag false and every id at its default, so all
                    // checkboxes are cleared and the lookups receive -1.
                    DataRow DataRowLocal = dataRowLastPatientOrder;
                    if (DataRowLocal != null)
                    {
                        // Convert.ToInt16 throws OverflowException above 32767 and
                        // InvalidCastException on DBNull. HospitalPatientStatus,
                        // HistologyClinicalPhotoAttached, SpecimenForId and Interface must
                        // therefore be small, non-null numbers. The results are widened back to
                        // int for the comparisons below.
                        iHospitalPatientStatus = Convert.ToInt16(DataRowLocal["HospitalPatientStatus"]);
                        iProvider = Convert.ToInt32(DataRowLocal["providerid"]);
                        iReferringProviderId = Convert.ToInt32(DataRowLocal["ReferringProviderId"]);
                        iBillType = Convert.ToInt32(DataRowLocal["BillType"]);
                        // Convert.ToBoolean also throws on DBNull, so each of the five flag
                        // columns read here must hold a value whenever an order row is passed.
                        isSecondaryInsuranceInformationAttached = Convert.ToBoolean(DataRowLocal["SecondaryInsuranceInformationAttached"]);
                        isIncludeInsuranceCardCopy = Convert.ToBoolean(DataRowLocal["IncludeInsuranceCardCopy"]);
                        iHistologyClinicalPhotoAttached = Convert.ToInt16(DataRowLocal["HistologyClinicalPhotoAttached"]);
                        iSpecimenFor = Convert.ToInt16(DataRowLocal["SpecimenForId"]);
                        // SpecimenForOther and MicrobiologyOther use ToString, so a null free-text
                        // column prints blank instead of throwing.
                        strSpecimenForOther = DataRowLocal["SpecimenForOther"].ToString();
                        // Interface is the lab code compared later with INTERFACE.LabCorp to
                        // decide whether the account fields are filled.
                        ilab = Convert.ToInt16(DataRowLocal["Interface"]);
                        isMicrobiologyAerobicBacterial = Convert.ToBoolean(DataRowLocal["MicrobiologyAerobicBacterial"]);
                        isMicrobiologyFungus = Convert.ToBoolean(DataRowLocal["MicrobiologyFungus"]);
                        isMicrobiologyViral = Convert.ToBoolean(DataRowLocal["MicrobiologyViral"]);
                        strMicrobiologyOther = DataRowLocal["MicrobiologyOther"].ToString();

                        // OrderId passes through Convert.ToInt32 before printing, so a value held
                        // as a decimal such as 1234.0 prints as 1234, without its fraction. Both
                        // dates use the current culture's short date form, and a DBNull date
                        // throws.
                        fullTextControl.Replace("<orderinfo.requisitionnumber>", Convert.ToInt32(DataRowLocal["OrderId"]).ToString());
                        fullTextControl.Replace("<orderinfo.orderdate>", Convert.ToDateTime(DataRowLocal["orderdate"]).ToShortDateString());
                        fullTextControl.Replace("<orderinfo.collectiondate>", Convert.ToDateTime(DataRowLocal["CollectionDate"]).ToShortDateString());
                        fullTextControl.Replace("<orderinfo.specimens#>", Convert.ToInt16(DataRowLocal["SpecimensNumber"]).ToString());
                        fullTextControl.Replace("<Histology.Site>", DataRowLocal["HistologySite"].ToString());
                        fullTextControl.ReplaceNoTrim("<orderinfo.clinicaldata>", DataRowLocal["ClinicalData"].ToString());
                        fullTextControl.ReplaceNoTrim("<orderinfo.comments>", DataRowLocal["comments"].ToString());
                        fullTextControl.Replace("<orderlocation.name>", DataRowLocal["locname"].ToString());
                        fullTextControl.Replace("<orderlocation.city>", DataRowLocal["city"].ToString());
                        // This test does not trim, unlike the pharmacy test, so a loclocation of
                        // only spaces still takes the joined form. For example, "Suite 2" with
                        // address "5 Elm St" prints "Suite 2 - 5 Elm St".
                        if (DataRowLocal["loclocation"].ToString().Length > 0)
                        {
                            fullTextControl.Replace("<orderlocation.location>", DataRowLocal["loclocation"].ToString() + " - " + DataRowLocal["address"].ToString());
                        }
                        else
                        {
                            fullTextControl.Replace("<orderlocation.location>", DataRowLocal["address"].ToString());
                        }
                        // The order location's phone and fax pass through GetPhoneFromString in
                        // the same way as the pharmacy numbers, and DBNull values become empty
                        // strings before that call.
                        fullTextControl.Replace("<orderlocation.phone>", GetPhoneFromString(DataRowLocal["phone"].ToString()));
                        fullTextControl.Replace("<orderlocation.fax>", GetPhoneFromString(DataRowLocal["fax"].ToString()));
                    }
                    else
                    {
                        // With no order row, each placeholder from the filled branch is still
                        // replaced with an empty string, using the same Replace or ReplaceNoTrim
                        // call as that branch, so no raw tag survives.
                        fullTextControl.Replace("<orderinfo.requisitionnumber>", "");
                        fullTextControl.Replace("<orderinfo.orderdate>", "");
                        fullTextControl.Replace("<orderinfo.collectiondate>", "");
                        fullTextControl.Replace("<orderinfo.specimens#>", "");
                        fullTextControl.Replace("<Histology.Site>", "");
                        fullTextControl.ReplaceNoTrim("<orderinfo.clinicaldata>", "");
                        fullTextControl.ReplaceNoTrim("<orderinfo.comments>", "");
                        fullTextControl.Replace("<orderlocation.name>", "");
                        fullTextControl.Replace("<orderlocation.city>", "");
                        fullTextControl.Replace("<orderlocation.location>", "");
                        fullTextControl.Replace("<orderlocation.phone>", "");
                        fullTextControl.Replace("<orderlocation.fax>", "");
                    }
                    // The account strings start empty, so the Replace calls after the block always
                    // receive a value. A null settings row leaves them blank, just as a
                    // non-LabCorp order does.
                    string strCustomerNumber = string.Empty;
                    string strCustomerName = string.Empty;
                    string strCustomerAddress = string.Empty;
                    string strCustomerCity = string.Empty;
                    string strCustomerState = string.Empty;
                    string strCustomerZip = string.Empty;
                    string strCustomerPhone = string.Empty;
                    // Account fields are filled only for the LabCorp interface. For other labs
                    // they are blanked. Values are printed upper-case.
                    if (ilab == (int)INTERFACE.LabCorp)
                    {
                        // GlobalSettings.GetById takes no id here, and Convert.ToString turns any
                        // DBNull account column into an empty string.
                        DataRow dataRow = Client.GlobalSettings.GetById();
                        if (dataRow != null)
                        {
                            strCustomerNumber = Convert.ToString(dataRow["LabCorpCustomerIdNumber"]);
                            strCustomerName = Convert.ToString(dataRow["LabCorpCustomerName"]);
                            strCustomerAddress = Convert.ToString(dataRow["LabCorpCustomerAddress"]);
                            strCustomerCity = Convert.ToString(dataRow["LabCorpCustomerCity"]);
                            strCustomerState = Convert.ToString(dataRow["LabCorpCustomerState"]);
                            strCustomerZip = Convert.ToString(dataRow["LabCorpCustomerZip"]);
                            strCustomerPhone = Convert.ToString(dataRow["LabCorpCustomerPhone"]);
                        }
                    }
                    // Upper-casing runs after the lookup, so for example "north clinic" prints as
                    // "NORTH CLINIC". The phone is upper-cased before GetPhoneFromString receives
                    // it.
                    fullTextControl.Replace("<AccountInfo.No>", strCustomerNumber.ToUpper());
                    fullTextControl.Replace("<AccountInfo.Name>", strCustomerName.ToUpper());
                    fullTextControl.Replace("<AccountInfo.Address>", strCustomerAddress.ToUpper());
                    fullTextControl.Replace("<AccountInfo.City>", strCustomerCity.ToUpper());
                    fullTextControl.Replace("<AccountInfo.State>", strCustomerState.ToUpper());
                    fullTextControl.Replace("<AccountInfo.Zip>", strCustomerZip.ToUpper());
                    fullTextControl.Replace("<AccountInfo.Phone>", GetPhoneFromString(strCustomerPhone.ToUpper()));

                    bool isIPatientStatus = false;
                    bool isOutPatientStatus = false;
                    bool isNonPatientStatus = false;
                    // Status codes 1, 2 and 3 each tick one checkbox. Any other value leaves all
                    // three unticked.
                    if (iHospitalPatientStatus == 1)
                    {
                        isIPatientStatus = true;
                    }
                    else if (iHospitalPatientStatus == 2)
                    {
                        isOutPatientStatus = true;
                    }
                    else if (iHospitalPatientStatus == 3)
                    {
                        isNonPatientStatus = true;
                    }
                    // All three boxes are set on every call, so each gets an explicit ticked or
                    // unticked state, even when the status code matches none of them.
                    fullTextControl.SetCheckBox("<OrderInfo.HospitalPatientStatus.InPatient>", isIPatientStatus);
                    fullTextControl.SetCheckBox("<OrderInfo.HospitalPatientStatus.OutPatient>", isOutPatientStatus);
                    fullTextControl.SetCheckBox("<OrderInfo.HospitalPatientStatus.NonPatient>", isNonPatientStatus);

                    // This lookup runs even when iProvider is -1, unlike the guarded requisition
                    // lookup below. A null result blanks both the provider name and the license.
                    DataRow dataRowProvider = Client.Providers.GetById(iProvider);
                    if (dataRowProvider != null)
                    {
                        // Provider and License are read from the Providers row with ToString, so
                        // null columns print blank.
                        fullTextControl.Replace("<orderinfo.provider>", dataRowProvider["Provider"].ToString());
                        fullTextControl.Replace("<orderinfo.providerlicense>", dataRowProvider["License"].ToString());
                    }
                    else
                    {
                        fullTextControl.Replace("<orderinfo.provider>", "");
                        fullTextControl.Replace("<orderinfo.providerlicense>", "");
                    }

                    string strRequisitionProvider = string.Empty;
                    string strRequisitionProviderAddress = string.Empty;
                    string strRequisitionProviderCity = string.Empty;
                    string strRequisitionProviderState = string.Empty;
                    string strRequisitionProviderZip = string.Empty;
                    string strRequisitionProviderNpi = string.Empty;
                    string strRequisitionProviderUpin = string.Empty;
                    // The provider row is read a second time here for the requisition block. The
                    // name prints as "Last First" and falls back to the Provider column when the
                    // last name is empty. ZIP+4 is appended with a space, for example "12345
                    // 6789", only when the base ZIP is present.
                    if (iProvider > 0)
                    {
                        // If GetById returns null, all the requisition strings stay empty and
                        // every <reqprovider.*> tag prints blank. The same holds when iProvider is
                        // 0 or negative, because the guard skips the lookup.
                        DataRow row = Client.Providers.GetById(iProvider);
                        if (row != null)
                        {
                            string sProviderLPNameField = row["lastname"].ToString();
                            string sProviderFFNameField = row["firstname"].ToString();
                            string sProviderZip4 = row["zip4"].ToString();

                            strRequisitionProviderAddress = row["address"].ToString();
                            strRequisitionProviderCity = row["city"].ToString();
                            strRequisitionProviderState = row["state"].ToString();
                            strRequisitionProviderZip = row["zip"].ToString();
                            strRequisitionProviderNpi = row["npi"].ToString();
                            strRequisitionProviderUpin = row["upin"].ToString();
                            // ToString turns a DBNull last name into an empty string, so a null
                            // lastname also takes the fallback. For example, lastname "Lee" with
                            // firstname "Ann" gives "Lee Ann", and lastname "Lee" with an empty
                            // firstname gives "Lee" with no trailing space.
                            if (sProviderLPNameField != string.Empty)
                            {
                                strRequisitionProvider = sProviderLPNameField;
                                if (sProviderFFNameField != string.Empty)
                                {
                                    strRequisitionProvider += " " + sProviderFFNameField;
                                }
                            }
                            else
                            {
                                strRequisitionProvider = row["provider"].ToString();
                            }
                            // A zip4 without a base zip is dropped. For example, zip "" with zip4
                            // "6789" prints an empty zip.
                            if (strRequisitionProviderZip != string.Empty)
                            {
                                if (sProviderZip4 != string.Empty)
                                {
                                    strRequisitionProviderZip = strRequisitionProviderZip + " " + sProviderZip4;
                                }
                            }
                        }
                    }
                    // These seven Replace calls run whether or not the lookup happened. They
                    // insert the collected values, or empty strings when nothing was collected.
                    fullTextControl.Replace("<reqprovider.name>", strRequisitionProvider);
                    fullTextControl.Replace("<reqprovider.address>", strRequisitionProviderAddress);
                    fullTextControl.Replace("<reqprovider.city>", strRequisitionProviderCity);
                    fullTextControl.Replace("<reqprovider.state>", strRequisitionProviderState);
                    fullTextControl.Replace("<reqprovider.zip>", strRequisitionProviderZip);
                    fullTextControl.Replace("<reqprovider.npi>", strRequisitionProviderNpi);
                    fullTextControl.Replace("<reqprovider.upin>", strRequisitionProviderUpin);

                    string strReferringProvider = string.Empty;
                    string strReferringProviderAddress = string.Empty;
                    string strReferringProviderCity = string.Empty;
                    string strReferringProviderState = string.Empty;
                    string strReferringProviderZip = string.Empty;
                    // The order's ReferringProviderId only gates this block. The record actually
                    // looked up comes from the "Item" column of dataRowReferringDoctorId, which
                    // must therefore be non-null whenever the id is positive.
                    if (iReferringProviderId > 0)
                    {
                        DataRow row = null;
                        int iTempReferringDoctorId;
                        // A DBNull Item makes Convert.ToInt32 throw, so the referring-doctor row
                        // must carry a number whenever the order has a positive
                        // ReferringProviderId.
                        iTempReferringDoctorId = Convert.ToInt32(dataRowReferringDoctorId["Item"]);
                        // The record comes from ReferringDoctors, not from Providers, so its
                        // columns are read below under that table's names.
                        row = Client.ReferringDoctors.GetById(iTempReferringDoctorId);
                        if (row != null)
                        {
                            string sProviderLPNameField = row["lastname"].ToString();
                            string sProviderFFNameField = row["firstname"].ToString();
                            string sProviderZip4 = row["zip4"].ToString();

                            strReferringProviderAddress = row["address"].ToString();
                            strReferringProviderCity = row["city"].ToString();
                            strReferringProviderState = row["state"].ToString();
                            strReferringProviderZip = row["zip"].ToString();
                            // The name rule matches the requisition block, but the fallback column
                            // here is "name" instead of "provider". No NPI or UPIN is read for the
                            // referring doctor.
                            if (sProviderLPNameField != string.Empty)
                            {
                                strReferringProvider = sProviderLPNameField;
                                if (sProviderFFNameField != string.Empty)
                                {
                                    strReferringProvider += " " + sProviderFFNameField;
                                }
                            }
                            else
                            {
                                strReferringProvider = row["name"].ToString();
                            }
                            if (strReferringProviderZip != string.Empty)
                            {
                                if (sProviderZip4 != string.Empty)
                                {
                                    strReferringProviderZip = strReferringProviderZip + " " + sProviderZip4;
                                }
                            }
                        }
                    }
                    fullTextControl.Replace("<refprovider.name>", strReferringProvider);
                    fullTextControl.Replace("<refprovider.address>", strReferringProviderAddress);
                    fullTextControl.Replace("<refprovider.city>", strReferringProviderCity);
                    fullTextControl.Replace("<refprovider.state>", strReferringProviderState);
                    fullTextControl.Replace("<refprovider.zip>", strReferringProviderZip);

                    bool isInsurance = false;
                    bool isMedicare = false;
                    bool isMedicaid = false;
                    bool isPatient = false;
                    bool isClient = false;
                    bool isSecondaryInsurance = false;
                    bool isHMO = false;
                    bool isPPO = false;
                    // Bill type codes 1 through 8 each map to exactly one checkbox. Any other
                    // value ticks none.
                    if (iBillType == 1)
                    {
                        isInsurance = true;
                    }
                    else if (iBillType == 2)
                    {
                        isMedicare = true;
                    }
                    else if (iBillType == 3)
                    {
                        isMedicaid = true;
                    }
                    else if (iBillType == 4)
                    {
                        isPatient = true;
                    }
                    else if (iBillType == 5)
                    {
                        isClient = true;
                    }
                    else if (iBillType == 6)
                    {
                        isSecondaryInsurance = true;
                    }
                    else if (iBillType == 7)
                    {
                        isHMO = true;
                    }
                    else if (iBillType == 8)
                    {
                        isPPO = true;
                    }
                    // Each of the eight bill-type boxes is set on every call, so at most one is
                    // ticked. The two attachment boxes that follow take the order row's own flags
                    // and do not depend on the bill type.
                    fullTextControl.SetCheckBox("<orderinfo.billtype.insurance>", isInsurance);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.medicare>", isMedicare);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.medicaid>", isMedicaid);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.patient>", isPatient);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.client>", isClient);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.secondaryinsurance>", isSecondaryInsurance);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.HMO>", isHMO);
                    fullTextControl.SetCheckBox("<orderinfo.billtype.PPO>", isPPO);
                    fullTextControl.SetCheckBox("<orderinfo.2ndinsuranceinfoattached>", isSecondaryInsuranceInformationAttached);
                    fullTextControl.SetCheckBox("<orderinfo.insurancecardcopy>", isIncludeInsuranceCardCopy);

                    // One counter serves both the diagnosis list and the service list. It is reset
                    // to 0 before each list, so numbering and slot names restart at 1.
                    int ilineNumberL = 0;
                    // strDiag collects only the non-empty codes, comma separated, for the single
                    // codes field. The numbered slots also get rows whose code is empty.
                    string strDiag = string.Empty;
                    if (dataTablePatientOrderDiagnoses != null && dataTablePatientOrderDiagnoses.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTablePatientOrderDiagnoses.Rows)
                        {
                            ilineNumberL++;
                            string itemNumberName = "diagnosis" + ilineNumberL;
                            string strItem = dataRow["DiagCode"].ToString();
                            string strDesc = dataRow["Description"].ToString();
                            // For example, rows ("A1", "Alpha") and ("", "Beta") give slot 1 "1)
                            // A1, Alpha" and slot 2 "\n2) , Beta". strDiag ends as "A1" because
                            // the empty code is skipped.
                            string itemValue = strItem + ", " + strDesc;
                            // Each entry is numbered, and entries after the first are prefixed
                            // with a newline. This keeps them on separate lines when several slots
                            // sit inline in the template.
                            itemValue = ilineNumberL + ") " + itemValue;
                            if (ilineNumberL > 1)
                            {
                                itemValue = "\n" + itemValue;
                            }
                            // Only non-empty codes join strDiag, and the ", " separator is added
                            // only once strDiag already holds a code, so no leading comma appears.
                            if (strItem != string.Empty)
                            {
                                if (strDiag != string.Empty)
                                {
                                    strDiag += ", ";
                                }
                                strDiag += strItem;
                            }
                            fullTextControl.Replace("<orderinfo." + itemNumberName + ">", itemValue);
                        }
                    }
                    // With codes "A1" and "B2" this prints "A1, B2". With no diagnosis rows, or
                    // only empty codes, it prints blank.
                    fullTextControl.Replace("<orderinfo.icd-9codes>", strDiag);
                    // Blanking starts at slot 1, not after the last filled slot. This is safe
                    // because the filled slots no longer contain their placeholders. Slots 1 to 4
                    // are covered.
                    ilineNumberL = 0;
                    ilineNumberL++;
                    for (; ilineNumberL < 5; ilineNumberL++)
                    {
                        string itemNumberName = "diagnosis" + ilineNumberL;
                        string itemValue = "";
                        fullTextControl.Replace("<orderinfo." + itemNumberName + ">", itemValue);
                    }
                    ilineNumberL = 0;
                    if (dataTablePatientOrderServices != null && dataTablePatientOrderServices.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTablePatientOrderServices.Rows)
                        {
                            ilineNumberL++;
                            // Service slots are named <orderinfo.service1> onward, which matches
                            // the counter after its reset to 0 above.
                            string itemNumberName = "service" + ilineNumberL;
                            string itemValue = "";
                            // For example, servicename "Biopsy" with empty servicedetails and
                            // Instructions "Keep cold" gives "1) Biopsy, , Instructions: Keep
                            // cold". The final separator cleanup turns this into "1) Biopsy
                            // Instructions: Keep cold".
                            itemValue = dataRow["servicename"].ToString() + ", " + dataRow["servicedetails"].ToString();
                            // Instructions and Indications are trimmed before the emptiness test,
                            // so values made only of whitespace add nothing, and the trimmed value
                            // is the one printed.
                            string strInstructions = dataRow["Instructions"].ToString().Trim();
                            if (strInstructions != string.Empty)
                            {
                                // string.Format labels each optional part. For example,
                                // Indications "Rash" adds ", Indications: Rash" after any
                                // instructions.
                                itemValue += string.Format(", Instructions: {0}", strInstructions);
                            }
                            string strIndications = dataRow["Indications"].ToString().Trim();
                            if (strIndications != string.Empty)
                            {
                                itemValue += string.Format(", Indications: {0}", strIndications);
                            }
                            itemValue = ilineNumberL + ") " + itemValue;
                            if (ilineNumberL > 1)
                            {
                                itemValue = "\n" + itemValue;
                            }
                            fullTextControl.Replace("<orderinfo." + itemNumberName + ">", itemValue);
                        }
                    }
                    // Unused service slots 1 to 8 are blanked as the diagnosis slots are, also
                    // when the order has no services.
                    ilineNumberL = 0;
                    ilineNumberL++;
                    for (; ilineNumberL < 9; ilineNumberL++)
                    {
                        string itemNumberName = "service" + ilineNumberL;
                        string itemValue = "";
                        fullTextControl.Replace("<orderinfo." + itemNumberName + ">", itemValue);
                    }
                    bool isPhotoAttachedYes = false;
                    bool isPhotoAttachedNo = false;
                    // Only the Yes and No values tick a box. Any other value leaves both boxes
                    // unticked.
                    if (iHistologyClinicalPhotoAttached == (int)HISTOLOGY_CLINICAL_PHOTO_ATTACHED.YES)
                    {
                        isPhotoAttachedYes = true;
                    }
                    else if (iHistologyClinicalPhotoAttached == (int)HISTOLOGY_CLINICAL_PHOTO_ATTACHED.NO)
                    {
                        isPhotoAttachedNo = true;
                    }
                    fullTextControl.SetCheckBox("<OrderInfo.ClinicalPhotoAttached.Yes>", isPhotoAttachedYes);
                    fullTextControl.SetCheckBox("<OrderInfo.ClinicalPhotoAttached.No>", isPhotoAttachedNo);

                    bool isHistology = false;
                    bool isAlopeciaPanel = false;
                    bool isDirectImmunofluorescence = false;
                    bool isIntraepidermalTcellMarkers = false;
                    bool isConsulationOnReferredSlides = false;
                    bool isConsulationOnReferredMaterial = false;
                    bool isDerm = false;
                    // SpecimenForId is compared with seven SPECIMEN_FOR values in turn, and at
                    // most one flag is set. A code that equals none of these values ticks no box.
                    if (iSpecimenFor == (int)SPECIMEN_FOR.HISTOLOGY)
                    {
                        isHistology = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.ALOGECIA)
                    {
                        isAlopeciaPanel = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.DIRECT_IMMONFLUORESCENCE)
                    {
                        isDirectImmunofluorescence = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.T_CELL_MARKERS)
                    {
                        isIntraepidermalTcellMarkers = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.CONSULTATION_ON_REFERRED_SLIDES)
                    {
                        isConsulationOnReferredSlides = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.CONSULTATION_REFERRED_MATERIAL)
                    {
                        isConsulationOnReferredMaterial = true;
                    }
                    else if (iSpecimenFor == (int)SPECIMEN_FOR.DERM)
                    {
                        isDerm = true;
                    }
                    // All seven boxes are set on every call, so each shows an explicit state. The
                    // free-text other value is filled separately just after them.
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.histology>", isHistology);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.alopecia>", isAlopeciaPanel);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.directimmunofluorescence>", isDirectImmunofluorescence);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.tcellmarkers>", isIntraepidermalTcellMarkers);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.consulationonreferredslides>", isConsulationOnReferredSlides);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.consulationreferredmaterial>", isConsulationOnReferredMaterial);
                    fullTextControl.SetCheckBox("<orderinfo.specimenfor.derm>", isDerm);

                    // ReplaceNoTrim keeps the spacing of the free-text other value, and a null
                    // order row leaves it empty.
                    fullTextControl.ReplaceNoTrim("<specimenfor.other>", strSpecimenForOther);

                    // There are seven strings for each of six jars. Each set is filled from one
                    // histology row in table order, so the first row goes to jar 1.
                    string strOrderHistologyTypeOne = string.Empty;
                    string strOrderHistologyRuleOutOne = string.Empty;
                    string strOrderHistologyReadMarginsOne = string.Empty;
                    string strOrderHistologySiteOne = string.Empty;
                    string strOrderHistologyTypeOne2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistoryOne = string.Empty;
                    string strOrderHistologySignsAndSymptomsOne = string.Empty;

                    string strOrderHistologyTypeTwo = string.Empty;
                    string strOrderHistologyRuleOutTwo = string.Empty;
                    string strOrderHistologyReadMarginsTwo = string.Empty;
                    string strOrderHistologySiteTwo = string.Empty;
                    string strOrderHistologyTypeTwo2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistoryTwo = string.Empty;
                    string strOrderHistologySignsAndSymptomsTwo = string.Empty;

                    string strOrderHistologyTypeThree = string.Empty;
                    string strOrderHistologyRuleOutThree = string.Empty;
                    string strOrderHistologyReadMarginsThree = string.Empty;
                    string strOrderHistologySiteThree = string.Empty;
                    string strOrderHistologyTypeThree2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistoryThree = string.Empty;
                    string strOrderHistologySignsAndSymptomsThree = string.Empty;

                    string strOrderHistologyTypeFour = string.Empty;
                    string strOrderHistologyRuleOutFour = string.Empty;
                    string strOrderHistologyReadMarginsFour = string.Empty;
                    string strOrderHistologySiteFour = string.Empty;
                    string strOrderHistologyTypeFour2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistoryFour = string.Empty;
                    string strOrderHistologySignsAndSymptomsFour = string.Empty;

                    string strOrderHistologyTypeFive = string.Empty;
                    string strOrderHistologyRuleOutFive = string.Empty;
                    string strOrderHistologyReadMarginsFive = string.Empty;
                    string strOrderHistologySiteFive = string.Empty;
                    string strOrderHistologyTypeFive2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistoryFive = string.Empty;
                    string strOrderHistologySignsAndSymptomsFive = string.Empty;

                    string strOrderHistologyTypeSix = string.Empty;
                    string strOrderHistologyRuleOutSix = string.Empty;
                    string strOrderHistologyReadMarginsSix = string.Empty;
                    string strOrderHistologySiteSix = string.Empty;
                    string strOrderHistologyTypeSix2 = string.Empty;
                    string strOrderHistologyClinicalDiagnosisAndHistorySix = string.Empty;
                    string strOrderHistologySignsAndSymptomsSix = string.Empty;
                    // The count advances for every row, including rows after the sixth, which
                    // reach the switch with no matching case.
                    int iOrderHistologyCount = 0;
                    if (dataTablePatientOrderHistology != null && dataTablePatientOrderHistology.Rows.Count > 0)
                    {
                        // Rows are assigned in the table's current order, so reordering the table
                        // moves a row to a different jar.
                        foreach (DataRow rowOrderHistology in dataTablePatientOrderHistology.Rows)
                        {
                            iOrderHistologyCount++;


                            // Only the first six histology rows are mapped to jar slots 1 to 6.
                            // Any further rows are ignored.
                            switch (iOrderHistologyCount)
                            {
                                case 1:
                                    // Three distinct columns are read here. TypeSite feeds the
                                    // <jarN.type/site> tag, Type feeds <jarN.Type> and Site feeds
                                    // <jarN.Site>. RuleOut, ReadMargins and the two clinical text
                                    // columns each feed their own tag, and all use ToString, so
                                    // DBNull prints blank.
                                    strOrderHistologyTypeOne = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutOne = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsOne = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteOne = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeOne2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistoryOne = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsOne = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;

                                case 2:
                                    strOrderHistologyTypeTwo = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutTwo = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsTwo = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteTwo = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeTwo2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistoryTwo = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsTwo = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;

                                case 3:
                                    strOrderHistologyTypeThree = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutThree = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsThree = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteThree = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeThree2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistoryThree = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsThree = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;

                                case 4:
                                    strOrderHistologyTypeFour = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutFour = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsFour = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteFour = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeFour2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistoryFour = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsFour = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;

                                case 5:
                                    strOrderHistologyTypeFive = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutFive = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsFive = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteFive = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeFive2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistoryFive = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsFive = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;

                                case 6:
                                    strOrderHistologyTypeSix = rowOrderHistology["TypeSite"].ToString();
                                    strOrderHistologyRuleOutSix = rowOrderHistology["RuleOut"].ToString();
                                    strOrderHistologyReadMarginsSix = rowOrderHistology["ReadMargins"].ToString();
                                    strOrderHistologySiteSix = rowOrderHistology["Site"].ToString();
                                    strOrderHistologyTypeSix2 = rowOrderHistology["Type"].ToString();
                                    strOrderHistologyClinicalDiagnosisAndHistorySix = rowOrderHistology["ClinicalDiagnosisAndHistory"].ToString();
                                    strOrderHistologySignsAndSymptomsSix = rowOrderHistology["SignsAndSymptoms"].ToString();
                                    break;
                            }
                        }
                    }

                    // Every jar placeholder is replaced even when its row is absent, so unused
                    // jars print empty. ReplaceNoTrim keeps free-text whitespace.
                    fullTextControl.ReplaceNoTrim("<jar1.type/site>", strOrderHistologyTypeOne);
                    fullTextControl.ReplaceNoTrim("<jar1.ruleout>", strOrderHistologyRuleOutOne);
                    fullTextControl.ReplaceNoTrim("<jar1.readmargins>", strOrderHistologyReadMarginsOne);
                    fullTextControl.ReplaceNoTrim("<jar1.Site>", strOrderHistologySiteOne);
                    // Both the combined <jarN.type/site> tag and the separate Site and Type tags
                    // are filled, so a template can use either form.
                    fullTextControl.ReplaceNoTrim("<jar1.Type>", strOrderHistologyTypeOne2);
                    fullTextControl.ReplaceNoTrim("<jar1.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistoryOne);
                    fullTextControl.ReplaceNoTrim("<jar1.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsOne);

                    fullTextControl.ReplaceNoTrim("<jar2.type/site>", strOrderHistologyTypeTwo);
                    fullTextControl.ReplaceNoTrim("<jar2.ruleout>", strOrderHistologyRuleOutTwo);
                    fullTextControl.ReplaceNoTrim("<jar2.readmargins>", strOrderHistologyReadMarginsTwo);
                    fullTextControl.ReplaceNoTrim("<jar2.Site>", strOrderHistologySiteTwo);
                    fullTextControl.ReplaceNoTrim("<jar2.Type>", strOrderHistologyTypeTwo2);
                    fullTextControl.ReplaceNoTrim("<jar2.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistoryTwo);
                    fullTextControl.ReplaceNoTrim("<jar2.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsTwo);

                    fullTextControl.ReplaceNoTrim("<jar3.type/site>", strOrderHistologyTypeThree);
                    fullTextControl.ReplaceNoTrim("<jar3.ruleout>", strOrderHistologyRuleOutThree);
                    fullTextControl.ReplaceNoTrim("<jar3.readmargins>", strOrderHistologyReadMarginsThree);
                    fullTextControl.ReplaceNoTrim("<jar3.Site>", strOrderHistologySiteThree);
                    fullTextControl.ReplaceNoTrim("<jar3.Type>", strOrderHistologyTypeThree2);
                    fullTextControl.ReplaceNoTrim("<jar3.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistoryThree);
                    fullTextControl.ReplaceNoTrim("<jar3.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsThree);

                    fullTextControl.ReplaceNoTrim("<jar4.type/site>", strOrderHistologyTypeFour);
                    fullTextControl.ReplaceNoTrim("<jar4.ruleout>", strOrderHistologyRuleOutFour);
                    fullTextControl.ReplaceNoTrim("<jar4.readmargins>", strOrderHistologyReadMarginsFour);
                    fullTextControl.ReplaceNoTrim("<jar4.Site>", strOrderHistologySiteFour);
                    fullTextControl.ReplaceNoTrim("<jar4.Type>", strOrderHistologyTypeFour2);
                    fullTextControl.ReplaceNoTrim("<jar4.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistoryFour);
                    fullTextControl.ReplaceNoTrim("<jar4.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsFour);

                    fullTextControl.ReplaceNoTrim("<jar5.type/site>", strOrderHistologyTypeFive);
                    fullTextControl.ReplaceNoTrim("<jar5.ruleout>", strOrderHistologyRuleOutFive);
                    fullTextControl.ReplaceNoTrim("<jar5.readmargins>", strOrderHistologyReadMarginsFive);
                    fullTextControl.ReplaceNoTrim("<jar5.Site>", strOrderHistologySiteFive);
                    fullTextControl.ReplaceNoTrim("<jar5.Type>", strOrderHistologyTypeFive2);
                    fullTextControl.ReplaceNoTrim("<jar5.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistoryFive);
                    fullTextControl.ReplaceNoTrim("<jar5.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsFive);

                    fullTextControl.ReplaceNoTrim("<jar6.type/site>", strOrderHistologyTypeSix);
                    fullTextControl.ReplaceNoTrim("<jar6.ruleout>", strOrderHistologyRuleOutSix);
                    fullTextControl.ReplaceNoTrim("<jar6.readmargins>", strOrderHistologyReadMarginsSix);
                    fullTextControl.ReplaceNoTrim("<jar6.Site>", strOrderHistologySiteSix);
                    fullTextControl.ReplaceNoTrim("<jar6.Type>", strOrderHistologyTypeSix2);
                    fullTextControl.ReplaceNoTrim("<jar6.ClinicalDiagnosisAndHistory>", strOrderHistologyClinicalDiagnosisAndHistorySix);
                    fullTextControl.ReplaceNoTrim("<jar6.SignsAndSymptoms>", strOrderHistologySignsAndSymptomsSix);

                    // The three microbiology boxes take the order row's flags directly, and all
                    // are false when no order row was passed. The other text keeps its whitespace
                    // through ReplaceNoTrim.
                    fullTextControl.SetCheckBox("<orderinfo.Microbiology.AerobicBacterial>", isMicrobiologyAerobicBacterial);
                    fullTextControl.SetCheckBox("<orderinfo.Microbiology.Fungus>", isMicrobiologyFungus);
                    fullTextControl.SetCheckBox("<orderinfo.Microbiology.Viral>", isMicrobiologyViral);
                    fullTextControl.ReplaceNoTrim("<Microbiology.Other>", strMicrobiologyOther);

                    // The same separator cleanup as in the prescription form. It runs last so that
                    // it also catches gaps from service and diagnosis values.
                    fullTextControl.Replace(", ,", "");
                    fullTextControl.Replace(",,", "");
                    fullTextControl.Replace(", .", ".");
                    fullTextControl.Replace(",.", ".");

                    // As in the prescription form, getText runs inside the using block before the
                    // control is disposed, and one trailing space is appended to the filled text.
                    sText = fullTextControl.getText() + " ";
                }
            }
            else
            {
                return "";
            }

            return sText;
        }
    }
}
