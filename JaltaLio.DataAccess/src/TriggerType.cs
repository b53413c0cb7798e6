/*
 * Events numbered 0 to 29 without gaps. Related events are not contiguous; AppointmentConfirmed is
 * 6 but AppointmentClearConfirm is 13, so a value range cannot select one subject group.
 * PatientCreated at 0 is also what an unset field holds.
 */
namespace JaltaLio.DataAccess
{
    public enum TriggerType
    {
        PatientCreated = 0,
        PatientEdited = 1,
        PatientDeleted = 2,
        AppointmentCreated = 3,
        AppointmentEdited = 4,
        AppointmentDeleted = 5,
        AppointmentConfirmed = 6,
        AppointmentCheckedIn = 7,
        AppointmentCheckedOut = 8,
        AppointmentCancelled = 9,
        MasterFileEditedTouchMD = 10,
        ChargeCreated = 11,
        PatientUndeleted = 12,
        AppointmentClearConfirm = 13,
        AppointmentClearCancel = 14,
        AppointmentNoShow = 15,
        AppointmentClearNoShow = 16,
        AppointmentUndeleted = 17,
        AppointmentClearCheckedIn = 18,
        AppointmentClearCheckedOut = 19,
        MasterFileEditedDravaRen = 20,
        PatientBillPaid = 21,
        ExportAllPatientsCompass = 22,
        ExportAllPatientsDravaRen = 23,
        ExportAllPatientsPelraTo = 24,
        ExportAllPatientsTouchMD = 25,
        ExportActivePatientsCompass = 26,
        ExportActivePatientsDravaRen = 27,
        ExportActivePatientsPelraTo = 28,
        ExportActivePatientsTouchMD = 29
    }
}
