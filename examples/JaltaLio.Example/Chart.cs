/*
 * Registers five database console jobs: chart sections, aesthetic treatments, lab orders and
 * results, treatment pathways, and clinical rules with quality measures. Each job takes the
 * patient id first. It can record one item of the kind named in the second argument and then lists
 * what the patient has, so a new item shows up in the listing. LookupId is the shared find-or-add
 * step for lookup lists, and the add callback runs only when no row matches. Every job returns 1
 * for arguments it cannot use and 0 once it has printed.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>The id of the row of a lookup list whose column holds the text (case aside), added first when the list has none.</summary>
        static Int32 LookupId(DataSet list, String idColumn, String textColumn, String text, Func<Int32> add)
        {
            // Only the first table of the set is searched, and the first matching row wins when
            // the text occurs more than once. A DBNull cell converts to "" and so matches only an
            // empty text.
            var row = list.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => String.Equals(Convert.ToString(r[textColumn]), text, StringComparison.OrdinalIgnoreCase));
            // When nothing matches, the id is whatever the callback returns: a newly inserted
            // row's id, or 0 when the caller passes a callback that adds nothing.
            return row != null ? Convert.ToInt32(row[idColumn]) : add();
        }

        // The rest of the chart, JaltaLio.DataAccess.Database on MariaDB.
        static void RegisterChart()
        {
            // When a kind is given with too few arguments, its branch is skipped and the chain
            // ends at the final test, which returns 1. For example, "diagnosis I10" with no
            // description fails this way. With only the patient id, the job just lists.
            Job("db-chart-sections", "PATIENTID [diagnosis CODE DESCRIPTION [HEALTHSTATUS] | immunization VACCINE LOT AMOUNT UNIT | family CONDITION RELATIONSHIP | social DESCRIPTION STATUS | past-surgery SURGERY YYYY-MM-DD HOSPITAL REASON | complaint COMPLAINT COMMENTS]   (record one item, then list the patient's diagnoses, immunizations, family and social history, past surgeries and chief complaints)", args =>
            {
                if (args.Length < 1) return 1;
                // A patient id that is not a whole number makes Int32.Parse throw before any
                // connection is opened.
                var id = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    // Every item recorded in one run is stamped with this single moment.
                    var now = DateTime.Now;
                    // An empty kind means list only. It is the one kind the final else-if lets
                    // through without recording.
                    var kind = args.Length > 1 ? args[1] : "";
                    if (kind == "diagnosis" && args.Length >= 4)
                    {
                        // Health status 0 is passed when none is named.
                        var healthStatus = 0;
                        if (args.Length > 4)
                        {
                            // The callback returns 0, so an unknown status is never added. Instead
                            // 0 is the not-found signal tested on the next line.
                            healthStatus = LookupId(client.ListHealthStatus.Get(), "id", "description", args[4], () => 0);
                            if (healthStatus == 0) { Console.WriteLine("health status not in the list: " + args[4]); return 1; }
                        }
                        // A code with a letter is ICD-10 (I10), one of digits ICD-9 (401.9).
                        client.ClinicalDiagnoses.Insert(id, now, args[2], args[3], false, new DateTime(1900, 1, 1), true, true, "", healthStatus, Char.IsLetter(args[2].FirstOrDefault()) ? 10 : 9);
                    }
                    else if (kind == "immunization" && args.Length >= 6)
                    {
                        // The check on the next line treats 0 as a vaccine name not found.
                        var vaccine = client.Vaccines.GetIdByName(args[2]);
                        // The known names come from the VaccineName column, so the user can retry
                        // with a listed name.
                        if (vaccine == 0) { Console.WriteLine("vaccine not in the list: " + args[2] + " (" + String.Join(", ", client.Vaccines.Get().Tables[0].Rows.Cast<DataRow>().Select(r => r["VaccineName"])) + ")"); return 1; }
                        // 1900-01-01 fills every date argument that has no value here.
                        var none = new DateTime(1900, 1, 1);
                        // The lot (args[3]) is passed after the amount (args[4]) and the unit
                        // (args[5]), not in command-line order. The logged user is passed among
                        // the trailing arguments.
                        client.ClinicalImmunizations.Insert(id, none, 0, vaccine, now, args[4], args[5], args[3], "", "", true, now, 0, "CP", 0, 0, 0, 0, 0, false, 0, 0,
                            client.LoggedUserId, 0, none, none, none, 0, none, none, 0, none, none, 0, none, none);
                    }
                    else if (kind == "family" && args.Length >= 4)
                        client.ClinicalFamilyHistory.Insert(id, now, LookupId(client.FamilyHistoryDescription.Get(), "FamilyHistoryDescriptionId", "Label", args[2],
                            () => client.FamilyHistoryDescription.Insert(args[2], false, "", false)), args[3], "");
                    else if (kind == "social" && args.Length >= 4)
                    {
                        // A missing description is added. Its third argument is true only for the
                        // label "Smoking Status", ignoring case.
                        var description = LookupId(client.SocialHistoryDescriptions.Get(), "SocialHistoryDescriptionId", "Label", args[2],
                            () => client.SocialHistoryDescriptions.Insert(args[2], "", String.Equals(args[2], "Smoking Status", StringComparison.OrdinalIgnoreCase), false));
                        // The statuses listed are only those of this description. Copy makes a
                        // table with no owning DataSet, because adding a table that already
                        // belongs to one to a new DataSet throws. A missing status is added under
                        // this description.
                        var status = LookupId(new DataSet { Tables = { client.SmokingStatus.GetBySocialHistoryDescriptionId(description).Copy() } }, "SmokingStatusId", "Label", args[3],
                            () => client.SmokingStatus.Insert("", args[3], false, description));
                        // Both ids come from the find-or-add steps above, so they always exist by
                        // this point.
                        client.ClinicalSocialHistory.Insert(id, now, description, status, "");
                    }
                    else if (kind == "past-surgery" && args.Length >= 6)
                    {
                        // The single date given is passed as both the start and the end date of
                        // the surgery.
                        var date = ParseDate(args[3]);
                        client.ClinicalPastSurgeries.Insert(id, args[2], false, args[4], "", "", "", "", "", "", "", date, date, args[5], "");
                    }
                    else if (kind == "complaint" && args.Length >= 4)
                        client.ClinicalChiefComplaints.Insert(id, now, LookupId(client.ChiefComplaints.Get(), "ChiefComplaintId", "Complaint", args[2],
                            () => client.ChiefComplaints.Insert(args[2], "", "", "", 0, false, 10)), args[3], 0, 0, new DateTime(1900, 1, 1), 0, "", 0);
                    else if (kind != "") return 1;
                    // The listing runs after any recording, and also when nothing was recorded.
                    Console.WriteLine("diagnoses:");
                    // Column names are given as each query returns them, so their case differs
                    // from query to query.
                    Print(client.ClinicalDiagnoses.GetByPatientForListView(id).Tables[0], "cdiagnosisid", "entrydate", "IcdVersion", "DiagCode", "Description", "Active");
                    Console.WriteLine("immunizations:");
                    Print(client.ClinicalImmunizations.GetByPatientForListView(id).Tables[0], "cimmunizationid", "VaccineName", "CVXCode", "Administered", "VaccineLotNumber");
                    Console.WriteLine("family history:");
                    Print(client.ClinicalFamilyHistory.GetByPatientForListView(id).Tables[0], "clinicalfamilyhistoryid", "label", "relationship");
                    Console.WriteLine("social history:");
                    Print(client.ClinicalSocialHistory.GetByPatientId(id).Tables[0], "clinicalsocialhistoryid", "SocialHistoryName", "Detail");
                    Console.WriteLine("past surgeries:");
                    Print(client.ClinicalPastSurgeries.GetByPatientId(id).Tables[0], "cpastsurgeryid", "startdate", "type", "name", "reason");
                    Console.WriteLine("chief complaints:");
                    Print(client.ClinicalChiefComplaints.GetByPatientForListView(id).Tables[0], "CChiefComplaintId", "EntryDate", "Complaint", "Comments");
                }
                return 0;
            });

            // The same pattern as above: a kind with too few arguments falls through to the return
            // of 1.
            Job("db-aesthetic", "PATIENTID [injectable NAME LOT EXPIRES SITE UNITS | laser TYPE TECH AREA FLUENCE | implant SIDE MANUFACTURER PRODUCT LOT SERIAL | surgery \"YYYY-MM-DD HH:MM\" PROVIDER FACILITY REASON]   (record one aesthetic treatment, then list the patient's injectables with their lots and sites, laser treatments with their areas, implants and surgeries)", args =>
            {
                if (args.Length < 1) return 1;
                var id = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    var now = DateTime.Now;
                    var kind = args.Length > 1 ? args[1] : "";
                    if (kind == "injectable" && args.Length >= 7)
                    {
                        // Both values are parsed before any insert, so a bad date or unit count
                        // throws before anything is written.
                        var expires = ParseDate(args[4]);
                        // The invariant culture makes "1.5" parse the same under every locale. A
                        // value that is not a number throws.
                        var units = Double.Parse(args[6], CultureInfo.InvariantCulture);
                        // The new injectable's id links the lot, and the lot's id together with it
                        // links the injection site. That is why the three inserts must run in this
                        // order.
                        var injectable = client.ClinicalInjectables.Insert(id, now, args[2], 0);
                        var lot = client.ClinicalInjectableLots.Insert(id, injectable, args[3], expires, "");
                        client.ClinicalInjectionSites.Insert(id, injectable, lot, args[5], units, "");
                    }
                    else if (kind == "laser" && args.Length >= 6)
                    {
                        // TECH (args[3]) goes before TYPE (args[2]) in this call. The returned id
                        // ties the area to the treatment.
                        var treatment = client.ClinicalLaserTreatments.Insert(id, now, args[3], args[2], "", "", "", "", "", "", "", 0);
                        // AREA and FLUENCE fill the area row. The listing reads the fluence back
                        // from the jcm2 column.
                        client.ClinicalLaserTreatmentAreas.Insert(id, treatment, args[4], "1", args[5], "", "", 0, "", 0, "", "", 0, "", "", false);
                    }
                    else if (kind == "implant" && args.Length >= 7)
                        client.ClinicalImplants.Insert(id, now, client.LoggedUserName, args[2], args[3], args[4], "", args[5], args[6], true, "", "", "", 0);
                    else if (kind == "surgery" && args.Length >= 6)
                        client.ClinicalSurgeries.Insert(id, ParseDate(args[2]), args[4], args[3], "", "", "", "", args[5], "", 0, "", 0);
                    else if (kind != "") return 1;
                    // Each injectable row leads to a second query for its lots and sites, so this
                    // makes one extra round trip per injectable.
                    Console.WriteLine("injectables:");
                    foreach (DataRow row in client.ClinicalInjectables.GetByPatientForListView(id).Tables[0].Rows)
                    {
                        Console.WriteLine("  " + row["cinjectableid"] + " | " + row["entrydate"] + " | " + row["injectable"] + " | " + row["totalunits"] + " units");
                        // The result holds two tables, looked up by name below. The Tables indexer
                        // returns null for a name that is absent.
                        var details = client.ClinicalInjectables.GetLotsAndInjectionSitesByPatientForListViews(id, Convert.ToInt32(row["cinjectableid"]));
                        foreach (DataRow lot in details.Tables["ClinicalInjectableLots"].Rows) Console.WriteLine("    lot " + lot["lotnumber"] + " expires " + lot["expirationdate"]);
                        foreach (DataRow site in details.Tables["ClinicalInjectionSites"].Rows) Console.WriteLine("    site " + site["Site"] + ": " + site["Units"] + " units of lot " + site["LotNumber"]);
                    }
                    Console.WriteLine("laser treatments:");
                    // Areas are read per treatment, by both patient and treatment id.
                    foreach (DataRow row in client.ClinicalLaserTreatments.GetByPatientForListView(id).Tables[0].Rows)
                    {
                        Console.WriteLine("  " + row["clasertreatmentid"] + " | " + row["entrydate"] + " | " + row["treatmenttype"] + " | " + row["tech"]);
                        foreach (DataRow area in client.ClinicalLaserTreatmentAreas.GetByPatientForListView(id, Convert.ToInt32(row["clasertreatmentid"])).Tables[0].Rows)
                            Console.WriteLine("    area " + area["area"] + ", treatment " + area["treatmentnumber"] + ", " + area["jcm2"] + " J/cm2");
                    }
                    Console.WriteLine("implants:");
                    // Implants and surgeries print flat, with no nested detail rows.
                    Print(client.ClinicalImplants.GetByPatientForListView(id).Tables[0], "cimplantid", "entrydate", "side", "Manufacturer", "product", "lotnumber", "serialnumber", "implanted");
                    Console.WriteLine("surgeries:");
                    Print(client.ClinicalSurgeries.GetByPatientForListView(id).Tables[0], "csurgeryid", "surgerydate", "Time", "reason", "provider", "facility");
                }
                return 0;
            });

            // A result needs the patient id, "result", the laboratory and the panel, followed by
            // groups of four. For example, 8 arguments give one test and 12 give two, while 10
            // arguments fail the check and return 1.
            Job("db-lab", "PATIENTID [order TEMPLATE PROVIDER SERVICE [SERVICE...] | result LABORATORY PANEL TEST VALUE UNIT RANGE [TEST VALUE UNIT RANGE]...]   (a lab order with its services or a manually entered result with its tests, then the patient's orders and results)", args =>
            {
                if (args.Length < 1) return 1;
                var id = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    var now = DateTime.Now;
                    var none = new DateTime(1900, 1, 1);
                    var kind = args.Length > 1 ? args[1] : "";
                    if (kind == "order" && args.Length >= 5)
                    {
                        // A missing template is added, with the given name passed as both of its
                        // two text arguments.
                        var template = LookupId(client.OrderTemplates.Get(), "OrderTemplateId", "TemplateName", args[2], () => client.OrderTemplates.Insert(args[2], args[2], 0));
                        // A provider id of 0 means none has this name. A new provider is then
                        // added with only its name set.
                        var provider = client.Providers.GetIdByName(args[3]);
                        if (provider == 0) provider = client.Providers.Insert(args[3], "", "", "", "", "", "", "", "", "", "", "", "", "", "", false, 0, 0, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
                        // The order id returned here links every service inserted next.
                        var order = client.Orders.Insert(id, template, now, provider, 0, 0, 0, now, 0, 0, false, 0, "", "", 0, 0, "", false, false, false, "", 0, false, "", "", "", "", "", "", "", 0);
                        // Each argument after the provider becomes one service of the order.
                        foreach (var service in args.Skip(4)) client.OrderServices.Insert(order, service, "", 0, 0, 0, none, 0, "", "", true);
                    }
                    else if (kind == "result" && args.Length >= 8 && (args.Length - 4) % 4 == 0)
                    {
                        // The report row is written first, because every test row below refers to
                        // its id through result.
                        var result = client.LabResults.Insert(id, "", "", now, now, now, "", args[2], 0, 0, 0, 0, 0, 0, "", 0, 0);
                        // The panel is found or added once and shared by all the tests of the
                        // report.
                        var panel = client.TestNames.GetIdByTestName(args[3]);
                        if (panel == 0) panel = client.TestNames.Insert(args[3], false, "");
                        // Each group is read as i = test name, i+1 = value, i+2 = unit and i+3 =
                        // reference range.
                        for (var i = 4; i < args.Length; i += 4)
                        {
                            var test = client.SubTestNames.GetIdBySubTestName(args[i]);
                            if (test == 0) test = client.SubTestNames.Insert(args[i], false, "");
                            Double value, low = 0, high = 0;
                            // A value that does not parse leaves value at 0, which is what gets
                            // stored as the number. The raw text is still passed alongside it.
                            var numeric = Double.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                            // The range must split into exactly two numbers. "4.0-6.0" works, but
                            // "-1-3" splits into three parts, so the value is never in range.
                            var range = args[i + 3].Split('-');
                            // For example, a value of 5.4 with the range "4.0-6.0" is in range. A
                            // value of "positive" is not, because it is not a number.
                            var inRange = numeric && range.Length == 2 && Double.TryParse(range[0], NumberStyles.Float, CultureInfo.InvariantCulture, out low)
                                && Double.TryParse(range[1], NumberStyles.Float, CultureInfo.InvariantCulture, out high) && value >= low && value <= high;
                            // The LOINC id is found from the test name and the unit id from the
                            // unit text. The last argument is the test's 1-based place in the
                            // report: i = 4 gives "1" and i = 8 gives "2".
                            client.TestResults.Insert(panel, test, id, value, args[i + 2], inRange, args[i + 1], args[i + 3], "", result, now, client.Loinc.GetIdByLongCommonName(args[i]),
                                client.ListLabUnitOfMeasure.GetIdByAbbrevation(args[i + 2]), 0, 0, "", args[i], "", args[3], ((i - 4) / 4 + 1).ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    else if (kind != "") return 1;
                    Console.WriteLine("orders:");
                    // The services of each order are read one order at a time.
                    foreach (DataRow row in client.Orders.GetByPatientForMenu(id).Tables[0].Rows)
                    {
                        Console.WriteLine("  " + row["OrderId"] + " | " + row["MenuText"]);
                        // This nested loop costs one query per order.
                        foreach (DataRow service in client.OrderServices.GetByOrderId(Convert.ToInt32(row["OrderId"])).Tables[0].Rows) Console.WriteLine("    service " + service["ServiceName"]);
                    }
                    // The header row the code keeps for each test of a report carries no test name of its own.
                    Console.WriteLine("lab results:");
                    // Convert.ToString turns DBNull into "", so rows with a null test name are
                    // dropped as well as empty ones.
                    foreach (DataRow row in client.LabResults.GetByPatientForUltraGrid(id).Tables[0].Rows.Cast<DataRow>().Where(r => Convert.ToString(r["TestName"]) != ""))
                        Console.WriteLine("  " + String.Join(" | ", new[] { "LabResultId", "Laboratory", "Panel", "TestName", "ResultValue", "UnitOfMeasureText", "ReferenceRange" }.Select(c => Convert.ToString(row[c], CultureInfo.InvariantCulture).Trim())));
                }
                return 0;
            });

            // The template is built only when no plan has this name. For an existing plan, STAGE
            // and the steps are ignored and the stored plan is used.
            Job("db-pathway", "PATIENTID PLAN STAGE STEP [STEP...]   (the treatment plan template PLAN with the stage STAGE of the steps given, added when missing (auto:NAME is a step the system performs itself, an e-mail); the plan given to the patient, its first step completed, then the plan and the pending steps read back)", args =>
            {
                // This job needs the patient id, the plan, the stage and at least one step.
                if (args.Length < 4) return 1;
                var id = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    var plan = client.TreatmentPlans.GetIdByName(args[1]);
                    if (plan == 0)
                    {
                        plan = client.TreatmentPlans.Insert(args[1], false);
                        // The stage is found by its label or added, with the label used for both
                        // of its names.
                        var stage = client.TreatmentStage.GetIdByLabel(args[2]);
                        if (stage == 0) stage = client.TreatmentStage.Insert(args[2], args[2], 0, 0, false, false, false);
                        // The stage is linked to the plan in position 1.
                        client.TreatmentPlanStages.Insert(plan, stage, 1);
                        // Steps are numbered from 1 in the order given, since i - 2 is 1 for
                        // args[3].
                        for (var i = 3; i < args.Length; i++)
                        {
                            var automatic = args[i].StartsWith("auto:");
                            // Five characters are cut, the length of "auto:", so "auto:Welcome"
                            // names the step "Welcome".
                            var name = automatic ? args[i].Substring(5) : args[i];
                            var step = client.TreatmentSteps.GetIdByName(name);
                            // A manual step (type 0) is assigned to the user; an automatic one is an e-mail step (type 11).
                            if (step == 0) step = client.TreatmentSteps.Insert(name, name, automatic ? 11 : 0, 0, 0, 0, 0, false, client.LoggedUserId, 0, 0, automatic, "", false, 0);
                            // The stage-step link is added only when it is missing, because a step
                            // found by name may already belong to the stage.
                            if (!client.TreatmentStageSteps.Exists(stage, step, (Int32)HL7Segment.TreatmentStepsTypes.PhoneSteps))
                                client.TreatmentStageSteps.Insert(stage, step, (Int32)HL7Segment.TreatmentStepsTypes.PhoneSteps, i - 2);
                            // The plan-step link is added every time, using the same position as
                            // the stage link.
                            client.TreatmentPlanSteps.Insert(plan, step, i - 2);
                        }
                        // A plan given to a patient starts at the template's starter stage, which adds the stage's steps.
                        client.TreatmentPlans.Update(plan, args[1], "", 0, 0, 0, 0, 0, 0, 0, stage, false, false, false, false, false, false, false, false);
                        // Printed only when the template was just built, so a reused plan prints
                        // no template line.
                        Console.WriteLine("plan template " + plan + " " + args[1] + ", stage " + stage + " " + args[2]);
                    }
                    // The machine and OS user names are stored with the patient plan.
                    var patientPlan = client.PatientTreatmentPlans.Insert(id, DateTime.Now, plan, "", Environment.MachineName, Environment.UserName);
                    // FirstOrDefault gives 0 when the plan produced no steps. The test below then
                    // skips completing a step.
                    var first = client.PatientTPSteps.GetIdsByPatientTreatmentPlanId(patientPlan).FirstOrDefault();
                    if (first > 0)
                    {
                        // The first id returned is marked completed by the logged user.
                        // AfterPerformStep then runs with the plan, the step and the patient.
                        client.PatientTPSteps.UpdateCompleted(first, 2, client.LoggedUserId);
                        client.PatientTreatmentPlans.AfterPerformStep(id, patientPlan, plan, first, 0, Environment.MachineName, Environment.UserName);
                    }
                    // The read returns a set whose tables are taken by name below.
                    var read = client.PatientTreatmentPlans.GetByPatientTreatmentPlanId(patientPlan, false, true, false, false);
                    // Row 0 exists because the patient plan was inserted a few lines earlier.
                    PrintRow("patient plan", read.Tables["PatientTreatmentPlans"].Rows[0], "PatientTreatmentPlanId", "TreatmentPlanName", "TreatmentStageId", "Status", "NextActionDate");
                    Console.WriteLine("steps:");
                    Print(read.Tables["PatientTPSteps"], "OrderNum", "PatientTPStepID", "StepName", "Status", "ActionDate", "AssignedUserName");
                    Console.WriteLine("pending steps:");
                    // Pending steps are read for all patients and then filtered to this patient
                    // here.
                    foreach (var row in client.PatientTPSteps.GetPendingSteps().Tables[0].Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["PatientId"]) == id))
                        Console.WriteLine("  " + row["PatientTPStepID"] + " | " + row["StepName"] + " | " + row["Status"] + " | " + row["ActionDate"]);
                }
                return 0;
            });

            Job("db-clinical-rules", "PATIENTID MINAGE REMINDER RULE YYYY-MM-DD YYYY-MM-DD [MEASURE]   (the clinical reminder REMINDER and the decision-support rule RULE for patients aged MINAGE or more, added when missing; the reminder given to the patient when the patient matches and the rule run for the patient; the patient's reminders; the CQM MEASURE (default CMS_0165_Controlling_High_Blood_Pressure) and the compliance dashboard's core objectives over the period, the decision-support item attested)", args =>
            {
                // This job needs the patient id, the minimum age, the reminder, the rule and both
                // period dates.
                if (args.Length < 6) return 1;
                var id = Int32.Parse(args[0]);
                // For example, a MINAGE of 65 becomes "65 yrs", the value compared in both detail
                // rows.
                var age = args[1] + " yrs";
                // The dates are parsed before connecting, so a bad date throws without opening the
                // database.
                DateTime start = ParseDate(args[4]), end = ParseDate(args[5]);
                Measures measure;
                // The measures that JaltaLio.DataAccess.Database's CQM computes; it has no query for the others.
                var computed = new[] { Measures.CMS_0165_Controlling_High_Blood_Pressure, Measures.InfluenzaVaccination, Measures.PainAssessmentAndFollowUp, Measures.PneumococcalVaccination,
                    Measures.FunctionalStatusAssessment_51_64, Measures.FunctionalStatusAssessment_65, Measures.FunctionalStatusAssessment_Over64, Measures.PreventiveCareAndScreening,
                    Measures.ScreeningForDepressionAndFollowUpPlan_Over12, Measures.PatientSafetyAllMedicationsReviewed };
                // Enum.TryParse is case-sensitive here and also accepts numeric strings. The list
                // check then rejects any value not in computed.
                if (!Enum.TryParse(args.Length > 6 ? args[6] : "CMS_0165_Controlling_High_Blood_Pressure", out measure) || !computed.Contains(measure))
                {
                    // Prints the accepted measure names so the user can retry with one of them.
                    Console.WriteLine("measures: " + String.Join(", ", computed));
                    return 1;
                }
                using (var client = OpenDatabase())
                {
                    // Search field 1 is the age, compare type 3 "greater than or equal".
                    var reminder = LookupId(client.ClinicalReminders.Get(), "ClinicalReminderId", "Name", args[2], () =>
                    {
                        // The detail row needs the id of the reminder just added, so the two
                        // inserts run in this order.
                        var added = client.ClinicalReminders.Insert(args[2], args[2], client.LoggedUserId, 0, 0, false, true, 0, 0, false);
                        client.ClinicalRemindersDetails.Insert(added, 0, 1, 3, age, "", "", "", 0, 0, 1, 0, 0);
                        return added;
                    });
                    // The same pattern applies to the rule. An existing reminder or rule keeps its
                    // own criteria whatever MINAGE is.
                    var rule = LookupId(client.CDSRules.Get(), "CDSRuleId", "RuleName", args[3], () =>
                    {
                        var added = client.CDSRules.Insert(args[3], "", false);
                        client.CDSRuleDetails.Insert(added, 0, 1, 3, age, "", "", "", 0, 0, 1, 0, 0);
                        return added;
                    });
                    Console.WriteLine("clinical reminder " + reminder + " " + args[2] + ", decision-support rule " + rule + " " + args[3] + ", for ages >= " + args[1]);
                    // The reminder's patients: those it matches that were not reminded of it in the last year.
                    if (client.ClinicalReminders.GetPatientsById(reminder).Tables[0].Rows.Cast<DataRow>().Any(r => Convert.ToInt32(r["PatientId"]) == id))
                        client.PatientClinicalReminders.Insert(id, 0, reminder, DateTime.Today, client.LoggedUserId, args[2], reminder);
                    Console.WriteLine("decision support for the patient:");
                    // Only rules of the decision-support type are run for the patient.
                    Print(client.CDSRules.GetByPatientId(id, CDSRules.ClinicalDecisionSupportRuleType.Clinical_Decision_Support_Rules), "Decision");
                    Console.WriteLine("the patient's reminders:");
                    // The list covers all patients over the period. The view keeps the rows whose
                    // Tag2 equals the patient id, and ToTable copies them for printing.
                    Print(new DataView(client.PatientClinicalReminders.GetForListView(true, true, 8, start, end, 0).Tables[0], "Tag2 = " + id, "", DataViewRowState.CurrentRows).ToTable(), "PatientClinicalReminderId", "DueDate", "Summary", "Status", "UserName");
                    Console.WriteLine("CQM " + measure + ", " + args[4] + " to " + args[5] + ":");
                    // Unlike the other reads, this call returns a bare table, whose rows are
                    // counted below.
                    var cqm = client.CQM.GetCQMByDatesAndMeasure(start, end, 0, measure);
                    Print(cqm, "PatientId", "PatientLastname", "PatientFirstname", "PatientAge", "Denominator", "DenominatorExclusions", "Numerator");
                    // For example, 10 rows with 7 denominator flags of 1 and 5 numerator flags of
                    // 1 print "population 10, denominator 7, numerator 5".
                    Console.WriteLine("  population " + cqm.Rows.Count + ", denominator " + cqm.Rows.Cast<DataRow>().Count(r => Convert.ToInt32(r["Denominator"]) == 1) + ", numerator " + cqm.Rows.Cast<DataRow>().Count(r => Convert.ToInt32(r["Numerator"]) == 1));
                    // The item is attested before the dashboard is read, so its row shows the
                    // attestation just made.
                    client.ComplianceDashboard.Update((Int32)Items.Clinical_Decision_Support, true, true, "", "");
                    Console.WriteLine("compliance dashboard, core objectives:");
                    // A negative DenominatorCount marks an item shown by its attestation instead
                    // of counts. The threshold is printed as a whole percent, so 0.8 prints "80
                    // %".
                    foreach (DataRow row in client.ComplianceDashboard.GetCoreObjectivesRows(start, end, new System.Collections.Generic.List<Int32>(), new System.Collections.Generic.List<Int32>(), true, false).Tables[0].Rows)
                        Console.WriteLine("  " + row["Item"] + " " + row["Name"] + ": " + (Convert.ToInt32(row["DenominatorCount"]) >= 0 ? row["NumeratorCount"] + "/" + row["DenominatorCount"] + " (needs " + Convert.ToDouble(row["AchievementThreshold"]).ToString("P0", CultureInfo.InvariantCulture) + ")" : "attested " + row["Attest"] + ", enabled " + row["Enable"]));
                }
                return 0;
            });
        }
    }
}
