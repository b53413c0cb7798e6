/*
 * Processes stored Fullscript webhook events that are still pending for the logged-in practice and
 * turns them into clinical vitamin and supplement records for the matching patients. Each row's
 * JSON content is read as a dynamic object. Treatment plan events create, update or remove
 * supplement rows per recommendation and patient. An order.placed event adds purchased quantities
 * to rows that already exist. Every row ends marked as processed or as an error with the exception
 * message, so one bad event does not stop the rest of the loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public partial class FullscriptEvents : DataAccessObject, IFullscriptEvents
    {
        /// <summary>
        /// Takes no input and returns nothing; all lookups and writes go through Client using
        /// Client.LoggedPracticeId, so the pending rows and the patient and token lookups are
        /// scoped to that same practice.
        /// </summary>
        public void Process()
        {
            foreach (DataRow fullscriptEventRow in GetPendingByLoggedPractice().Rows)
            {
                // Id is the key later passed to UpdateAsProcessed or UpdateAsError, and Content
                // holds the raw JSON payload of the event.
                int eventId = Convert.ToInt32(fullscriptEventRow["Id"]);
                string eventData = Convert.ToString(fullscriptEventRow["Content"]);

                try
                {
                    // Reading into an ExpandoObject lets the payload be walked as dynamic members;
                    // a missing member raises a runtime binder exception, which the catch below
                    // records as the event's error.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(eventData);
                    bool processed = false;
                    if (data.@event.type == "treatment_plan.created" || data.@event.type == "treatment_plan.updated" || data.@event.type == "treatment_plan.recommendation.updated" || data.@event.type == "order.placed")
                    {
                        // The clinic_id identifies the Fullscript clinic and is passed to every
                        // lookup and write for this event.
                        string integrationId = data.@event.clinic_id;
                        string orderId = "";
                        if (data.@event.type == "order.placed")
                        {
                            // Despite its name, orderId carries the Fullscript patient id, taken
                            // from a different place in the payload depending on whether the event
                            // is an order or a treatment plan.
                            orderId = data.@event.data.patient_id;
                        }
                        else
                        {
                            orderId = data.@event.data.treatment_plan.patient.id;
                        }

                        // Only the first user id found for the clinic is used, and only as the
                        // account for the variant-name lookups made further down.
                        List<int> fullscriptTokens = Client.FullscriptTokens.GetUserIdsByFullscriptClinicId(Client.LoggedPracticeId, integrationId);
                        if (fullscriptTokens == null || fullscriptTokens.Count <= 0)
                        {
                            throw new Exception(string.Format("Fullscript token not found for practice {0} and fullscript clinic {1}", Client.LoggedPracticeId, integrationId));
                        }

                        int loggedUserId = fullscriptTokens.First();
                        // One Fullscript patient can map to several local patients, so each write
                        // below is repeated for every id in this list.
                        List<int> patientIds = Client.FullscriptPatients.GetPatientIdsByFullscriptId(Client.LoggedPracticeId, integrationId, orderId);
                        if (patientIds == null || patientIds.Count <= 0)
                        {
                            throw new Exception(string.Format("Fullscript patient not found for practice {0} and fullscript clinic {1} and patient {2}", Client.LoggedPracticeId, integrationId, orderId));
                        }

                        if (data.@event.type == "treatment_plan.created" || data.@event.type == "treatment_plan.updated" || data.@event.type == "treatment_plan.recommendation.updated")
                        {
                            string treatmentPlanIntegrationId = data.@event.integration_id;
                            string treatmentPlanId = data.@event.data.treatment_plan.id;
                            string active = data.@event.data.treatment_plan.state;
                            // This assignment relies on the JSON reader having already produced a
                            // DateTime; any other value type throws here and the event is marked
                            // as an error.
                            DateTime treatmentPlanAvailableAt = data.@event.data.treatment_plan.available_at;
                            string practitionerId = data.@event.data.treatment_plan.practitioner.id;
                            dynamic recommendations = data.@event.data.treatment_plan.recommendations;
                            // Collects the id of every row written for this plan, so the delete
                            // after the loop can leave those rows alone.
                            List<int> activeClinicalVitaminSupplementIds = new List<int>();
                            // Recommendations are applied only when the plan state is exactly
                            // "active"; for any other state the list stays empty and only the
                            // delete call runs.
                            if (active == "active")
                            {
                                foreach (dynamic recommendationItem in recommendations)
                                {
                                    string recommendationItemVariantId = recommendationItem.variant_id;
                                    string variantName;
                                    string productName;
                                    // Product and variant names come back through out parameters
                                    // and become the alternate name and description of the stored
                                    // record.
                                    Client.Fullscript.GetVariantName(loggedUserId, recommendationItemVariantId, out productName, out variantName);

                                    bool refill = recommendationItem.refill;
                                    // Just calling TryParse will set id (and refills) to 0 if there is no value or parsing cannot be completed
                                    int refills = 0;
                                    int.TryParse(Convert.ToString(recommendationItem.units_to_purchase), out refills);
                                    string recommendedAmount = recommendationItem.dosage.recommended_amount;
                                    string recommendedFrequency = recommendationItem.dosage.recommended_frequency;
                                    string durationUnits = recommendationItem.dosage.recommended_duration;
                                    string recommendedAmountUnits = recommendationItem.dosage.format;
                                    string instructions = recommendationItem.dosage.additional_info;

                                    // Turns the plural "drops" into "drop" so it goes through the
                                    // same pluralFormats lookup as the other singular unit names.
                                    if (recommendedAmountUnits == "drops")
                                    {
                                        recommendedAmountUnits = "drop";
                                    }
                                    bool isPlural = true;
                                    // Only an amount that parses to the integer 1 counts as
                                    // singular. "2", "1.5" and non-numeric text such as "1-2" all
                                    // stay plural.
                                    if (int.TryParse(recommendedAmount, out int recommendedAmountInt))
                                    {
                                        if (recommendedAmountInt == 1)
                                        {
                                            isPlural = false;
                                        }
                                    }
                                    if (isPlural)
                                    {
                                        // pluralFormats maps a singular unit to its plural form.
                                        // Units that are not keys in it are left unchanged.
                                        if (!string.IsNullOrEmpty(recommendedAmountUnits) && pluralFormats.ContainsKey(recommendedAmountUnits))
                                        {
                                            recommendedAmountUnits = pluralFormats[recommendedAmountUnits];
                                        }
                                        // Changes "with a meal" to "with meals" when the
                                        // instructions mention a meal but not meals. The checks
                                        // ignore case, but Replace matches exact case only.
                                        if (!string.IsNullOrEmpty(instructions) && !instructions.ToLower().Contains(" meals") && instructions.ToLower().Contains(" meal"))
                                        {
                                            instructions = instructions.Replace(" a meal", " meal");
                                            instructions = instructions.Replace(" meal", " meals");
                                        }
                                    }
                                    else
                                    {
                                        // Singular amounts get the opposite change, so "1 capsule
                                        // with meals" becomes "with meal".
                                        if (!string.IsNullOrEmpty(instructions) && instructions.ToLower().Contains(" meals"))
                                        {
                                            instructions = instructions.Replace(" meals", " meal");
                                        }
                                    }

                                    // Days Format is done in JaltaLio web.
                                    // Month/s day/s, because durationUnits are on days, example: 30 = 1 month, if is not multiple, convert all to days, example: 50 days.
                                    // One week if the duration is equal to seven, if is multiple of seven si 14 weeks.
                                    // One day if the duration is equal to one.
                                    // Convert 60 days to "TWo month", is almost impossible, for that the first check the exact value, the second if is multiple.
                                    if (int.TryParse(durationUnits, out int durationUnitsInt))
                                    {
                                        // Exact values are tested before multiples, so 30 gives ",
                                        // 1 month " and 7 gives ", 1 week ". Months are tested
                                        // before weeks, so 210 gives ", 7 months " and not 30
                                        // weeks. Other cases: 14 gives ", 2 weeks ", 50 gives ",
                                        // 50 days ", and 0 passes the month test and gives ", 0
                                        // months ".
                                        if (durationUnitsInt == 30)
                                        {
                                            durationUnits = string.Format(", {0} month ", (durationUnitsInt / 30));
                                        }
                                        else if (durationUnitsInt % 30 == 0)
                                        {
                                            durationUnits = string.Format(", {0} months ", (durationUnitsInt / 30));
                                        }
                                        else if (durationUnitsInt == 7)
                                        {
                                            durationUnits = string.Format(", {0} week ", (durationUnitsInt / 7));
                                        }
                                        else if (durationUnitsInt % 7 == 0)
                                        {
                                            durationUnits = string.Format(", {0} weeks ", (durationUnitsInt / 7));
                                        }
                                        else if (durationUnitsInt == 1)
                                        {
                                            durationUnits = string.Format(", {0} day ", durationUnitsInt);
                                        }
                                        else
                                        {
                                            durationUnits = string.Format(", {0} days ", durationUnitsInt);
                                        }
                                    }
                                    else if (durationUnits?.Length > 0)
                                    {
                                        // Text that does not parse as a number, such as "2 weeks",
                                        // is kept as it is, wrapped in the same ", " prefix and
                                        // trailing space.
                                        durationUnits = ", " + durationUnits + " ";
                                    }

                                    // Only the calendar date of available_at is stored; the time
                                    // of day is dropped.
                                    DateTime availableAt = treatmentPlanAvailableAt.Date;
                                    string alternateName = productName;
                                    string description = variantName;
                                    // The parts are joined with spaces and repeated spaces are
                                    // then collapsed, so empty parts leave no gaps. For example
                                    // "2", "capsules", "twice daily", ", 1 month " and "with
                                    // meals" give "2 capsules twice daily , 1 month with meals".
                                    string detail = (recommendedAmount + " " + recommendedAmountUnits + " " + recommendedFrequency + " " + durationUnits + instructions).Replace("   ", " ").Replace("  ", " ").Trim();

                                    foreach (int patientId in patientIds)
                                    {
                                        // A row is matched by clinic, plan, variant and patient
                                        // together. If no match is found (an id of zero or less),
                                        // a new row is inserted; otherwise the existing row is
                                        // overwritten with the new values.
                                        int activeClinicalVitaminSupplementId = Client.ClinicalVitaminsSupplements.GetIdByFullscriptId(integrationId, treatmentPlanId, recommendationItemVariantId, patientId);
                                        if (activeClinicalVitaminSupplementId <= 0)
                                        {
                                            activeClinicalVitaminSupplementId = Client.ClinicalVitaminsSupplements.Insert(patientId, availableAt, true, alternateName, description, detail, integrationId, treatmentPlanId, recommendationItemVariantId, refills);
                                        }
                                        else
                                        {
                                            Client.ClinicalVitaminsSupplements.Update(activeClinicalVitaminSupplementId, patientId, availableAt, true, alternateName, description, detail, refills);
                                        }
                                        activeClinicalVitaminSupplementIds.Add(activeClinicalVitaminSupplementId);
                                    }
                                }
                            }

                            // Runs after all recommendations are handled. It receives the ids just
                            // written, which is empty when the plan was not active.
                            Client.ClinicalVitaminsSupplements.DeleteByFullscriptTreatmentPlanId(integrationId, treatmentPlanId, activeClinicalVitaminSupplementIds);
                            processed = true;
                        }
                        else if (data.@event.type == "order.placed")
                        {
                            dynamic treatmentPlanIds = data.@event.data.treatment_plan_ids;
                            // An order with no treatment plan ids cannot be matched to any stored
                            // rows, so it is recorded as an error.
                            if (treatmentPlanIds == null || treatmentPlanIds.Count <= 0)
                            {
                                throw new Exception("No treatment plan(s) retrieved.");
                            }

                            System.Collections.IEnumerable lineItems = data.@event.data.line_items;
                            foreach (dynamic lineItem in lineItems)
                            {
                                string variantId = lineItem.variant_id;
                                int qtyPurchased = 0;
                                // An unparseable or missing quantity becomes 0, and such line
                                // items are skipped.
                                int.TryParse(Convert.ToString(lineItem.quantity), out qtyPurchased);
                                if (qtyPurchased > 0)
                                {
                                    foreach (int patientId in patientIds)
                                    {
                                        foreach (dynamic treatmentPlanId in treatmentPlanIds)
                                        {
                                            // The plans are searched in order, and the quantity
                                            // goes to the first row that matches this variant and
                                            // patient.
                                            int clinicalVitaminSupplementId = Client.ClinicalVitaminsSupplements.GetIdByFullscriptId(integrationId, treatmentPlanId, variantId, patientId);
                                            if (clinicalVitaminSupplementId > 0)
                                            {
                                                Client.ClinicalVitaminsSupplements.AddFullscriptQuantityPurchased(clinicalVitaminSupplementId, qtyPurchased);
                                                // Stopping at the first match means each line item
                                                // adds its quantity at most once per patient, even
                                                // when several plans contain the same variant.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            processed = true;
                        }
                    }
                    else
                    {
                        // Any event type outside the four handled ones ends here and is recorded
                        // with this message.
                        throw new Exception(string.Format("Event type {0} not supported.", data.@event.type));
                    }

                    if (!processed)
                    {
                        throw new Exception("Message not processed.");
                    }
                    // Reached only when no exception was thrown, so a partly applied event is
                    // never marked as processed.
                    UpdateAsProcessed(eventId);
                }
                catch (Exception ex)
                {
                    // Only the exception message is stored, and the loop then moves on to the next
                    // pending row.
                    UpdateAsError(eventId, ex.Message);
                }
            }
        }
    }
}
