/*
 * Builds an appointment segment either from a stored appointment row or from an inbound scheduling
 * message, and writes message data back as a patient appointment. Both constructors run Initialize
 * first, fill the plain member values, and call Fill last so each HL7Field captures the final
 * values. The message constructor resolves provider, resource, facility, date, duration, notes,
 * reason and external id through a chain of fallbacks, then flags as modified only the fields the
 * message actually supplied. Save reads the plain members, not the HL7Field objects, to insert or
 * update the appointment, relink its resource and cancel it when the message asked for that.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    public class HL7AppointmentSegment : HL7Segment
    {
        /// <summary>
        /// Supplies the name argument for each HL7Field built in Fill; FIELDS_DESCRIPTION supplies
        /// the description argument and currently holds the same text.
        /// </summary>
        private class FIELDS
        {
            public static string ApptId = "ApptId";
            public static string PatientId = "PatientId";
            public static string Provider = "Provider";
            public static string Facility = "Facility";
            public static string ApptDate = "ApptDate";
            public static string ApptDuration = "ApptDuration";
            public static string Comments = "Comments";
            public static string Reason = "Reason";
            public static string ExternalId = "ExternalId";
            public static string ProviderId = "ProviderId";
            public static string ProviderExternalId = "ProviderExternalId";
            public static string ProviderLastName = "ProviderLastName";
            public static string ProviderFirstName = "ProviderFirstName";
            public static string ProviderMiddleName = "ProviderMiddleName";
            public static string FacilityId = "FacilityId";
            public static string FacilityExternalId = "FacilityExternalId";
            public static string Status = "Status";
            public static string ApptDurationSeconds = "ApptDurationSeconds";
            public static string ApptDateEnd = "ApptDateEnd";
            public static string AppointmentTypeCode = "AppointmentTypeCode";
            public static string AppointmentTypeName = "AppointmentTypeName";
            public static string ResourcePersonId = "ResourcePersonId";
            public static string ResourcePerson = "ResourcePerson";
            public static string ResourceLocationId = "ResourceLocationId";
            public static string ResourceLocation = "ResourceLocation";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string ApptId = "ApptId";
            public static string PatientId = "PatientId";
            public static string Provider = "Provider";
            public static string Facility = "Facility";
            public static string ApptDate = "ApptDate";
            public static string ApptDuration = "ApptDuration";
            public static string Comments = "Comments";
            public static string Reason = "Reason";
            public static string ExternalId = "ExternalId";
            public static string ProviderId = "ProviderId";
            public static string ProviderExternalId = "ProviderExternalId";
            public static string ProviderLastName = "ProviderLastName";
            public static string ProviderFirstName = "ProviderFirstName";
            public static string ProviderMiddleName = "ProviderMiddleName";
            public static string FacilityId = "FacilityId";
            public static string FacilityExternalId = "FacilityExternalId";
            public static string Status = "Status";
            public static string ApptDurationSeconds = "ApptDurationSeconds";
            public static string ApptDateEnd = "ApptDateEnd";
            public static string AppointmentTypeCode = "AppointmentTypeCode";
            public static string AppointmentTypeName = "AppointmentTypeName";
            public static string ResourcePersonId = "ResourcePersonId";
            public static string ResourcePerson = "ResourcePerson";
            public static string ResourceLocationId = "ResourceLocationId";
            public static string ResourceLocation = "ResourceLocation";
        }

        /// <summary>
        /// Set only by Fill, which replaces each with the field returned by addField.
        /// </summary>
        public HL7Field ApptId;
        public HL7Field PatientId;
        public HL7Field Provider;
        public HL7Field Facility;
        public HL7Field ApptDate;
        public HL7Field ApptDuration;
        public HL7Field Comments;
        public HL7Field Reason;
        public HL7Field ExternalId;
        public HL7Field ProviderId;
        public HL7Field ProviderExternalId;
        public HL7Field ProviderLastName;
        public HL7Field ProviderFirstName;
        public HL7Field ProviderMiddleName;
        public HL7Field FacilityId;
        public HL7Field FacilityExternalId;
        public HL7Field Status;
        public HL7Field ApptDurationSeconds;
        public HL7Field ApptDateEnd;
        public HL7Field AppointmentTypeCode;
        public HL7Field AppointmentTypeName;
        public HL7Field ResourcePersonId;
        public HL7Field ResourcePerson;
        public HL7Field ResourceLocationId;
        public HL7Field ResourceLocation;

        public int nApptId;
        public int nPatientId;
        public string strProvider = "";
        public string strFacility = "";
        public DateTime dtApptDate;
        public int nApptDuration;
        public string strComments = "";
        public string strReason = "";
        public string strExternalId = "";
        public string strProviderId = "";
        public string strProviderExternalId = "";
        public string strProviderLastName = "";
        public string strProviderFirstName = "";
        public string strProviderMiddleName = "";
        public string strFacilityId = "";
        public string strFacilityExternalId = "";
        /// <summary>
        /// Neither constructor restores this default for a message-built segment; only the id
        /// constructor replaces it, with ACTIVE or BOOKED, and only when the stored row is found.
        /// </summary>
        public string strStatus = "DELETED";
        public int nApptDurationSeconds;
        public DateTime dtApptDateEnd;
        public string strAppointmentTypeCode = "";
        public string strAppointmentTypeName = "";
        /// <summary>
        /// Filled only from Billing Warning note lines and written by Save only when the patient
        /// has no sticky notes yet.
        /// </summary>
        public string strStickyNotes = "";
        /// <summary>
        /// Left null by default so the id constructor can tell, after getApptResources, whether a
        /// resource was found and fall back to provider or facility values.
        /// </summary>
        public string strResourcePersonId;
        public string strResourcePerson;
        public string strResourceLocationId;
        public string strResourceLocation;
        /// <summary>
        /// Linked to the appointment in Save; the message constructor may overwrite it from the
        /// resolved provider row's ApptResourceId.
        /// </summary>
        public int nResourcePersonId = 0;
        /// <summary>
        /// Set when the message event code is S15 or S22; Save then cancels the appointment after
        /// writing it.
        /// </summary>
        public bool bCancelled = false;

        private void Initialize()
        {
            this.table = "PatientAppointments";
            this.idField = "ApptId";
            // The start defaults to the server clock so a message that cannot be parsed still
            // yields a usable date; ApptDate is flagged only when the message supplies a date.
            this.dtApptDate = this._dataAccessClient.JaltaLioClock.GetServerDateTime();
            // End equals start until a duration is applied, so a segment with zero duration has a
            // matching start and end.
            this.dtApptDateEnd = this.dtApptDate;
        }

        public HL7AppointmentSegment(int apptId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            this.Initialize();
            this.nApptId = apptId;
            this.id = this.nApptId;
            // A missing row leaves the Initialize defaults in place, including the server-time
            // start and the DELETED status.
            var r = this._dataAccessClient.PatientAppointments.GetById(this.nApptId, false, false, true);
            if (r != null)
            {
                this.nApptId = Convert.ToInt32(r["ApptId"]);
                this.nPatientId = Convert.ToInt32(r["PatientId"]);
                this.strProvider = Convert.ToString(r["Provider"]);
                this.strFacility = Convert.ToString(r["Facility"]);
                this.dtApptDate = Convert.ToDateTime(r["ApptDate"]);
                this.nApptDuration = Convert.ToInt32(r["ApptDuration"]);
                this.strComments = Convert.ToString(r["Comments"]);
                // Status comes from the checkedin flag: true gives ACTIVE, false gives BOOKED.
                this.strStatus = Convert.ToBoolean(r["checkedin"]) ? "ACTIVE" : "BOOKED";
                this.strAppointmentTypeName = Convert.ToString(r["reason"]);
                // Provider identity and names are copied only for a positive ProviderId; the
                // External_Id column is preferred and the numeric ProviderId is used when it is
                // empty.
                if (Convert.ToInt32(r["ProviderId"]) > 0)
                {
                    this.strProviderId = r["External_Id"].ToString();
                    if (this.strProviderId.Length == 0)
                    {
                        this.strProviderId = r["ProviderId"].ToString();
                    }
                    this.strProviderLastName = r["LastName"].ToString();
                    this.strProviderFirstName = r["FirstName"].ToString();
                    this.strProviderMiddleName = r["Middle"].ToString();
                }
            }
            // Runs even when no appointment row was found, in which case the facility name is
            // still empty.
            var rFacility = this._dataAccessClient.ServiceFacilities.GetByName(this.strFacility, true, false);
            if (rFacility != null)
            {
                this.strFacilityId = Convert.ToString(rFacility["ServiceFacilityId"]);
                this.strFacilityExternalId = Convert.ToString(rFacility["External_Id"]);
            }
            // Duration is stored in minutes; for 30 minutes this gives 1800 seconds, and a 09:00
            // start gets a 09:30 end.
            this.nApptDurationSeconds = this.nApptDuration * 60;
            this.dtApptDateEnd = this.dtApptDate.AddMinutes(this.nApptDuration);
            // The type code is looked up only for a non-empty type name, so an appointment without
            // a reason keeps an empty code.
            if (this.strAppointmentTypeName.Length > 0)
            {
                this.strAppointmentTypeCode = this._dataAccessClient.EventType.GetCodeByName(this.strAppointmentTypeName);
            }
            this.getApptResources(nApptId, ref this.strResourcePersonId, ref this.strResourcePerson, ref this.strResourceLocationId, ref this.strResourceLocation);
            // With no resource person linked, the provider's id and name stand in for it.
            if (this.strResourcePersonId == null)
            {
                this.strResourcePersonId = this.strProviderId;
                this.strResourcePerson = this.strProvider;
            }
            if (this.strResourceLocationId == null)
            {
                // The location fallback uses the facility's external id, not its internal
                // ServiceFacilityId.
                this.strResourceLocationId = this.strFacilityExternalId;
                this.strResourceLocation = this.strFacility;
            }
            // No field is flagged as modified on this path.
            this.Fill();
        }

        public HL7AppointmentSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            this.Initialize();
            this.setHL7MessageLines(messageText);
            this.nApptId = 0;
            this.nPatientId = nPatientId;
            var nResProviderId = 0;
            // AIG-3 component 0 is read as the provider's external id; the provider name in
            // component 1 is read only when that id is empty.
            this.strProviderExternalId = this.getHL7Field("AIG", 3, 0).Trim();
            this.strResourcePerson = this.getHL7Field("AIP", 3, 0).Trim();
            if (this.strProviderExternalId.Length > 0)
            {
                nResProviderId = this._dataAccessClient.Providers.GetIdByExternalId(this.strProviderExternalId);
            }
            else
            {
                this.strProvider = this.getHL7Field("AIG", 3, 1).Trim();
            }
            // Each lookup runs only while no positive provider id has been found: external id,
            // then provider name, then the AIP-3 resource name.
            if (nResProviderId <= 0 && this.strProvider.Length > 0)
            {
                nResProviderId = this._dataAccessClient.Providers.GetIdByName(this.strProvider);
            }
            if (nResProviderId <= 0 && this.strResourcePerson.Length > 0)
            {
                nResProviderId = this._dataAccessClient.Providers.GetIdByName(this.strResourcePerson);
            }
            // A resource name that matches no provider is looked up as an appointment resource;
            // only when that also fails are a new resource and a matching provider created. A
            // resource found by name without a provider leaves the id unresolved for the default
            // below.
            if (nResProviderId <= 0 && this.strResourcePerson.Length > 0)
            {
                this.nResourcePersonId = this._dataAccessClient.ApptResources.GetIdByName(this.strResourcePerson);
                if (this.nResourcePersonId < 1)
                {
                    this.nResourcePersonId = this._dataAccessClient.ApptResources.Insert(this.strResourcePerson);
                    nResProviderId = this._dataAccessClient.Providers.Insert(
                        this.strResourcePerson, "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                        false, 1, this.nResourcePersonId, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, ""
                    );
                    this.strProvider = this.strResourcePerson;
                }
            }
            if (nResProviderId <= 0)
            {
                // Last resort when the message identifies no known provider.
                nResProviderId = this._dataAccessClient.GlobalSettings.GetDefaultProviderIdById();
            }
            if (nResProviderId > 0)
            {
                // Reloading the resolved provider overwrites the name and resource id with the
                // stored values, so the appointment always uses the provider record's own resource
                // link.
                var rProvider = this._dataAccessClient.Providers.GetById(nResProviderId);
                if (rProvider != null)
                {
                    nResProviderId = Convert.ToInt32(rProvider["ProviderId"]);
                    this.strProvider = Convert.ToString(rProvider["Provider"]);
                    this.nResourcePersonId = Convert.ToInt32(rProvider["ApptResourceId"]);
                }
            }
            // AIL-3 component 3 is taken untrimmed as the facility external id; the trimmed name
            // in component 1 is used only when it is empty.
            this.strFacilityExternalId = this.getHL7Field("AIL", 3, 3);
            if (this.strFacilityExternalId.Length > 0)
            {
                this.strFacility = this._dataAccessClient.ServiceFacilities.GetNameByExternalId(this.strFacilityExternalId);
            }
            else
            {
                this.strFacility = this.getHL7Field("AIL", 3, 1).Trim();
            }
            // An empty name, whether from the message or from an unknown external id, falls back
            // to the default facility.
            if (this.strFacility.Length == 0)
            {
                int nDefaultFacilityId = this._dataAccessClient.GlobalSettings.GetDefaultFacilityIdById();
                this.strFacility = this._dataAccessClient.ServiceFacilities.GetNameById(nDefaultFacilityId);
            }
            var bApptDateParsed = false;
            try
            {
                // Tries minute precision first, then seconds. If both fail the server time from
                // Initialize stays in place for a new appointment.
                this.dtApptDate = DateTime.ParseExact(this.getHL7Field("AIG", 8, 0), "yyyyMMddHHmm", null);
                bApptDateParsed = true;
            }
            catch
            {
                try
                {
                    this.dtApptDate = DateTime.ParseExact(this.getHL7Field("AIG", 8, 0), "yyyyMMddHHmmss", null);
                    bApptDateParsed = true;
                }
                catch
                {
                }
            }
            try
            {
                // A missing or non-numeric AIG-11 leaves the duration at 0, which keeps the field
                // from being flagged modified.
                this.nApptDuration = Convert.ToInt32(this.getHL7Field("AIG", 11, 0));
            }
            catch
            {
            }
            this.strComments = "";
            this.strStickyNotes = "";
            // Scans note occurrences 1 to 9; each match appends the note text plus CRLF. The first
            // three tests read NTE-1 with no occurrence index and append NTE-2 of occurrence i;
            // the later ones test NTE-2 of occurrence i and append NTE-3. Appointment Notes and
            // Appointment Warning feed the comments, Billing Warning feeds the sticky notes.
            for (int i = 1; i < 10; i++)
            {
                if (this.getHL7Field("NTE", 1, 0).CompareTo("Appointment Notes") == 0)
                {
                    this.strComments += this.getHL7Field("NTE", 2, 0, i) + "\r\n";
                }
                else if (this.getHL7Field("NTE", 1, 0).CompareTo("Appointment Warning") == 0)
                {
                    this.strComments += this.getHL7Field("NTE", 2, 0, i) + "\r\n";
                }
                else if (this.getHL7Field("NTE", 1, 0).CompareTo("Billing Warning") == 0)
                {
                    this.strStickyNotes += this.getHL7Field("NTE", 2, 0, i) + "\r\n";
                }
                else if (this.getHL7Field("NTE", 2, 0, i).CompareTo("Appointment Notes") == 0)
                {
                    this.strComments += this.getHL7Field("NTE", 3, 0, i) + "\r\n";
                }
                else if (this.getHL7Field("NTE", 2, 0, i).CompareTo("Appointment Warning") == 0)
                {
                    this.strComments += this.getHL7Field("NTE", 3, 0, i) + "\r\n";
                }
                else if (this.getHL7Field("NTE", 2, 0, i).CompareTo("Billing Warning") == 0)
                {
                    this.strStickyNotes += this.getHL7Field("NTE", 3, 0, i) + "\r\n";
                }
            }
            // SCH-7 component 0 is preferred, component 1 is the fallback.
            this.strReason = this.getHL7Field("SCH", 7, 0).Trim();
            if (this.strReason.Length == 0)
            {
                this.strReason = this.getHL7Field("SCH", 7, 1);
            }
            this.strExternalId = this.getHL7Field("SCH", 2, 0);
            // With no reason found, the external id is taken from SCH-1 instead of SCH-2.
            if (this.strReason.Length == 0)
            {
                this.strExternalId = this.getHL7Field("SCH", 1, 0);
                this.strReason = this.getHL7Field("SCH", 7, 1);
            }
            // The appointment is matched by patient and external id; a result of 0 or less makes
            // Save insert a new appointment.
            this.nApptId = this._dataAccessClient.PatientAppointments.GetIdByExternalApptId(this.nPatientId, this.strExternalId);
            // An existing appointment keeps its stored start when the message carries no date.
            if (!bApptDateParsed && this.nApptId > 0)
            {
                var rStored = this._dataAccessClient.PatientAppointments.GetById(this.nApptId, false, false, true);
                if (rStored != null)
                {
                    this.dtApptDate = Convert.ToDateTime(rStored["ApptDate"]);
                }
            }
            // MSH field 8 component 1 holds the trigger event; S15 and S22 mark the appointment
            // for cancellation.
            var strEventType = this.getHL7Field("MSH", 8, 1);
            if (strEventType == "S15" || strEventType == "S22")
            {
                this.bCancelled = true;
            }
            // Fill must run before the SetAsModified calls below, because those calls act on the
            // HL7Field objects it creates.
            this.Fill();
            if (this.nPatientId > 0)
            {
                PatientId.SetAsModified();
            }
            if (this.strProvider.Length > 0)
            {
                Provider.SetAsModified();
            }
            if (this.strFacility.Length > 0)
            {
                Facility.SetAsModified();
            }
            // The date is flagged only when parsed from the message and later than 1900, so the
            // server-time or stored fallback is never reported as message data.
            if (bApptDateParsed && this.dtApptDate.Year > 1900)
            {
                ApptDate.SetAsModified();
            }
            if (this.nApptDuration > 0)
            {
                ApptDuration.SetAsModified();
            }
            if (this.strComments.Length > 0)
            {
                Comments.SetAsModified();
            }
            if (this.strReason.Length > 0)
            {
                Reason.SetAsModified();
            }
            if (this.strExternalId.Length > 0)
            {
                ExternalId.SetAsModified();
            }
        }

        private void Fill()
        {
            this.ApptId = this.addField(new HL7Field(FIELDS.ApptId, FIELDS_DESCRIPTION.ApptId, this.nApptId));
            this.PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, this.nPatientId));
            this.Provider = this.addField(new HL7Field(FIELDS.Provider, FIELDS_DESCRIPTION.Provider, this.strProvider));
            this.Facility = this.addField(new HL7Field(FIELDS.Facility, FIELDS_DESCRIPTION.Facility, this.strFacility));
            this.ApptDate = this.addField(new HL7Field(FIELDS.ApptDate, FIELDS_DESCRIPTION.ApptDate, this.dtApptDate));
            this.ApptDuration = this.addField(new HL7Field(FIELDS.ApptDuration, FIELDS_DESCRIPTION.ApptDuration, this.nApptDuration));
            this.Comments = this.addField(new HL7Field(FIELDS.Comments, FIELDS_DESCRIPTION.Comments, this.strComments));
            this.Reason = this.addField(new HL7Field(FIELDS.Reason, FIELDS_DESCRIPTION.Reason, this.strReason));
            this.ExternalId = this.addField(new HL7Field(FIELDS.ExternalId, FIELDS_DESCRIPTION.ExternalId, this.strExternalId));
            this.ProviderId = this.addField(new HL7Field(FIELDS.ProviderId, FIELDS_DESCRIPTION.ProviderId, this.strProviderId, true));
            this.ProviderExternalId = this.addField(new HL7Field(FIELDS.ProviderExternalId, FIELDS_DESCRIPTION.ProviderExternalId, this.strProviderExternalId, true));
            this.ProviderLastName = this.addField(new HL7Field(FIELDS.ProviderLastName, FIELDS_DESCRIPTION.ProviderLastName, this.strProviderLastName, true));
            this.ProviderFirstName = this.addField(new HL7Field(FIELDS.ProviderFirstName, FIELDS_DESCRIPTION.ProviderFirstName, this.strProviderFirstName, true));
            this.ProviderMiddleName = this.addField(new HL7Field(FIELDS.ProviderMiddleName, FIELDS_DESCRIPTION.ProviderMiddleName, this.strProviderMiddleName, true));
            this.FacilityId = this.addField(new HL7Field(FIELDS.FacilityId, FIELDS_DESCRIPTION.FacilityId, this.strFacilityId, true));
            this.FacilityExternalId = this.addField(new HL7Field(FIELDS.FacilityExternalId, FIELDS_DESCRIPTION.FacilityExternalId, this.strFacilityExternalId, true));
            this.Status = this.addField(new HL7Field(FIELDS.Status, FIELDS_DESCRIPTION.Status, this.strStatus, true));
            this.ApptDurationSeconds = this.addField(new HL7Field(FIELDS.ApptDurationSeconds, FIELDS_DESCRIPTION.ApptDurationSeconds, this.nApptDurationSeconds, true));
            this.ApptDateEnd = this.addField(new HL7Field(FIELDS.ApptDateEnd, FIELDS_DESCRIPTION.ApptDateEnd, this.dtApptDateEnd, true));
            this.AppointmentTypeCode = this.addField(new HL7Field(FIELDS.AppointmentTypeCode, FIELDS_DESCRIPTION.AppointmentTypeCode, this.strAppointmentTypeCode, true));

            this.AppointmentTypeName = this.addField(new HL7Field(FIELDS.AppointmentTypeName, FIELDS_DESCRIPTION.AppointmentTypeName, this.strAppointmentTypeName, true));

            this.ResourcePersonId = this.addField(new HL7Field(FIELDS.ResourcePersonId, FIELDS_DESCRIPTION.ResourcePersonId, this.strResourcePersonId, true));
            this.ResourcePerson = this.addField(new HL7Field(FIELDS.ResourcePerson, FIELDS_DESCRIPTION.ResourcePerson, this.strResourcePerson, true));
            this.ResourceLocationId = this.addField(new HL7Field(FIELDS.ResourceLocationId, FIELDS_DESCRIPTION.ResourceLocationId, this.strResourceLocationId, true));
            this.ResourceLocation = this.addField(new HL7Field(FIELDS.ResourceLocation, FIELDS_DESCRIPTION.ResourceLocation, this.strResourceLocation, true));
        }

        /// <summary>
        /// Does nothing without a positive patient id. An existing patient sticky note is never
        /// overwritten, only an empty one is filled.
        /// </summary>
        public override void Save()
        {
            if (this.nPatientId > 0)
            {
                if (this.strStickyNotes.Length > 0)
                {
                    if (this._dataAccessClient.PatientStickyNotes.GetStickyNotesByPatientId(this.nPatientId).Trim().Length == 0)
                    {
                        this._dataAccessClient.PatientStickyNotes.Update(this.nPatientId, this.strStickyNotes);
                    }
                }
                // The facility id is looked up by the resolved facility name and passed alongside
                // it on both insert and update.
                var nFacilityId = this._dataAccessClient.ServiceFacilities.GetIdByName(this.strFacility, true, false);
                if (this.nApptId <= 0)
                {
                    // The id returned by the insert replaces nApptId, so the resource link and a
                    // cancellation below act on the new appointment.
                    this.nApptId = this.insertPatientAppointment(this.nPatientId, this.strExternalId, this.dtApptDate, this.nApptDuration, this.strProvider, this.strReason,
                        true, 1, "HL7", this.strComments, this.strFacility, nFacilityId);
                    // Deleting before inserting leaves exactly one resource link for the
                    // appointment, holding nResourcePersonId.
                    this._dataAccessClient.PatientApptResources.Delete(this.nApptId);
                    this._dataAccessClient.PatientApptResources.Insert(this.nApptId, this.nResourcePersonId);
                }
                else
                {
                    this.updatePatientAppointment(this.nApptId, this.dtApptDate, this.nApptDuration, this.strProvider, this.strReason,
                        true, this.strComments, this.strFacility, 1, nFacilityId);
                    this._dataAccessClient.PatientApptResources.Delete(this.nApptId);
                    this._dataAccessClient.PatientApptResources.Insert(this.nApptId, this.nResourcePersonId);
                }
                // Cancellation runs after the insert or update, so a cancel message for an
                // appointment not yet stored still creates it first and then cancels it.
                if (this.bCancelled)
                {
                    this.cancelPatientAppointment(this.nApptId);
                }
            }
        }
    }
}
