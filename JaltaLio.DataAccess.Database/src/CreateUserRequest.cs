using System.Collections.Generic;

/// <summary>
/// AWS Cognito Create User Request
/// </summary>
public class CreateUserRequest
{
    /// <summary>
    /// Holds a batch of accounts, one Detail per account, so a single request can create several
    /// users.
    /// </summary>
    public IEnumerable<Detail> Details { get; set; }

    public class Detail
    {
        public string Username { get; set; }

        public string Email { get; set; }

        public bool EmailVerified { get; set; }

        public string PhoneNumber { get; set; }

        public bool PhoneNumberVerified { get; set; }

        /// <summary>
        /// Carried as a single string. Nothing in this class parses or checks its format.
        /// </summary>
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
