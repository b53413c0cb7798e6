/*
 * Two plain property bags with no behaviour; a Customer refers to an Appointment only through its
 * AppointmentId, and nothing here checks that such an appointment exists.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// A Booker appointment as read from its API; its properties are the columns of the Appointments table.
    /// </summary>
    public class Appointment
    {
        public int Id { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public int TreatmentId { get; set; }
        public string TreatmentName { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeLastName { get; set; }
        public string Notes { get; set; }
        public bool Confirmable { get; set; }
        /// <summary>
        /// DateTime, not DateTime?, so an appointment that was never checked in can only hold a
        /// default such as DateTime.MinValue, never null.
        /// </summary>
        public DateTime DateCheckIn { get; set; }
        public bool IsCheckout { get; set; }
        public bool IsOrderPaidOrClosed { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsNoShow { get; set; }
        /// <summary>
        /// Free-text status kept beside the IsCancelled, IsNoShow and IsCheckout flags; nothing in
        /// this class keeps the text and the flags in agreement.
        /// </summary>
        public string Status { get; set; }
        public bool IsOrderClosed { get; set; }
    }

    /// <summary>
    /// A Booker customer as read from its API; its properties are the columns of the Customers table.
    /// </summary>
    public class Customer
    {
        public int Id { get; set; }
        public int AppointmentId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Also non-nullable, so an unknown birth date comes through as a default value rather than
        /// null.
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        public string Gender { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Zip and the phone numbers are strings, so leading zeros and punctuation are kept as
        /// received.
        /// </summary>
        public string Zip { get; set; }
        public string Country { get; set; }
        public string CellPhone { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string WorkPhoneExt { get; set; }
        public string Email { get; set; }
        public string PreferredCommunicationMethod { get; set; }
        public string Occupation { get; set; }
        public bool IsActive { get; set; }
        public bool AllowReceiveEmails { get; set; }
        public bool AllowReceiveSMS { get; set; }
    }
}
