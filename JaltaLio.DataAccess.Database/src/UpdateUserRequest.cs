/*
 * Request body for updating users. Each Detail holds a username with its email, phone number and
 * their verified flags, rights, temporary and permanent passwords, group names, and a flag that
 * suppresses messages.
 */
using System.Collections.Generic;

public class UpdateUserRequest
{
    public IEnumerable<Detail> Details { get; set; }

    public class Detail
    {
        public string Username { get; set; }

        public string Email { get; set; }

        public bool EmailVerified { get; set; }

        public string PhoneNumber { get; set; }

        public bool PhoneNumberVerified { get; set; }

        public string Rights { get; set; }

        public string TemporaryPassword { get; set; }

        public string PermanentPassword { get; set; }

        /// <summary>
        /// We will not send email invites for sub-accounts.
        /// </summary>
        public bool SupressMessage { get; set; }

        public IEnumerable<string> Groups { get; set; }
    }
}
