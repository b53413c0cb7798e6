/*
 * Fills a document template by swapping angle-bracket bookmarks for patient data held in a DataSet
 * and in Client lookups. LoadPatient fills system bookmarks first. When a DataSet is given, it
 * then works through bookmark groups in a fixed order: latest single clinical records, full
 * clinical lists, per-field latest-record markers, personal info, then provider, address,
 * emergency contact, insurance, responsible party, pharmacy, practice, messaging and invite
 * bookmarks. Each group is guarded by a TextExists probe on its prefix, so a template without that
 * prefix never touches the group's tables or lookups. Values come mostly from the first row of a
 * named table. When that row is missing, most groups replace their bookmarks with empty strings so
 * no raw tags are left in the output.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Inserts bookmark values into a text document object.
        /// </summary>
        /// <param name="fullTextControl">The document whose bookmarks are replaced.</param>
        /// <param name="dataSet">Data and type information relevant to all available bookmarks through JaltaLio.</param>
        public void LoadPatient(FullTextControl fullTextControl,
            DataSet dataSet, bool bIsRTF, bool bIncludePrimaryInsuranceInfo, bool bIncludeSecondaryInsuranceInfo)
        {
            // System bookmarks are filled before the null check on dataSet, so they are resolved
            // even when no patient data is supplied.
            if (fullTextControl.TextExists("<system."))
                LoadSystemFields(fullTextControl);

            // With a null dataSet every patient bookmark below is left untouched in the document;
            // only the system fields above have been replaced.
            if (dataSet != null)
            {
                // These three locals are shared across the method but are only assigned in the
                // responsible-party branch where the relationship is empty or "self". Each stays
                // empty when the PatientGeneralInfo row is missing.
                string sPatientLastname = "";
                string sPatientFirstname = "";
                string sDateOfBirth = "";
                // A single probe on the common prefix skips the whole clinical block for templates
                // with no datapoint bookmarks, saving dozens of individual lookups. Each inner
                // test still probes for its exact bookmark. dataSet.Tables[name] returns null for
                // a table that is absent, so every table named below must exist whenever its
                // bookmark appears in the template.
                if (fullTextControl.TextExists("<datapoint."))
                {

                    #region Last Clinical Data Points bookmarks
                    // Pattern for the latest-record bookmarks: the first row of the table (checked
                    // for null by the helper, since FirstOrDefault yields null on an empty table)
                    // is passed with the whole DataSet. The helper builds the text, and Replace
                    // swaps it in for the bookmark.
                    if (fullTextControl.TextExists("<datapoint.mrallergy>"))
                        fullTextControl.Replace("<datapoint.mrallergy>", GetAllergy(dataSet.Tables["LastClinicalAllergy"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrimmunization>"))
                        fullTextControl.Replace("<datapoint.mrimmunization>", GetImmunization(dataSet.Tables["LastClinicalImmunization"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrdiagnosis>"))
                        fullTextControl.Replace("<datapoint.mrdiagnosis>", GetDiagnosis(dataSet.Tables["LastClinicalDiagnose"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrhospitalization>"))
                        fullTextControl.Replace("<datapoint.mrhospitalization>", GetHospitalization(dataSet.Tables["LastClinicalHospitalization"].Rows.FirstOrDefault(), dataSet));
                    // The plural hospitalizations bookmark is filled from the same table and
                    // helper as the singular one above, so both spellings show the same latest
                    // hospitalization.
                    if (fullTextControl.TextExists("<DataPoint.mrhospitalizations>"))
                        fullTextControl.Replace("<DataPoint.mrhospitalizations>", GetHospitalization(dataSet.Tables["LastClinicalHospitalization"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<DataPoint.mrpastsurgery>"))
                        fullTextControl.Replace("<DataPoint.mrpastsurgery>", GetPastSurgery(dataSet.Tables["LastClinicalPastSurgery"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrprocedure>"))
                        fullTextControl.Replace("<datapoint.mrprocedure>", GetProcedure(dataSet.Tables["LastClinicalProcedure"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrsurgery>"))
                        fullTextControl.Replace("<datapoint.mrsurgery>", GetSurgery(dataSet.Tables["LastClinicalSurgery"].Rows.FirstOrDefault(), dataSet));
                        // Pre-certification text needs two first rows, the latest
                        // pre-certification and its procedure codes, plus the document itself,
                        // which is passed through to the helper alongside the DataSet.
                        if (fullTextControl.TextExists("<datapoint.mrpre-certification>"))
                        fullTextControl.Replace("<datapoint.mrpre-certification>", GetPreCertification(dataSet.Tables["LastPatientPreCertifications"].Rows.FirstOrDefault(),
                            dataSet.Tables["PatientPreCertificationsProcCodes"].Rows.FirstOrDefault(), dataSet, fullTextControl));
                    #endregion

                    #region All Clinical Data Points bookmarks
                    // Pattern for the list bookmarks: the whole table goes to the helper, which
                    // turns every row into the inserted text, instead of only the first row as in
                    // the region above.
                    if (fullTextControl.TextExists("<datapoint.allallergies>"))
                        fullTextControl.ReplaceReturn("<datapoint.allallergies>", GetAllAllergies(dataSet.Tables["AllPatientAllergies"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.currentallergies>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentallergies>", GetCurrentAllergies(dataSet.Tables["CurrentPatientAllergies"], dataSet));
                    // Immunizations here, and the hospitalizations, past surgeries and surgeries
                    // lists below, go through Replace, while the other list bookmarks in this
                    // region go through ReplaceReturn.
                    if (fullTextControl.TextExists("<datapoint.allimmunizations>"))
                        fullTextControl.Replace("<datapoint.allimmunizations>", GetAllImmunizations(dataSet.Tables["AllPatientClinicalImmunizations"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.alldiagnosis>"))
                        fullTextControl.ReplaceReturn("<datapoint.alldiagnosis>", GetAllDiagnosis(dataSet.Tables["AllPatientClinicalDiagnoses"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.currentdiagnosis>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentdiagnosis>", GetCurrentDiagnosis(dataSet.Tables["CurrentPatientClinicalDiagnoses"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allhospitalizations>"))
                        fullTextControl.Replace("<datapoint.allhospitalizations>", GetAllHospitalizations(dataSet.Tables["AllPatientClinicalHospitalizations"], dataSet));
                    if (fullTextControl.TextExists("<DataPoint.allpastsurgeries>"))
                        fullTextControl.Replace("<DataPoint.allpastsurgeries>", GetAllPastSurgeries(dataSet.Tables["AllClinicalPastSurgeries"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.currentmedications>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentmedications>", GetCurrentMedications(dataSet.Tables["CurrentClinicalMedications"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allprocedures>"))
                        fullTextControl.ReplaceReturn("<datapoint.allprocedures>", GetAllProcedures(dataSet.Tables["AllClinicalProcedures"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allsurgeries>"))
                        fullTextControl.Replace("<datapoint.allsurgeries>", GetAllSurgeries(dataSet.Tables["AllClinicalSurgeries"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allsocialhistory>"))
                        fullTextControl.ReplaceReturn("<datapoint.allsocialhistory>", GetAllSocialHistory(dataSet.Tables["AllClinicalSocialHistory"], dataSet));
                    if (fullTextControl.TextExists("<DataPoint.CurrentPathology>"))
                        fullTextControl.ReplaceReturn("<DataPoint.CurrentPathology>", GetCurrentPathology(dataSet.Tables["CurrentPathologyInfo"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allfamilyhistory>"))
                        fullTextControl.ReplaceReturn("<datapoint.allfamilyhistory>", GetAllFamilyHistory(dataSet.Tables["AllClinicalFamilyHistory"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.allpathology>"))
                        fullTextControl.ReplaceReturn("<datapoint.allpathology>", GetAllPathology(dataSet.Tables["AllPhatology"], dataSet));
                    // Problems and the three chief-complaint bookmarks use string helpers that
                    // take only the table, with no DataSet. The three chief-complaint bookmarks
                    // share one helper and differ only in which table is read: all, current or
                    // history.
                    if (fullTextControl.TextExists("<datapoint.allproblems>"))
                        fullTextControl.ReplaceReturn("<datapoint.allproblems>", GetClinicalProblemsString(dataSet.Tables["AllPatientClinicalProblems"]));
                    if (fullTextControl.TextExists("<datapoint.allchiefcomplaints>"))
                        fullTextControl.ReplaceReturn("<datapoint.allchiefcomplaints>", GetClinicalChiefComplaintsString(dataSet.Tables["AllClinicalChiefComplaints"]));
                    if (fullTextControl.TextExists("<datapoint.currentchiefcomplaints>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentchiefcomplaints>", GetClinicalChiefComplaintsString(dataSet.Tables["CurrentClinicalChiefComplaints"]));
                    if (fullTextControl.TextExists("<datapoint.historychiefcomplaints>"))
                        fullTextControl.ReplaceReturn("<datapoint.historychiefcomplaints>", GetClinicalChiefComplaintsString(dataSet.Tables["HistoryClinicalChiefComplaints"]));
                    #endregion

                    #region Multiple Product Points bookmarks
                    // Current and history product lists read separate tables but follow the same
                    // table-to-ReplaceReturn pattern as the clinical lists.
                    if (fullTextControl.TextExists("<datapoint.currentproducts>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentproducts>", GetCurrentProducts(dataSet.Tables["CurrentProducts"], dataSet));
                    if (fullTextControl.TextExists("<datapoint.historyproducts>"))
                        fullTextControl.ReplaceReturn("<datapoint.historyproducts>", GetHistoryProducts(dataSet.Tables["HistoryProducts"], dataSet));
                    #endregion

                    // The remaining latest-record bookmarks below again read the first row of each
                    // table and pass it with the DataSet to a builder.
                    if (fullTextControl.TextExists("<datapoint.mrappointment>"))
                        fullTextControl.Replace("<datapoint.mrappointment>", GetAppointment(dataSet.Tables["LastPatientAppointment"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrproblem>"))
                        fullTextControl.Replace("<datapoint.mrproblem>", GetProblem(dataSet.Tables["LastPatientProblem"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrvitalsigns>"))
                        fullTextControl.Replace("<datapoint.mrvitalsigns>", GetVitalSigns(dataSet.Tables["LastVitalSign"].Rows.FirstOrDefault(), dataSet));
                    // Injectable data receives the whole LastClinicalInjectable table rather than
                    // its first row.
                    if (fullTextControl.TextExists("<datapoint.mrinjectabledata>"))
                    {
                        fullTextControl.ReplaceReturn("<datapoint.mrinjectabledata>", GetInjectableData(dataSet.Tables["LastClinicalInjectable"], dataSet));
                    }
                    // The image helper returns nothing; it gets both injectable tables and the
                    // document, and makes its own changes to the document.
                    if (fullTextControl.TextExists("<datapoint.mrinjectableimage>"))
                    {
                        GetInjectableImage(dataSet.Tables["LastClinicalInjectable"], dataSet.Tables["LastClinicalInjectableId"], fullTextControl);
                    }
                    if (fullTextControl.TextExists("<datapoint.mrlasertreatmentdata>"))
                        fullTextControl.Replace("<datapoint.mrlasertreatmentdata>", GetLaserTreatmentData(dataSet.Tables["LastClinicalLaserTreatment"].Rows.FirstOrDefault(), dataSet.Tables["ClinicalLaserTreatmentAreas"], dataSet));
                    // The laser image goes through ReplaceImage, built from the first row of the
                    // treatment id table only; the DataSet is not passed.
                    if (fullTextControl.TextExists("<datapoint.mrlasertreatmentimage>"))
                        fullTextControl.ReplaceImage("<datapoint.mrlasertreatmentimage>", GetLaserTreatmentImage(dataSet.Tables["LastClinicalLaserTreatmentsId"].Rows.FirstOrDefault()));
                    // Pre-op lipo measurements; the plainer "mrpre-opmeasurements" bookmark below
                    // uses the same table and helper, so both bookmarks show the same text.
                    if (fullTextControl.TextExists("<datapoint.mrpre-oplipomeasurements>"))
                        fullTextControl.Replace("<datapoint.mrpre-oplipomeasurements>", GetPreOpLipoMeasurement(dataSet.Tables["LastClinicalLipoMeasurementsPre"].Rows.FirstOrDefault(), dataSet));
                    // Post-op lipo measurements, likewise shared with the "mrpost-opmeasurements"
                    // bookmark further down.
                    if (fullTextControl.TextExists("<datapoint.mrpost-oplipomeasurements>"))
                        fullTextControl.Replace("<datapoint.mrpost-oplipomeasurements>", GetPostOpLipoMeasurement(dataSet.Tables["LastClinicalLipoMeasurementsPost"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrpre-opmeasurements>"))
                        fullTextControl.Replace("<datapoint.mrpre-opmeasurements>", GetPreOpLipoMeasurement(dataSet.Tables["LastClinicalLipoMeasurementsPre"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrpost-opmeasurements>"))
                        fullTextControl.Replace("<datapoint.mrpost-opmeasurements>", GetPostOpLipoMeasurement(dataSet.Tables["LastClinicalLipoMeasurementsPost"].Rows.FirstOrDefault(), dataSet));
                    // Left and right tissue-expander fill records share one builder; only the
                    // source table differs by side.
                    if (fullTextControl.TextExists("<datapoint.mrlefttefillvolumerecords>"))
                        fullTextControl.Replace("<datapoint.mrlefttefillvolumerecords>", GetTEFillVolumeRecord(dataSet.Tables["LastClinicalTEFillVolumeRecordsLeft"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrrighttefillvolumerecords>"))
                        fullTextControl.Replace("<datapoint.mrrighttefillvolumerecords>", GetTEFillVolumeRecord(dataSet.Tables["LastClinicalTEFillVolumeRecordsRight"].Rows.FirstOrDefault(), dataSet));
                    // The test also passes when only per-field left implant markers exist, but the
                    // Replace call targets only the datapoint bookmark. The per-field markers are
                    // filled later by ProcessMRLeftImplant.
                    if (fullTextControl.TextExists("<datapoint.mrleftimplant>") || fullTextControl.TextExists("<mrleftimplant.>"))
                        fullTextControl.Replace("<datapoint.mrleftimplant>", GetImplant(dataSet.Tables["LastClinicalImplantsLeft"].Rows.FirstOrDefault(), dataSet));
                    // Same arrangement for the right side: entry on either spelling, with only the
                    // datapoint bookmark replaced here.
                    if (fullTextControl.TextExists("<datapoint.mrrightimplant>") || fullTextControl.TextExists("<mrrightimplant.>"))
                        fullTextControl.Replace("<datapoint.mrrightimplant>", GetImplant(dataSet.Tables["LastClinicalImplantsRight"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrmassage>"))
                        fullTextControl.Replace("<datapoint.mrmassage>", GetMassage(dataSet.Tables["LastClinicalMassages"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrfacial>"))
                        fullTextControl.Replace("<datapoint.mrfacial>", GetFacial(dataSet.Tables["LastClinicalFacials"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrmicroderm>"))
                        fullTextControl.Replace("<datapoint.mrmicroderm>", GetMicroderm(dataSet.Tables["LastClinicalMicroderms"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrpeel>"))
                        fullTextControl.Replace("<datapoint.mrpeel>", GetPeel(dataSet.Tables["LastClinicalPeels"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrwaxing>"))
                        fullTextControl.Replace("<datapoint.mrwaxing>", GetWaxing(dataSet.Tables["LastClinicalWaxings"].Rows.FirstOrDefault(), dataSet));
                    if (fullTextControl.TextExists("<datapoint.mrproduct>"))
                        fullTextControl.Replace("<datapoint.mrproduct>", GetProduct(dataSet.Tables["LastClinicalProducts"].Rows.FirstOrDefault(), dataSet));
                    // The prescription text draws on four sources: the latest pharmacy identifier
                    // row, the latest local prescription row, the latest row from the
                    // prescribing-service table, and the full details table.
                    if (fullTextControl.TextExists("<datapoint.mrprescription>"))
                        fullTextControl.Replace("<datapoint.mrprescription>", GetPrescription(dataSet.Tables["LastPrescriptionPharmacyGuid"].Rows.FirstOrDefault(),
                        dataSet.Tables["LastPatientPrescription"].Rows.FirstOrDefault(), dataSet.Tables["LastPatientPrescriptionFromPrescribeService"].Rows.FirstOrDefault(), dataSet.Tables["PatientPrescriptionDetails"], dataSet));
                    // The order text combines the latest order row, the first referring-doctor id
                    // row, and the full diagnosis, service and histology tables for that order.
                    if (fullTextControl.TextExists("<datapoint.mrorder>"))
                        fullTextControl.Replace("<datapoint.mrorder>", GetOrder(dataSet.Tables["LastPatientOrder"].Rows.FirstOrDefault(), dataSet.Tables["ReferringDoctorId"].Rows.FirstOrDefault(), dataSet.Tables["PatientOrderDiagnoses"], dataSet.Tables["PatientOrderServices"], dataSet.Tables["PatientOrderHistology"], dataSet));
                    // The pathology bookmark reads the first row of LastClinicalChiefComplaints,
                    // not a pathology table.
                    if (fullTextControl.TextExists("<datapoint.mrpathology>"))
                        fullTextControl.Replace("<datapoint.mrpathology>", GetPathology(dataSet.Tables["LastClinicalChiefComplaints"].Rows.FirstOrDefault(), dataSet));
                    // Current supplements follow the list pattern: the whole table is passed to
                    // the helper.
                    if (fullTextControl.TextExists("<datapoint.currentsupplements>"))
                        fullTextControl.ReplaceReturn("<datapoint.currentsupplements>", GetCurrentSupplements(dataSet.Tables["CurrentSupplements"], dataSet));
                }

                #region "Last Clinical Data Points" Mr. variable images and other single use bookmarks
                // Per-field markers for the latest records sit under their own prefix, outside the
                // datapoint block, so they are processed even when the template has no datapoint
                // bookmarks. They run after that block.
                if (fullTextControl.TextExists("<mr"))
                {
                    // Each Process helper gets the latest record's row, which may be null, plus
                    // the document, and fills every field marker under its prefix itself.
                    if (fullTextControl.TextExists("<mrleftimplant."))
                        ProcessMRLeftImplant(dataSet.Tables["LastClinicalImplantsLeft"].Rows.FirstOrDefault(), fullTextControl);
                    if (fullTextControl.TextExists("<mrrightimplant."))
                        ProcessMRRightImplant(dataSet.Tables["LastClinicalImplantsRight"].Rows.FirstOrDefault(), fullTextControl);
                    // The cleanup runs only when a marker spelled with these capitals is still
                    // found after the left and right processing above.
                    if (fullTextControl.TextExists("<MRLeftImplant.") || fullTextControl.TextExists("<MRRightImplant."))
                        CleanMRImplant(fullTextControl);
                    // Surgery field markers are filled from the same LastClinicalSurgery first row
                    // that feeds the datapoint surgery bookmark.
                    if (fullTextControl.TextExists("<mrsurgery."))
                        ProcessMRSurgery(dataSet.Tables["LastClinicalSurgery"].Rows.FirstOrDefault(), fullTextControl);
                    // Pre-certification field markers reuse the same two first rows as the
                    // datapoint pre-certification bookmark.
                    if (fullTextControl.TextExists("<mrprecert."))
                        ProcessMRPreCertification(dataSet.Tables["LastPatientPreCertifications"].Rows.FirstOrDefault(),
                            dataSet.Tables["PatientPreCertificationsProcCodes"].Rows.FirstOrDefault(), fullTextControl);
                    // Vital-sign field markers get the full PatientClinicalVitalSigns table, not
                    // the LastVitalSign row used by the datapoint bookmark.
                    if (fullTextControl.TextExists("<mrvitalsigns."))
                        GetMRVitalSigns(dataSet.Tables["PatientClinicalVitalSigns"], fullTextControl);

                    #region Single use bookmarks
                    // Each of the four pathology markers follows the same shape. The value starts
                    // empty and is read from the "Item" column of its single-row table only when
                    // the marker is found and the row exists. The ReplaceReturn after the if block
                    // then runs every time, so the marker is cleared even when there is no data.
                    string sPathologyDate = "";
                    if (fullTextControl.TextExists("<mrchiefcomplaintpathology.pathologydate>"))
                    {
                        // FirstOrDefault yields null for an empty table, which leaves
                        // sPathologyDate empty.
                        DataRow dataRow = dataSet.Tables["CurrentPathologyDate"].Rows.FirstOrDefault();
                        if (dataRow != null)
                            sPathologyDate = Convert.ToString(dataRow["Item"]);
                    }
                    fullTextControl.ReplaceReturn("<MRChiefComplaintPathology.PathologyDate>", sPathologyDate);
                    // Site uses the same found-then-read, always-replace sequence as the date
                    // above, with the CurrentPathologySite table.
                    string sPathologySite = "";
                    if (fullTextControl.TextExists("<MRChiefComplaintPathology.pathologysite>"))
                    {
                        DataRow dataRow = dataSet.Tables["CurrentPathologySite"].Rows.FirstOrDefault();
                        if (dataRow != null)
                            sPathologySite = Convert.ToString(dataRow["Item"]);
                    }
                    fullTextControl.ReplaceReturn("<MRChiefComplaintPathology.pathologysite>", sPathologySite);
                    // Type follows the same sequence, with the CurrentPathologyType table.
                    string sPathologyType = "";
                    if (fullTextControl.TextExists("<MRChiefComplaintPathology.pathologytype>"))
                    {
                        DataRow dataRow = dataSet.Tables["CurrentPathologyType"].Rows.FirstOrDefault();
                        if (dataRow != null)
                            sPathologyType = Convert.ToString(dataRow["Item"]);
                    }
                    fullTextControl.ReplaceReturn("<MRChiefComplaintPathology.pathologytype>", sPathologyType);
                    // Comments follow the same sequence, with the CurrentPathologyComments table.
                    string sPathologyComments = "";
                    if (fullTextControl.TextExists("<MRChiefComplaintPathology.pathologycomments>"))
                    {
                        DataRow dataRow = dataSet.Tables["CurrentPathologyComments"].Rows.FirstOrDefault();
                        if (dataRow != null)
                            sPathologyComments = Convert.ToString(dataRow["Item"]);
                    }
                    fullTextControl.ReplaceReturn("<MRChiefComplaintPathology.pathologycomments>", sPathologyComments);
                }

                #endregion
                #endregion

                #region Remaining General Bookmarks
                // Personal info and the face shot are handed to helpers with the whole DataSet.
                // Unlike the blocks below, they run without a prefix probe here.
                GetPersonalInfo(fullTextControl, dataSet, false);
                GetPersonalInfoFaceShot(fullTextControl, dataSet);

                // Providers
                if (fullTextControl.TextExists("<referringprovider."))
                {
                    // The referring-doctor ids collected here drive both the name lookup and the
                    // address lookup further down.
                    List<int> referringsDoctorIds = new List<int>();
                    DataTable referringsDoctorIdsDT = dataSet.Tables["ReferringsDoctorIds"];
                    // A missing or empty ReferringsDoctorIds table leaves the list empty, and that
                    // empty list is still passed to the lookups below.
                    if (referringsDoctorIdsDT != null && referringsDoctorIdsDT.Rows.Count > 0)
                    {
                        foreach (DataRow row in referringsDoctorIdsDT.Rows)
                        {
                            // Each row must hold a value convertible to int; Convert.ToInt32
                            // throws on DBNull.
                            referringsDoctorIds.Add(Convert.ToInt32(row["ReferringDoctorId"]));
                        }
                    }

                    // The name comes from the Client lookup using every collected id, not from the
                    // DataSet.
                    fullTextControl.Replace("<referringprovider.referringprovider>", Client.ReferringDoctors.GetNameByRelationship(referringsDoctorIds));

                    // The primary care provider name is read from the "Item" column of a
                    // single-row table. It becomes empty when the table has no row.
                    string sPrimaryCareProvider = "";
                    DataRow primaryCareProviderRow = dataSet.Tables["PatientPrimaryCareProvider"].Rows.FirstOrDefault();
                    if (primaryCareProviderRow != null)
                        sPrimaryCareProvider = Convert.ToString(primaryCareProviderRow["Item"]);
                    fullTextControl.Replace("<referringprovider.primarycareprovider>", sPrimaryCareProvider);
                    //Load in all provider relationships and load any names with those bookmarks
                    //Provider relationships are not case sensitive so we need to name the bookmarks exactly like the providerRelationship data
                    //except all spaces are removed
                    DataSet allProviders = Client.ProviderRelationships.GetProviderRelationship();
                    // One bookmark per relationship row in the first table. The bookmark text is
                    // the relationship with its spaces removed, so "Physical Therapist" fills
                    // "<referringprovider.PhysicalTherapist>". Relationships whose bookmark is
                    // absent simply find nothing to replace.
                    if (allProviders != null && allProviders.Tables.Count > 0)
                    {
                        var clinicalOtherProvidersData = dataSet.Tables["PatientClinicalOtherProviders"];
                        foreach (var item in allProviders.Tables[0].Rows)
                        {
                            var providerRelationship = Convert.ToString(((DataRow)item)["ProviderRelationship"]);
                            // The helper picks the referring-doctor ids tied to this relationship
                            // out of the patient's other-provider table. The resulting list feeds
                            // the same name lookup as the main referring provider.
                            var otherReferringsDoctorIds = GetReferringsDoctorIds(clinicalOtherProvidersData, providerRelationship);
                            fullTextControl.Replace("<referringprovider." + providerRelationship.Replace(" ", "") + ">", Client.ReferringDoctors.GetNameByRelationship(otherReferringsDoctorIds));
                        }
                    }

                    // The address lookup uses the same id list as the referring-provider name. A
                    // null result blanks the four address bookmarks.
                    DataRow referringProvider = Client.ReferringDoctors.GetByRelationship(referringsDoctorIds);
                    if (referringProvider != null)
                    {
                        fullTextControl.Replace("<referringprovider.address>", Convert.ToString(referringProvider["address"]));
                        fullTextControl.Replace("<referringprovider.city>", Convert.ToString(referringProvider["city"]));
                        fullTextControl.Replace("<referringprovider.state>", Convert.ToString(referringProvider["state"]));
                        // Zip formatting, used throughout the method: trim and strip hyphens from
                        // zip, then append "-" plus the trimmed, hyphen-free zip4 only when it is
                        // non-empty. For example, zip "12345-" with zip4 " 6789" gives
                        // "12345-6789", and an empty zip4 gives "12345".
                        fullTextControl.Replace("<referringprovider.zip>", Convert.ToString(referringProvider["zip"]).Trim().Replace("-", "") + (Convert.ToString(referringProvider["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(referringProvider["zip4"]).Trim().Replace("-", "") : ""));
                    }
                    else
                    {
                        // Without a matching provider row, the address bookmarks are cleared so no
                        // raw tags remain.
                        fullTextControl.Replace("<referringprovider.address>", "");
                        fullTextControl.Replace("<referringprovider.city>", "");
                        fullTextControl.Replace("<referringprovider.state>", "");
                        fullTextControl.Replace("<referringprovider.zip>", "");
                    }
                }


                // Addresses
                if (fullTextControl.TextExists("<presentaddress."))
                {
                    // The present address fills seven bookmarks from the first
                    // PatientPresentAddress row. Each bookmark is blanked when there is no row.
                    System.Data.DataRow dataRow = dataSet.Tables["PatientPresentAddress"].Rows.FirstOrDefault();
                    if (dataRow != null)
                    {
                        fullTextControl.Replace("<presentaddress.address>", Convert.ToString(dataRow["address"]));
                        fullTextControl.Replace("<presentaddress.apt#>", Convert.ToString(dataRow["apt"]));
                        fullTextControl.Replace("<presentaddress.city>", Convert.ToString(dataRow["city"]));
                        fullTextControl.Replace("<presentaddress.state>", Convert.ToString(dataRow["state"]));
                        // Same zip plus zip4 rule as the referring provider.
                        fullTextControl.Replace("<presentaddress.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-","") : ""));
                        // Phone strings are passed through GetPhoneFromString before insertion, as
                        // is every phone and fax value in this method.
                        fullTextControl.Replace("<presentaddress.homephone>", GetPhoneFromString(Convert.ToString(dataRow["homephone"])));
                        fullTextControl.Replace("<presentaddress.cellphone>", GetPhoneFromString(Convert.ToString(dataRow["cell"])));
                    }
                    else
                    {
                        fullTextControl.Replace("<presentaddress.address>", "");
                        fullTextControl.Replace("<presentaddress.apt#>", "");
                        fullTextControl.Replace("<presentaddress.city>", "");
                        fullTextControl.Replace("<presentaddress.state>", "");
                        fullTextControl.Replace("<presentaddress.zip>", "");
                        fullTextControl.Replace("<presentaddress.homephone>", "");
                        fullTextControl.Replace("<presentaddress.cellphone>", "");
                    }
                }
                if (fullTextControl.TextExists("<permanentaddress."))
                {
                    // The permanent address has its own phone columns, "permphone" and "altphone".
                    // It otherwise mirrors the present address, including blanking when there is
                    // no row.
                    System.Data.DataRow dataRow = dataSet.Tables["PatientPermAddress"].Rows.FirstOrDefault();
                    if (dataRow != null)
                    {
                        fullTextControl.Replace("<permanentaddress.address>", Convert.ToString(dataRow["address"]));
                        fullTextControl.Replace("<permanentaddress.apt#>", Convert.ToString(dataRow["apt"]));
                        fullTextControl.Replace("<permanentaddress.city>", Convert.ToString(dataRow["city"]));
                        fullTextControl.Replace("<permanentaddress.state>", Convert.ToString(dataRow["state"]));
                        fullTextControl.Replace("<permanentaddress.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                        fullTextControl.Replace("<permanentaddress.permanentphone>", GetPhoneFromString(Convert.ToString(dataRow["permphone"])));
                        fullTextControl.Replace("<permanentaddress.alternatenumber>", GetPhoneFromString(Convert.ToString(dataRow["altphone"])));
                    }
                    else
                    {
                        fullTextControl.Replace("<permanentaddress.address>", "");
                        fullTextControl.Replace("<permanentaddress.apt#>", "");
                        fullTextControl.Replace("<permanentaddress.city>", "");
                        fullTextControl.Replace("<permanentaddress.state>", "");
                        fullTextControl.Replace("<permanentaddress.zip>", "");
                        fullTextControl.Replace("<permanentaddress.permanentphone>", "");
                        fullTextControl.Replace("<permanentaddress.alternatenumber>", "");
                    }
                }
                if (fullTextControl.TextExists("<employeraddress."))
                {
                    // The employer block also fills employer name and occupation. Phone and fax
                    // both go through the phone formatter.
                    System.Data.DataRow dataRow = dataSet.Tables["PatientEmployerAddress"].Rows.FirstOrDefault();
                    if (dataRow != null)
                    {
                        fullTextControl.Replace("<employeraddress.employer>", Convert.ToString(dataRow["employer"]));
                        fullTextControl.Replace("<employeraddress.address>", Convert.ToString(dataRow["address"]));
                        fullTextControl.Replace("<employeraddress.city>", Convert.ToString(dataRow["city"]));
                        fullTextControl.Replace("<employeraddress.state>", Convert.ToString(dataRow["state"]));
                        fullTextControl.Replace("<employeraddress.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                        fullTextControl.Replace("<employeraddress.phone>", GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                        fullTextControl.Replace("<employeraddress.fax>", GetPhoneFromString(Convert.ToString(dataRow["fax"])));
                        fullTextControl.Replace("<employeraddress.occupation>", Convert.ToString(dataRow["occupation"]));
                    }
                    else
                    {
                        fullTextControl.Replace("<employeraddress.employer>", "");
                        fullTextControl.Replace("<employeraddress.address>", "");
                        fullTextControl.Replace("<employeraddress.city>", "");
                        fullTextControl.Replace("<employeraddress.state>", "");
                        fullTextControl.Replace("<employeraddress.zip>", "");
                        fullTextControl.Replace("<employeraddress.phone>", "");
                        fullTextControl.Replace("<employeraddress.fax>", "");
                        fullTextControl.Replace("<employeraddress.occupation>", "");
                    }
                }
                // Emergency Contact
                if (fullTextControl.TextExists("<emergencycontact."))
                {
                    // Emergency contact: fourteen bookmarks from the first PatientEmergencyContact
                    // row, all blanked when there is no row.
                    System.Data.DataRow dataRow = dataSet.Tables["PatientEmergencyContact"].Rows.FirstOrDefault();
                    if (dataRow != null)
                    {
                        fullTextControl.Replace("<emergencycontact.relationship>", Convert.ToString(dataRow["relationship"]));
                        // Full name is "last, first middle". With last "A", first "B" and middle
                        // "C" this gives "A, B C"; an empty middle initial leaves a trailing
                        // space.
                        fullTextControl.Replace("<emergencycontact.fullname>", Convert.ToString(dataRow["lastname"]) + ", " + Convert.ToString(dataRow["firstname"]) + " " + Convert.ToString(dataRow["middleinitial"]));
                        fullTextControl.Replace("<emergencycontact.lastname>", Convert.ToString(dataRow["lastname"]));
                        fullTextControl.Replace("<emergencycontact.firstname>", Convert.ToString(dataRow["firstname"]));
                        fullTextControl.Replace("<emergencycontact.middleinitial>", Convert.ToString(dataRow["middleinitial"]));
                        fullTextControl.Replace("<emergencycontact.nickname>", Convert.ToString(dataRow["nickname"]));
                        fullTextControl.Replace("<emergencycontact.address>", Convert.ToString(dataRow["address"]));
                        fullTextControl.Replace("<emergencycontact.apt#>", Convert.ToString(dataRow["apt"]));
                        fullTextControl.Replace("<emergencycontact.city>", Convert.ToString(dataRow["city"]));
                        fullTextControl.Replace("<emergencycontact.state>", Convert.ToString(dataRow["state"]));
                        fullTextControl.Replace("<emergencycontact.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                        fullTextControl.Replace("<emergencycontact.homephone>", GetPhoneFromString(Convert.ToString(dataRow["homephone"])));
                        fullTextControl.Replace("<emergencycontact.workphone>", GetPhoneFromString(Convert.ToString(dataRow["workphone"])));
                        fullTextControl.Replace("<emergencycontact.cellphone>", GetPhoneFromString(Convert.ToString(dataRow["cellphone"])));
                    }
                    else
                    {
                        fullTextControl.Replace("<emergencycontact.relationship>", "");
                        fullTextControl.Replace("<emergencycontact.fullname>", "");
                        fullTextControl.Replace("<emergencycontact.lastname>", "");
                        fullTextControl.Replace("<emergencycontact.firstname>", "");
                        fullTextControl.Replace("<emergencycontact.middleinitial>", "");
                        fullTextControl.Replace("<emergencycontact.nickname>", "");
                        fullTextControl.Replace("<emergencycontact.address>", "");
                        fullTextControl.Replace("<emergencycontact.apt#>", "");
                        fullTextControl.Replace("<emergencycontact.city>", "");
                        fullTextControl.Replace("<emergencycontact.state>", "");
                        fullTextControl.Replace("<emergencycontact.zip>", "");
                        fullTextControl.Replace("<emergencycontact.homephone>", "");
                        fullTextControl.Replace("<emergencycontact.workphone>", "");
                        fullTextControl.Replace("<emergencycontact.cellphone>", "");
                    }
                }
                // Insurance
                if (fullTextControl.TextExists("<primaryinsurance."))
                {
                    // Every primary-insurance value starts empty, so any path that finds no data
                    // still clears all the bookmarks in the replacement sequence at the end of
                    // this block.
                    string sInsuredType = string.Empty;
                    string sPrimaryInsurance = string.Empty;
                    string sPrimaryInsuranceCode = string.Empty;
                    string sPrimaryPolicyNumber = string.Empty;
                    string sPrimaryGroupNumber = string.Empty;
                    string sPrimaryInsuranceAddress = string.Empty;
                    string sPrimaryInsuranceCity = string.Empty;
                    string sPrimaryInsuranceState = string.Empty;
                    string sPrimaryInsuranceZip = string.Empty;
                    string sPrimaryInsurancePhone = string.Empty;
                    string sPrimaryInsuranceFax = string.Empty;
                    string sPrimaryInsuranceCopayIn = string.Empty;
                    string sPrimaryInsuranceCopayOut = string.Empty;
                    string sPrimaryInsuredName = string.Empty;
                    string sPrimaryEmployerName = string.Empty;
                    // -1 marks "no insurance row read". It matches neither the 0 nor the 1 branch
                    // below, so when the include flag is off or no row exists the insured name
                    // stays empty and every relationship checkbox stays false.
                    int iPrimaryInsuredType = -1;
                    Boolean bPrimaryInsuredRelationshipSelf = false;
                    Boolean bPrimaryInsuredRelationshipSpouse = false;
                    Boolean bPrimaryInsuredRelationshipChild = false;
                    Boolean bPrimaryInsuredRelationshipDependent = false;
                    // Insurance columns are read only when the caller asks for them. Otherwise the
                    // bookmarks below are replaced with empty strings.
                    if (bIncludePrimaryInsuranceInfo)
                    {
                        System.Data.DataRow dataRow = dataSet.Tables["PatientPrimaryInsurance"].Rows.FirstOrDefault();
                        if (dataRow != null)
                        {
                            sPrimaryInsurance = Convert.ToString(dataRow["company"]);
                            sPrimaryInsuranceCode = Convert.ToString(dataRow["code"]);
                            sPrimaryPolicyNumber = Convert.ToString(dataRow["policy"]);
                            sPrimaryGroupNumber = Convert.ToString(dataRow["insgroup"]);
                            sPrimaryInsuranceAddress = Convert.ToString(dataRow["address"]);
                            sPrimaryInsuranceCity = Convert.ToString(dataRow["city"]);
                            sPrimaryInsuranceState = Convert.ToString(dataRow["state"]);
                            sPrimaryInsuranceZip = Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : "");
                            sPrimaryInsurancePhone = GetPhoneFromString(Convert.ToString(dataRow["phone"]));
                            sPrimaryInsuranceFax = GetPhoneFromString(Convert.ToString(dataRow["fax"]));
                            sPrimaryInsuranceCopayIn = Convert.ToDouble(dataRow["inbcopay"]).ToString("$#,##0.00;-$#,##0.00");
                            sPrimaryInsuranceCopayOut = Convert.ToDouble(dataRow["onbcopay"]).ToString("$#,##0.00;-$#,##0.00");

                            // insuredtype selects where the insured person's details come from.
                            // Value 2 reads them from this insurance row, and 0 and 1 are handled
                            // after this block.
                            iPrimaryInsuredType = Convert.ToInt32(dataRow["insuredtype"]);
                            if (iPrimaryInsuredType == 2)//Patient responsible
                            {
                                sPrimaryInsuredName = Convert.ToString(dataRow["ilastname"]) + " " + Convert.ToString(dataRow["ifirstname"]);
                                sPrimaryEmployerName = Convert.ToString(dataRow["iemployer"]);
                                string sPrimaryInsuredRealtionship = Convert.ToString(dataRow["irelationship"]);
                                // Relationship flags use case-insensitive substring tests, so
                                // several can be true at once. "Husband" sets spouse, "Stepson"
                                // sets child, and "Self" sets self. A text matching none of the
                                // words, such as "Grandmother", falls through to dependent.
                                if (sPrimaryInsuredRealtionship.ToLower().IndexOf("self") >= 0)
                                    bPrimaryInsuredRelationshipSelf = true;
                                if (sPrimaryInsuredRealtionship.ToLower().IndexOf("spouse") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("wife") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("husband") >= 0)
                                    bPrimaryInsuredRelationshipSpouse = true;
                                if (sPrimaryInsuredRealtionship.ToLower().IndexOf("child") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("son") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("daughter") >= 0)
                                    bPrimaryInsuredRelationshipChild = true;
                                // Dependent is the fallback, set only when none of the three other
                                // flags matched.
                                if (!bPrimaryInsuredRelationshipSelf && !bPrimaryInsuredRelationshipSpouse && !bPrimaryInsuredRelationshipChild)
                                    bPrimaryInsuredRelationshipDependent = true;
                            }
                        }
                    }
                    // Type 0 takes the insured name and employer from single-value patient tables
                    // and always checks the Self box. It sits outside the include-flag block but
                    // can only be reached when that block read a row.
                    if (iPrimaryInsuredType == 0)//Patient insurance information
                    {
                        DataRow patientNameRow = dataSet.Tables["PatientName"].Rows.FirstOrDefault();
                        if (patientNameRow != null)
                        {
                            sPrimaryInsuredName = Convert.ToString(patientNameRow["Item"]);
                        }
                        string employerName = string.Empty;
                        DataRow employerRow = dataSet.Tables["EmployerName"].Rows.FirstOrDefault();
                        if (employerRow != null)
                        {
                            employerName = Convert.ToString(employerRow["Item"]);
                        }
                        // An empty employer value leaves sPrimaryEmployerName at its default empty
                        // string.
                        if (employerName != string.Empty)
                        {
                            sPrimaryEmployerName = employerName;
                        }
                        //For Patient Insurance Info, the insured relationship is automatically Self
                        bPrimaryInsuredRelationshipSelf = true;

                    }
                    else if (iPrimaryInsuredType == 1)
                    {
                        // Type 1 reads the insured name, relationship and employer from the
                        // responsible-party row. It uses the same substring rules for the
                        // checkboxes, and a missing row leaves everything empty.
                        System.Data.DataRow respartyRow = dataSet.Tables["PatientRespParty"].Rows.FirstOrDefault();
                        if (respartyRow != null)
                        {
                            sPrimaryInsuredName = Convert.ToString(respartyRow["lastname"]) + " " + Convert.ToString(respartyRow["firstname"]);
                            string sPrimaryInsuredRealtionship = Convert.ToString(respartyRow["relationship"]);
                            if (sPrimaryInsuredRealtionship.ToLower().IndexOf("self") >= 0)
                                bPrimaryInsuredRelationshipSelf = true;
                            if (sPrimaryInsuredRealtionship.ToLower().IndexOf("spouse") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("wife") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("husband") >= 0)
                                bPrimaryInsuredRelationshipSpouse = true;
                            if (sPrimaryInsuredRealtionship.ToLower().IndexOf("child") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("son") >= 0 || sPrimaryInsuredRealtionship.ToLower().IndexOf("daughter") >= 0)
                                bPrimaryInsuredRelationshipChild = true;
                            if (!bPrimaryInsuredRelationshipSelf && !bPrimaryInsuredRelationshipSpouse && !bPrimaryInsuredRelationshipChild)
                                bPrimaryInsuredRelationshipDependent = true;
                            sPrimaryEmployerName = Convert.ToString(respartyRow["employer"]);
                        }
                    }

                    // All fourteen text bookmarks are replaced every time the primary prefix is
                    // present, using either the values gathered above or their empty defaults.
                    fullTextControl.Replace("<primaryinsurance.insurancecompany>", sPrimaryInsurance);
                    fullTextControl.Replace("<primaryinsurance.insurancecode>", sPrimaryInsuranceCode);
                    fullTextControl.Replace("<primaryinsurance.policynumber>", sPrimaryPolicyNumber);
                    fullTextControl.Replace("<primaryinsurance.groupnumber>", sPrimaryGroupNumber);
                    fullTextControl.Replace("<primaryinsurance.claimsaddress>", sPrimaryInsuranceAddress);
                    fullTextControl.Replace("<primaryinsurance.city>", sPrimaryInsuranceCity);
                    fullTextControl.Replace("<primaryinsurance.state>", sPrimaryInsuranceState);
                    fullTextControl.Replace("<primaryinsurance.zip>", sPrimaryInsuranceZip);
                    fullTextControl.Replace("<primaryinsurance.phone>", sPrimaryInsurancePhone);
                    fullTextControl.Replace("<primaryinsurance.fax>", sPrimaryInsuranceFax);
                    fullTextControl.Replace("<primaryinsurance.innetworkco-pay>", sPrimaryInsuranceCopayIn);
                    fullTextControl.Replace("<primaryinsurance.outofnetworkco-pay>", sPrimaryInsuranceCopayOut);
                    fullTextControl.Replace("<primaryinsurance.insuredname>", sPrimaryInsuredName);
                    fullTextControl.Replace("<primaryinsurance.employername>", sPrimaryEmployerName);
                    // The four relationship bookmarks are set through SetCheckBox with the flags
                    // computed above, not through text replacement.
                    fullTextControl.SetCheckBox("<primaryinsurance.insuredrelationship.self>", bPrimaryInsuredRelationshipSelf);
                    fullTextControl.SetCheckBox("<primaryinsurance.insuredrelationship.spouse>", bPrimaryInsuredRelationshipSpouse);
                    fullTextControl.SetCheckBox("<primaryinsurance.insuredrelationship.child>", bPrimaryInsuredRelationshipChild);
                    fullTextControl.SetCheckBox("<primaryinsurance.insuredrelationship.dependent>", bPrimaryInsuredRelationshipDependent);
                }
                if (fullTextControl.TextExists("<secondaryinsurance."))
                {
                    // The row is fetched before the flag is tested, so the
                    // PatientSecondaryInsurance table must exist even when secondary info is
                    // excluded.
                    System.Data.DataRow dataRow2 = dataSet.Tables["PatientSecondaryInsurance"].Rows.FirstOrDefault();
                    // Secondary insurance is filled only when the caller includes it and a row
                    // exists; otherwise all twelve bookmarks are blanked. It has no insured-name
                    // or relationship bookmarks.
                    if (bIncludeSecondaryInsuranceInfo && dataRow2 != null)
                    {
                        fullTextControl.Replace("<secondaryinsurance.insurancecompany>", Convert.ToString(dataRow2["company"]));
                        fullTextControl.Replace("<secondaryinsurance.insurancecode>", Convert.ToString(dataRow2["code"]));
                        fullTextControl.Replace("<secondaryinsurance.policynumber>", Convert.ToString(dataRow2["policy"]));
                        fullTextControl.Replace("<secondaryinsurance.groupnumber>", Convert.ToString(dataRow2["insgroup"]));
                        fullTextControl.Replace("<secondaryinsurance.claimsaddress>", Convert.ToString(dataRow2["address"]));
                        fullTextControl.Replace("<secondaryinsurance.city>", Convert.ToString(dataRow2["city"]));
                        fullTextControl.Replace("<secondaryinsurance.state>", Convert.ToString(dataRow2["state"]));
                        fullTextControl.Replace("<secondaryinsurance.zip>", Convert.ToString(dataRow2["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow2["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow2["zip4"]).Trim().Replace("-", "") : ""));
                        fullTextControl.Replace("<secondaryinsurance.phone>", GetPhoneFromString(Convert.ToString(dataRow2["phone"])));
                        fullTextControl.Replace("<secondaryinsurance.fax>", GetPhoneFromString(Convert.ToString(dataRow2["fax"])));
                        // Same currency pattern and DBNull precondition as the primary copays.
                        fullTextControl.Replace("<secondaryinsurance.innetworkco-pay>",
                            Convert.ToDouble(dataRow2["inbcopay"]).ToString("$#,##0.00;-$#,##0.00"));
                        fullTextControl.Replace("<secondaryinsurance.outofnetworkco-pay>",
                            Convert.ToDouble(dataRow2["onbcopay"]).ToString("$#,##0.00;-$#,##0.00"));
                    }
                    else
                    {
                        fullTextControl.Replace("<secondaryinsurance.insurancecompany>", "");
                        fullTextControl.Replace("<secondaryinsurance.insurancecode>", "");
                        fullTextControl.Replace("<secondaryinsurance.policynumber>", "");
                        fullTextControl.Replace("<secondaryinsurance.groupnumber>", "");
                        fullTextControl.Replace("<secondaryinsurance.claimsaddress>", "");
                        fullTextControl.Replace("<secondaryinsurance.city>", "");
                        fullTextControl.Replace("<secondaryinsurance.state>", "");
                        fullTextControl.Replace("<secondaryinsurance.zip>", "");
                        fullTextControl.Replace("<secondaryinsurance.phone>", "");
                        fullTextControl.Replace("<secondaryinsurance.fax>", "");
                        fullTextControl.Replace("<secondaryinsurance.innetworkco-pay>", "");
                        fullTextControl.Replace("<secondaryinsurance.outofnetworkco-pay>", "");
                    }
                }
                // Responsible party
                if (fullTextControl.TextExists("<responsibleparty."))
                {
                    // The responsible party has two data sources. An empty or "self" relationship
                    // means the patient is responsible, so patient tables are used; any other
                    // relationship uses the responsible-party row's own columns.
                    System.Data.DataRow referenceRow = dataSet.Tables["PatientRespParty"].Rows.FirstOrDefault();
                    if (referenceRow != null)
                    {
                        string relationship = Convert.ToString(referenceRow["relationship"]);
                        // The self test is an exact match after lower-casing, so "Self" qualifies
                        // but "Myself" or "self " with a trailing space go to the other branch.
                        if (relationship.Length == 0 || relationship.ToLower().CompareTo("self") == 0)
                        {
                            fullTextControl.Replace("<responsibleparty.relationship>", Convert.ToString(referenceRow["relationship"]));
                            // The personal-info row supplies sex, middle initial, nickname and
                            // SSN. The name and date of birth come from PatientGeneralInfo and
                            // fill the method-level locals.
                            System.Data.DataRow personalInfoRow = dataSet.Tables["PatientPersonalInfo"].Rows.FirstOrDefault();
                            if (personalInfoRow != null)
                            {
                                string sex = Convert.ToString(personalInfoRow["sex"]);
                                System.Data.DataRow generalInfoRow = dataSet.Tables["PatientGeneralInfo"].Rows.FirstOrDefault();
                                if (generalInfoRow != null)
                                {
                                    sPatientLastname = Convert.ToString(generalInfoRow["lastname"]);
                                    sPatientFirstname = Convert.ToString(generalInfoRow["firstname"]);
                                    // ToShortDateString uses the current culture's short date
                                    // pattern. Convert.ToDateTime throws on DBNull, so "dob" must
                                    // be set when the general-info row exists.
                                    sDateOfBirth = Convert.ToDateTime(generalInfoRow["dob"]).ToShortDateString();
                                }

                                // If the general-info row is missing, the locals stay empty and
                                // fullname degrades to ", " plus the middle initial.
                                fullTextControl.Replace("<responsibleparty.fullname>", sPatientLastname + ", " + sPatientFirstname + " " + Convert.ToString(personalInfoRow["middleinitial"]));
                                fullTextControl.Replace("<responsibleparty.lastname>", sPatientLastname);
                                fullTextControl.Replace("<responsibleparty.firstname>", sPatientFirstname);
                                fullTextControl.Replace("<responsibleparty.middleinitial>", Convert.ToString(personalInfoRow["middleinitial"]));
                                // An empty nickname falls back to the patient's first name.
                                fullTextControl.Replace("<responsibleparty.nickname>",
                                     Convert.ToString(personalInfoRow["nickname"]).Length > 0 ? Convert.ToString(personalInfoRow["nickname"]) : sPatientFirstname);
                                fullTextControl.Replace("<responsibleparty.ssn>", GetSSNFromString(Convert.ToString(personalInfoRow["ssn"])));
                                fullTextControl.Replace("<responsibleparty.dob>", sDateOfBirth);
                            }
                            else
                            {
                                // These are blanked only when the personal-info row is missing.
                                // The relationship bookmark was already replaced above.
                                fullTextControl.Replace("<responsibleparty.fullname>", "");
                                fullTextControl.Replace("<responsibleparty.lastname>", "");
                                fullTextControl.Replace("<responsibleparty.firstname>", "");
                                fullTextControl.Replace("<responsibleparty.middleinitial>", "");
                                fullTextControl.Replace("<responsibleparty.nickname>", "");
                                fullTextControl.Replace("<responsibleparty.ssn>", "");
                                fullTextControl.Replace("<responsibleparty.dob>", "");
                            }

                            // For a self-responsible patient, the address comes from the patient's
                            // present address, read again here independently of the
                            // present-address block.
                            System.Data.DataRow addressRow = dataSet.Tables["PatientPresentAddress"].Rows.FirstOrDefault();
                            if (addressRow != null)
                            {
                                fullTextControl.Replace("<responsibleparty.address>", Convert.ToString(addressRow["address"]));
                                fullTextControl.Replace("<responsibleparty.apt#>", Convert.ToString(addressRow["apt"]));
                                fullTextControl.Replace("<responsibleparty.city>", Convert.ToString(addressRow["city"]));
                                fullTextControl.Replace("<responsibleparty.state>", Convert.ToString(addressRow["state"]));
                                fullTextControl.Replace("<responsibleparty.zip>", Convert.ToString(addressRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(addressRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(addressRow["zip4"]).Trim().Replace("-", "") : ""));
                                fullTextControl.Replace("<responsibleparty.homephone>", GetPhoneFromString(Convert.ToString(addressRow["homephone"])));
                                fullTextControl.Replace("<responsibleparty.cellphone>", GetPhoneFromString(Convert.ToString(addressRow["cell"])));
                            }
                            else
                            {
                                fullTextControl.Replace("<responsibleparty.address>", "");
                                fullTextControl.Replace("<responsibleparty.apt#>", "");
                                fullTextControl.Replace("<responsibleparty.city>", "");
                                fullTextControl.Replace("<responsibleparty.state>", "");
                                fullTextControl.Replace("<responsibleparty.zip>", "");
                                fullTextControl.Replace("<responsibleparty.homephone>", "");
                                fullTextControl.Replace("<responsibleparty.cellphone>", "");
                            }

                            // The employer bookmarks use the patient's employer address row and
                            // the same zip and phone formatting as the employer block.
                            System.Data.DataRow employerRow = dataSet.Tables["PatientEmployerAddress"].Rows.FirstOrDefault();
                            if (employerRow != null)
                            {
                                fullTextControl.Replace("<resppartyemployer.employer>", Convert.ToString(employerRow["employer"]));
                                fullTextControl.Replace("<resppartyemployer.address>", Convert.ToString(employerRow["address"]));
                                fullTextControl.Replace("<resppartyemployer.city>", Convert.ToString(employerRow["city"]));
                                fullTextControl.Replace("<resppartyemployer.state>", Convert.ToString(employerRow["state"]));
                                fullTextControl.Replace("<resppartyemployer.zip>", Convert.ToString(employerRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(employerRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(employerRow["zip4"]).Trim().Replace("-", "") : ""));
                                fullTextControl.Replace("<resppartyemployer.phone>", GetPhoneFromString(Convert.ToString(employerRow["phone"])));
                                fullTextControl.Replace("<resppartyemployer.fax>", GetPhoneFromString(Convert.ToString(employerRow["fax"])));
                                fullTextControl.Replace("<resppartyemployer.occupation>", Convert.ToString(employerRow["occupation"]));
                            }
                            else
                            {
                                fullTextControl.Replace("<resppartyemployer.employer>", "");
                                fullTextControl.Replace("<resppartyemployer.address>", "");
                                fullTextControl.Replace("<resppartyemployer.city>", "");
                                fullTextControl.Replace("<resppartyemployer.state>", "");
                                fullTextControl.Replace("<resppartyemployer.zip>", "");
                                fullTextControl.Replace("<resppartyemployer.phone>", "");
                                fullTextControl.Replace("<resppartyemployer.fax>", "");
                                fullTextControl.Replace("<resppartyemployer.occupation>", "");
                            }
                        }
                        else
                        {
                            // The non-self branch fills every responsible-party and employer
                            // bookmark from the single responsible-party row, where employer
                            // fields carry an "employer" column prefix. No missing-column fallback
                            // exists here.
                            fullTextControl.Replace("<responsibleparty.relationship>", Convert.ToString(referenceRow["relationship"]));
                            fullTextControl.Replace("<responsibleparty.fullname>", Convert.ToString(referenceRow["lastname"]) + ", " + Convert.ToString(referenceRow["firstname"]) + " " + Convert.ToString(referenceRow["middleinitial"]));
                            fullTextControl.Replace("<responsibleparty.lastname>", Convert.ToString(referenceRow["lastname"]));
                            fullTextControl.Replace("<responsibleparty.firstname>", Convert.ToString(referenceRow["firstname"]));
                            fullTextControl.Replace("<responsibleparty.middleinitial>", Convert.ToString(referenceRow["middleinitial"]));
                            fullTextControl.Replace("<responsibleparty.nickname>", Convert.ToString(referenceRow["nickname"]));
                            // dob is converted without a DBNull check, so this branch needs a date
                            // in the row.
                            fullTextControl.Replace("<responsibleparty.dob>", Convert.ToDateTime(referenceRow["dob"]).ToShortDateString());
                            fullTextControl.Replace("<responsibleparty.ssn>", GetSSNFromString(Convert.ToString(referenceRow["ssn"])));
                            fullTextControl.Replace("<responsibleparty.address>", Convert.ToString(referenceRow["address"]));
                            fullTextControl.Replace("<responsibleparty.apt#>", Convert.ToString(referenceRow["apt"]));
                            fullTextControl.Replace("<responsibleparty.city>", Convert.ToString(referenceRow["city"]));
                            fullTextControl.Replace("<responsibleparty.state>", Convert.ToString(referenceRow["state"]));
                            fullTextControl.Replace("<responsibleparty.zip>", Convert.ToString(referenceRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(referenceRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(referenceRow["zip4"]).Trim().Replace("-", "") : ""));
                            fullTextControl.Replace("<responsibleparty.homephone>", GetPhoneFromString(Convert.ToString(referenceRow["homephone"])));
                            fullTextControl.Replace("<responsibleparty.cellphone>", GetPhoneFromString(Convert.ToString(referenceRow["cell"])));
                            fullTextControl.Replace("<resppartyemployer.employer>", Convert.ToString(referenceRow["employer"]));
                            fullTextControl.Replace("<resppartyemployer.address>", Convert.ToString(referenceRow["employeraddress"]));
                            fullTextControl.Replace("<resppartyemployer.city>", Convert.ToString(referenceRow["employercity"]));
                            fullTextControl.Replace("<resppartyemployer.state>", Convert.ToString(referenceRow["employerstate"]));
                            fullTextControl.Replace("<resppartyemployer.zip>", Convert.ToString(referenceRow["employerzip"]).Trim().Replace("-", "") + (Convert.ToString(referenceRow["employerzip4"]).Trim().Length > 0 ? "-" + Convert.ToString(referenceRow["employerzip4"]).Trim().Replace("-", "") : ""));
                            fullTextControl.Replace("<resppartyemployer.phone>", GetPhoneFromString(Convert.ToString(referenceRow["employerphone"])));
                            fullTextControl.Replace("<resppartyemployer.fax>", GetPhoneFromString(Convert.ToString(referenceRow["employerfax"])));
                            fullTextControl.Replace("<resppartyemployer.occupation>", Convert.ToString(referenceRow["occupation"]));
                        }
                    }
                    else
                    {
                        // With no responsible-party row, every bookmark in both prefixes,
                        // relationship included, is cleared.
                        fullTextControl.Replace("<responsibleparty.fullname>", "");
                        fullTextControl.Replace("<responsibleparty.lastname>", "");
                        fullTextControl.Replace("<responsibleparty.firstname>", "");
                        fullTextControl.Replace("<responsibleparty.middleinitial>", "");
                        fullTextControl.Replace("<responsibleparty.nickname>", "");
                        fullTextControl.Replace("<responsibleparty.ssn>", "");
                        fullTextControl.Replace("<responsibleparty.dob>", "");
                        fullTextControl.Replace("<responsibleparty.address>", "");
                        fullTextControl.Replace("<responsibleparty.apt#>", "");
                        fullTextControl.Replace("<responsibleparty.city>", "");
                        fullTextControl.Replace("<responsibleparty.state>", "");
                        fullTextControl.Replace("<responsibleparty.zip>", "");
                        fullTextControl.Replace("<responsibleparty.homephone>", "");
                        fullTextControl.Replace("<responsibleparty.cellphone>", "");
                        fullTextControl.Replace("<resppartyemployer.employer>", "");
                        fullTextControl.Replace("<resppartyemployer.address>", "");
                        fullTextControl.Replace("<resppartyemployer.city>", "");
                        fullTextControl.Replace("<resppartyemployer.state>", "");
                        fullTextControl.Replace("<resppartyemployer.zip>", "");
                        fullTextControl.Replace("<resppartyemployer.phone>", "");
                        fullTextControl.Replace("<resppartyemployer.fax>", "");
                        fullTextControl.Replace("<resppartyemployer.occupation>", "");
                        fullTextControl.Replace("<responsibleparty.relationship>", "");
                    }
                }
                // Pharmacy for patient
                if (fullTextControl.TextExists("<Pharmacy."))
                {
                    // The null-conditional makes a missing row pass null to Convert.ToString,
                    // which yields an empty string, so an absent identifier takes the blanking
                    // branch.
                    string pharmacyGuid = Convert.ToString(dataSet.Tables["PatientPharmacyGuid"].Rows.FirstOrDefault()?["Item"]);
                    if (pharmacyGuid != null && pharmacyGuid.Length > 0)
                    {
                        // Store details are read from the prescribing-service pharmacy table only
                        // after an identifier was found.
                        DataRow pharmacyFromPrescribeService = dataSet.Tables["PharmacyFromPrescribeService"].Rows.FirstOrDefault();
                        if (pharmacyFromPrescribeService != null)
                        {
                            // Each pharmacy field is replaced only when its column is not DBNull.
                            // A null column leaves that bookmark as-is in the document instead of
                            // blanking it.
                            if (pharmacyFromPrescribeService["pharmacy_storename"] != DBNull.Value)
                            {
                                fullTextControl.Replace("<Pharmacy.Name>", pharmacyFromPrescribeService["pharmacy_storename"].ToString());
                            }

                            // The address is "address1, city" and needs both columns. If either is
                            // null, the address bookmark is not touched.
                            if (pharmacyFromPrescribeService["pharmacy_address1"] != DBNull.Value && pharmacyFromPrescribeService["pharmacy_city"] != DBNull.Value)
                            {
                                fullTextControl.Replace("<Pharmacy.Address>", pharmacyFromPrescribeService["pharmacy_address1"].ToString() + ", " + pharmacyFromPrescribeService["pharmacy_city"].ToString());
                            }

                            if (pharmacyFromPrescribeService["pharmacy_telephone1"] != DBNull.Value)
                            {
                                fullTextControl.Replace("<Pharmacy.Phone>", GetPhoneFromString(pharmacyFromPrescribeService["pharmacy_telephone1"].ToString()));
                            }

                            if (pharmacyFromPrescribeService["pharmacy_fax"] != DBNull.Value)
                            {
                                fullTextControl.Replace("<Pharmacy.Fax>", GetPhoneFromString(pharmacyFromPrescribeService["pharmacy_fax"].ToString()));
                            }
                        }
                        else
                        {
                            // A found identifier with no matching service row clears all four
                            // bookmarks.
                            fullTextControl.Replace("<Pharmacy.Name>", "");
                            fullTextControl.Replace("<Pharmacy.Address>", "");
                            fullTextControl.Replace("<Pharmacy.Phone>", "");
                            fullTextControl.Replace("<Pharmacy.Fax>", "");
                        }
                    }
                    else
                    {
                        // No identifier also clears all four bookmarks.
                        fullTextControl.Replace("<Pharmacy.Name>", "");
                        fullTextControl.Replace("<Pharmacy.Address>", "");
                        fullTextControl.Replace("<Pharmacy.Phone>", "");
                        fullTextControl.Replace("<Pharmacy.Fax>", "");
                    }
                }


                // Load Practice Name and phone
                if (fullTextControl.TextExists("<Practice"))
                {
                    // Practice name and phone come from Client lookups rather than the DataSet,
                    // and LoadPractice fills the bookmarks from them.
                    string practiceName = Client.Practices.GetDisplayName();
                    string practicePhone = Client.ServiceFacilities.GetDefaultPhoneByGlobalSettingsId();

                    LoadPractice(fullTextControl, practiceName, practicePhone);
                }


                // TextNOW number
                if (fullTextControl.TextExists("<TextNOW."))
                {
                    // The SMS number is looked up only when the practice has SMS enabled;
                    // otherwise the bookmark is replaced with an empty string.
                    string sSmsPhoneNumber = "";
                    if (Client.Practices.IsSmsEnabled())
                        sSmsPhoneNumber = Client.Sms.GetCorrespondencePhoneNumber();
                    fullTextControl.Replace("<TextNOW.PhoneNumber>", sSmsPhoneNumber);
                }


                // Total award points
                if (fullTextControl.TextExists("<TotalAwardPoints."))
                {
                    string sPoints = "";
                    string sReward = "";
                    // Points are written as stored. The remaining amount uses the currency
                    // pattern, for example 12.5 gives "$12.50". Both bookmarks are blank when
                    // there is no row.
                    System.Data.DataRow dataRow = dataSet.Tables["PatientAwardPoints"].Rows.FirstOrDefault();
                    if (dataRow != null)
                    {
                        sPoints = Convert.ToString(dataRow["AwardPoints"]);
                        sReward = Convert.ToDouble(dataRow["AwardPointsAmountRemaining"]).ToString("$#,##0.00;-$#,##0.00");
                    }
                    fullTextControl.Replace("<TotalAwardPoints.AwardPoints>", sPoints);
                    fullTextControl.Replace("<TotalAwardPoints.ValueOfAwardPoints>", sReward);
                }

                if (fullTextControl.TextExists("<myjaltalio."))
                {

                    // Label, legacy link, new link and practice id start empty or zero, so a
                    // missing server row produces empty hyperlinks.
                    string sMyJaltaLioInviteLabel = string.Empty;
                    string sMyJaltaLioInvite = string.Empty;
                    string sNewMyJaltaLioInvite = string.Empty;
                    int MyJaltaLioPracticeId = 0;
                    Boolean bEnabledNewMyJaltaLio = false;
                    // The server row is looked up by a fixed service type through two Client
                    // calls: type to id, then id to row.
                    int id = Client.HL7MessageServers.GetIdByServiceType(9);
                    DataRow row = Client.HL7MessageServers.GetById(id);
                    if (row != null)
                    {
                        // The legacy link, label and practice id are captured only when both the
                        // legacy link and the label are non-empty.
                        if (row["UrlInvite"].ToString() != string.Empty && row["UrlInviteLabel"].ToString() != string.Empty)
                        {
                            sMyJaltaLioInviteLabel = row["UrlInviteLabel"].ToString();
                            sMyJaltaLioInvite = row["UrlInvite"].ToString();
                            MyJaltaLioPracticeId = Convert.ToInt32(row["MyJaltaLioPracticeId"]);
                        }
                        // When both links are set, this second test runs after the first. It
                        // rewrites the label with the same value and rereads the practice id, so
                        // the new link is captured alongside the legacy one.
                        if (row["NewUrlInvite"].ToString() != string.Empty && row["UrlInviteLabel"].ToString() != string.Empty)
                        {
                            sMyJaltaLioInviteLabel = row["UrlInviteLabel"].ToString();
                            sNewMyJaltaLioInvite = row["NewUrlInvite"].ToString();
                            MyJaltaLioPracticeId = Convert.ToInt32(row["MyJaltaLioPracticeId"]);
                        }
                        // "EnabledNewMyJaltaLio" must be convertible to bool. It chooses which URL
                        // the first two bookmarks show.
                        bEnabledNewMyJaltaLio = Convert.ToBoolean(row["EnabledNewMyJaltaLio"]);
                    }
                    // The legacy link is lower-cased in full, then every "pid=" is removed and
                    // "<pid>" becomes "?PID=" plus the id. With id 42, "Invite<PID>" becomes
                    // "invite?PID=42".
                    if (sMyJaltaLioInvite != "" && sMyJaltaLioInvite.ToUpper().Contains("<PID>"))
                    {
                        sMyJaltaLioInvite = sMyJaltaLioInvite.ToLower().Replace("pid=", "");
                        sMyJaltaLioInvite = sMyJaltaLioInvite.Replace("<pid>", "?PID=" + MyJaltaLioPracticeId.ToString());
                    }
                    // The new link gets the bare id instead. With id 42, "Invite?pid=<PID>"
                    // becomes "invite?42", since "pid=" is stripped before "<pid>" is replaced.
                    if (sNewMyJaltaLioInvite != "" && sNewMyJaltaLioInvite.ToUpper().Contains("<PID>"))
                    {
                        sNewMyJaltaLioInvite = sNewMyJaltaLioInvite.ToLower().Replace("pid=", "");
                        sNewMyJaltaLioInvite = sNewMyJaltaLioInvite.Replace("<pid>", Convert.ToString(MyJaltaLioPracticeId));
                    }
                    // The urlinvite and legacyurlinvite bookmarks follow the enabled flag. The two
                    // "new"/"myjaltalio" bookmarks always get the new URL, which may be empty.
                    insertHyperlink("<myjaltalio.urlinvite>", sMyJaltaLioInviteLabel, bEnabledNewMyJaltaLio ? sNewMyJaltaLioInvite : sMyJaltaLioInvite, fullTextControl);
                    // The legacy bookmark gets the same choice of link as the urlinvite bookmark
                    // just above.
                    insertHyperlink("<myjaltalio.legacyurlinvite>", sMyJaltaLioInviteLabel, bEnabledNewMyJaltaLio ? sNewMyJaltaLioInvite : sMyJaltaLioInvite, fullTextControl);
                    insertHyperlink("<myjaltalio.newmyjaltaliourlinvite>", sMyJaltaLioInviteLabel, sNewMyJaltaLioInvite, fullTextControl);
                    insertHyperlink("<myjaltalio.myjaltaliourlinvite>", sMyJaltaLioInviteLabel, sNewMyJaltaLioInvite, fullTextControl);

                    // These form-entry bookmarks are always cleared here; this method supplies no
                    // values for them.
                    fullTextControl.Replace("<MyJaltaLio.PatientDOB>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientFName>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientMName>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientLName>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientGender>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientPhone>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientAddress>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientCity>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientState>", "");
                    fullTextControl.Replace("<MyJaltaLio.PatientZip>", "");
                    fullTextControl.Replace("<MyJaltaLio.PhotoOfficeAnswer>", "");
                    fullTextControl.Replace("<MyJaltaLio.PhotoMedPurposeAnswer>", "");
                    fullTextControl.Replace("<MyJaltaLio.PhotoInternetAnswer>", "");
                    fullTextControl.Replace("<MyJaltaLio.Signature>", "");
                }

                if (fullTextControl.TextExists("<myappointmentnow."))
                {
                    // A missing configuration row triggers an insert of default values before
                    // re-reading. Filling this bookmark can therefore write to the database, and a
                    // second read that still returned null would fail on the indexing below.
                    DataRow row = Client.ConfigMyAppointmentNOW.GetFirst();
                    if (row == null)
                    {
                        Client.ConfigMyAppointmentNOW.Insert(0, 0);
                        row = Client.ConfigMyAppointmentNOW.GetFirst();
                    }
                    string sAMyJaltaLioLink = Convert.ToString(row["Url"]);
                    string sAMyJaltaLioLinkLabel = Convert.ToString(row["UrlLabel"]);

                    // The practice id is fetched only when the link holds a "<PID>" placeholder.
                    // The link is then lower-cased, "pid=" is stripped, and "<pid>" becomes the
                    // bare id, as with the new invite link above. A missing server row leaves the
                    // id at 0.
                    if (sAMyJaltaLioLink != "" && sAMyJaltaLioLink.ToUpper().Contains("<PID>"))
                    {
                        int MyJaltaLioPracticeId = 0;
                        int id = Client.HL7MessageServers.GetIdByServiceType(9);
                        DataRow row_MyJaltaLioPracticeId = Client.HL7MessageServers.GetById(id);
                        if (row_MyJaltaLioPracticeId != null)
                        {
                            MyJaltaLioPracticeId = Convert.ToInt32(row_MyJaltaLioPracticeId["MyJaltaLioPracticeId"]);
                        }
                        sAMyJaltaLioLink = sAMyJaltaLioLink.ToLower().Replace("pid=", "");
                        sAMyJaltaLioLink = sAMyJaltaLioLink.Replace("<pid>", MyJaltaLioPracticeId.ToString());
                    }
                    // The label and the processed link go to insertHyperlink, just as the invite
                    // bookmarks do.
                    insertHyperlink("<myappointmentnow.url>", sAMyJaltaLioLinkLabel, sAMyJaltaLioLink, fullTextControl);

                }
                // Reminder e-mail bookmarks have no data source in this method and are always
                // cleared.
                if (fullTextControl.TextExists("<ReminderActionEmail."))
                {
                    fullTextControl.Replace("<ReminderActionEmail.FriendName>", "");
                    fullTextControl.Replace("<ReminderActionEmail.MyName>", "");
                    fullTextControl.Replace("<ReminderActionEmail.EmailContent>", "");
                }
                #endregion


            }
        }
    }
}
