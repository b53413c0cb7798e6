/// <summary>
/// Appointment change statuses, numbered implicitly from Default (0) to UnConfirm (14), so
/// inserting a member shifts every later value.
/// </summary>
public enum PatientAppointmentChangeStatus
{
    Default,
    NoShow,
    Deleted,
    CheckedOut,
    CheckedIn,
    Canceled,
    Confirmed,
    ClearNoShow,
    ClearDeleted,
    ClearCheckedOut,
    ClearCheckedIn,
    ClearCanceled,
    ClearConfirmed,
    UnCancel,
    UnConfirm,
}
