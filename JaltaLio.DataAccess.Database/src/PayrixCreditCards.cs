/*
 * Stores and reads each patient's Payrix card record in the PayrixCreditCards table, scoped by
 * practice. Get, update and delete each come in three forms that differ only in how the practice
 * is found: the logged-in practice from Client, an explicit practice id, or an id looked up from a
 * membership user name. The three forms of each operation then run through one shared method. An
 * update first has Client.PayrixInterface create a customer and a card token, then writes the
 * masked number and token, inserting or updating depending on whether the practice and patient
 * already have a row. The remaining public helpers count cards per patient, count rows lacking a
 * TokenId, and fill in TokenId and expiration by token.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PayrixCreditCards : DataAccessObject, IPayrixCreditCards, IDataAccessObject
    {
        /// <summary>
        /// Get credit card by patient id
        /// </summary>
        public DataRow Get(int patientId)
        {
            // Reads within Client.LoggedPracticeId; GetByPracticeId is the form for reaching a
            // practice other than the one logged in.
            return getRowByPracticeIdAndPatientId(Client.LoggedPracticeId, patientId);
        }

        /// <summary>
        /// Get credit card by patient id
        /// </summary>
        public DataRow GetByPracticeId(int practiceId, int patientId)
        {
            return getRowByPracticeIdAndPatientId(practiceId, patientId);
        }

        /// <summary>
        /// Get credit card by patient id
        /// </summary>
        public DataRow GetByPracticeMembershipUserName(string practiceMembershipUserName, int patientId)
        {
            // Resolves the practice id from the membership user name, then runs the same
            // practice-and-patient lookup; the id is passed on as returned, with no check here.
            var practiceId = Client.Practices.GetIdByMembershipUserName(practiceMembershipUserName);
            return getRowByPracticeIdAndPatientId(practiceId, patientId);
        }

        /// <summary>
        /// Update a Credit Card Toke (not update Credit Card) and return a row with text "XXXX XXXX XXXX 1234" and type 
        /// </summary>
        public DataRow Update(int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard)
        {
            // Same upsert as UpdateByPracticeId, with the practice taken from the logged-in
            // session.
            return UpdateByPracticeId(Client.LoggedPracticeId, patientId, firstName, lastName, email, type, number, cvv, expiration, zipCode, nameOnCard);
        }

        /// <summary>
        /// Update a Credit Card Toke (not update Credit Card) and return a row with text "XXXX XXXX XXXX 1234" and type 
        /// </summary>
        public DataRow UpdateByPracticeId(int practiceId, int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard)
        {
            // Payrix calls come before any database access. A new customer is created on every
            // call, even when the patient already has a row, and the card is tokenized under that
            // customer.
            string customerId   = Client.PayrixInterface.CreateCustomer(firstName, lastName, email, zipCode);
            string numberMasked = "";
            string tokenId;
            // The number and cvv go only to Payrix. The row stores the masked number, token and
            // tokenId that CreateToken hands back through its return value and out parameters.
            string token        = Client.PayrixInterface.CreateToken(customerId, type, number, cvv, expiration, out numberMasked, out tokenId);
            int    id           = getByPracticeIdAndPatientId(practiceId, patientId);
            // An Id above zero means the practice and patient already have a row, so that row is
            // overwritten in place; any other result inserts a new one. Example: an Id of 57
            // updates row 57, while 0 inserts.
            if (id > 0)//Update
            {
                update(id, firstName, lastName, email, type, numberMasked, token, tokenId, expiration, nameOnCard);
            }
            else//Insert
            {
                insert(practiceId, patientId, firstName, lastName, email, type, numberMasked, token, tokenId, expiration, nameOnCard);
            }
            // Builds a one-row DataRow from an anonymous object holding only NumberMasked and
            // Type, so the token and tokenId never reach the caller.
            return new { NumberMasked = numberMasked, Type = type }.ToDataRow();
        }

        /// <summary>        
        /// Update a Credit Card Toke (not update Credit Card) and return a row with text "XXXX XXXX XXXX 1234" and type 
        /// </summary>
        public DataRow UpdateByPracticeMembershipUserName(string practiceMembershipUserName, int patientId, string firstName, string lastName, string email, string type, string number, string cvv, string expiration, string zipCode, string nameOnCard)
        {
            var practiceId = Client.Practices.GetIdByMembershipUserName(practiceMembershipUserName);
            return UpdateByPracticeId(practiceId, patientId, firstName, lastName, email, type, number, cvv, expiration, zipCode, nameOnCard);
        }

        /// <summary>
        /// Delete a credit card by patient id
        /// </summary>
        public void Delete(int patientId)
        {
            delete(Client.LoggedPracticeId, patientId);
        }

        /// <summary>
        /// Delete a credit card by patient id
        /// </summary>
        public void DeleteByPracticeId(int practiceId, int patientId)
        {
            delete(practiceId, patientId);
        }

        /// <summary>
        /// Delete a credit card by patient id
        /// </summary>
        public void DeleteByPracticeMembershipUserName(string practiceMembershipUserName, int patientId)
        {
            // Resolves the practice from the membership user name before deleting, as the matching
            // Get and Update forms do.
            var practiceId = Client.Practices.GetIdByMembershipUserName(practiceMembershipUserName);
            delete(practiceId, patientId);
        }

        #region Auxiliar methods
        /// <summary>
        /// Get credit card by patient id
        /// </summary>
        private DataRow getRowByPracticeIdAndPatientId(int practiceId, int patientId)
        {
            // Selects neither Id nor TokenId, so rows returned by the Get methods cannot be used
            // to address a record or check its TokenId.
            string sqlQuery = @"
                SELECT PatientId, FirstName, LastName, Email, Type, NumberMasked, Token, CreatedDate, ExpirationDate, NameOnCard
                FROM {PracticesPrefix}PayrixCreditCards 
                WHERE PracticeId = ?practiceId 
                    AND PatientId = ?patientId";
            // Keys include the ? prefix and must match the placeholders in the SQL text exactly.
            var getVars = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?patientId",  patientId }
            };

            return Client.GetDataRow(sqlQuery, getVars);
        }

        /// <summary>
        /// Get count of credit cards for patients ids
        /// </summary>
        public DataSet getByPatientIds(List<int> lstPatientIds)
        {
            // Grouping gives each listed patient who has cards one row with its count. Patients
            // with no cards produce no row. The practice is always the logged-in one, and the
            // whole list is bound under the ??PatientIds key.
            string sqlQuery = @"
                SELECT PatientId, COUNT(PatientId) AS CreditsCardsCount
                FROM {PracticesPrefix}PayrixCreditCards
                WHERE PracticeId = ?PracticeId
                    AND PatientId IN (??PatientIds)
                GROUP BY PatientId";
            var getVars = new Dictionary<string, object>
            {
                { "?practiceId",  Client.LoggedPracticeId },
                { "??PatientIds", lstPatientIds }
            };

            return Client.GetDataSet(sqlQuery, getVars);
        }

        /// <summary>
        /// Get credit card by patient id
        /// </summary>
        private int getByPracticeIdAndPatientId(int practiceId, int patientId)
        {
            // Used by UpdateByPracticeId to choose between update and insert by the existing row's
            // Id.
            string sqlQuery = "SELECT Id FROM {PracticesPrefix}PayrixCreditCards WHERE PracticeId = ?practiceId AND PatientId = ?patientId";
            var parameters  = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?patientId",  patientId }
            };

            return Client.GetValue<int>(sqlQuery, parameters);
        }

        /// <summary>
        /// Insert into PayrixCreditCards
        /// </summary>
        private void insert(int practiceId, int patientId, string firstName, string lastName, string email, string type, string numberMasked, string token, string tokenId, string expirationDate, string nameOnCard)
        {
            // CreatedDate is set by the database with NOW() rather than taken from a parameter.
            string insertQuery = @"INSERT INTO {PracticesPrefix}PayrixCreditCards (PracticeId, PatientId, FirstName, LastName, Email, Type, NumberMasked, Token, CreatedDate, TokenId, ExpirationDate, NameOnCard)
                          VALUES (?practiceId, ?patientId, ?firstName, ?lastName, ?email, ?type, ?numberMasked, ?token, NOW(), ?tokenId, ?expirationDate, ?nameOnCard);";
            var parameters = new Dictionary<string, object>
            {
                { "?practiceId",     practiceId },
                { "?patientId",      patientId },
                { "?firstName",      firstName },
                { "?lastName",       lastName },
                { "?email",          email },
                { "?type",           type },
                { "?numberMasked",   numberMasked },
                { "?token",          token },
                { "?tokenId",        tokenId },
                { "?expirationDate", expirationDate },
                { "?nameOnCard",     nameOnCard }
            };

            Client.Execute(insertQuery, parameters);
        }

        /// <summary>
        /// Update a record from PayrixCreditCards
        /// </summary>
        private void update(int id, string firstName, string lastName, string email, string type, string numberMasked, string token, string tokenId, string expirationDate, string nameOnCard)
        {
            // CreatedDate is reset to NOW() on every update, so it records the latest tokenization
            // rather than the first insert. The row is found by Id alone, and PracticeId and
            // PatientId stay unchanged.
            string updateQuery = @"UPDATE {PracticesPrefix}PayrixCreditCards SET
                            FirstName = ?firstName, 
                            LastName = ?lastName, 
                            Email = ?email, 
                            Type = ?type, 
                            NumberMasked = ?numberMasked, 
                            Token = ?token, 
                            CreatedDate = NOW(),
                            TokenId = ?tokenId, 
                            ExpirationDate = ?expirationDate, 
                            NameOnCard = ?nameOnCard
                          WHERE Id = ?id";
            var parameters = new Dictionary<string, object>
            {
                { "?firstName",      firstName },
                { "?lastName",       lastName },
                { "?email",          email },
                { "?type",           type },
                { "?numberMasked",   numberMasked },
                { "?token",          token },
                { "?id",             id },
                { "?tokenId",        tokenId },
                { "?expirationDate", expirationDate },
                { "?nameOnCard",     nameOnCard }
            };

            Client.Execute(updateQuery, parameters);
        }

        /// <summary>
        /// Delete a credit card by patient id
        /// </summary>
        private void delete(int practiceId, int patientId)
        {
            // Removes every row matching the practice and patient pair, not just one.
            string deleteQuery = "DELETE FROM {PracticesPrefix}PayrixCreditCards WHERE PracticeId = ?practiceId AND PatientId = ?patientId";
            var deleteVars = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?patientId",  patientId }
            };

            Client.Execute(deleteQuery, deleteVars);
        }

        public void updateCreditCardsWithoutTokenId(int nCreditCardsToUpdate)
        {
            // Delegates entirely to Client.PayrixInterface.generateCSVWithTokenId; no query runs
            // here.
            Client.PayrixInterface.generateCSVWithTokenId();
        }

        //Count rows where TokenId is empty
        public int getCreditCardsWithoutTokenId()
        {
            // Counts across the whole table without a practice filter, unlike the per-practice
            // reads above.
            string query = "SELECT COUNT(*) FROM {PracticesPrefix}PayrixCreditCards WHERE TokenId = ''";
            return Client.GetValue<int>(query);
        }

        /// <summary>
        /// Update token id and expiration date by token
        /// </summary>
        public int updateTokenIdAndExpirationDateByToken(string token, string tokenId, string expirationDate)
        {
            // Matches by Token alone, not by Id or practice, so every row holding that token gets
            // the new TokenId and expiration date.
            string sqlQuery = @"UPDATE {PracticesPrefix}PayrixCreditCards SET
                            TokenId = ?tokenId, 
                            ExpirationDate = ?expirationDate
                          WHERE Token = ?token";
            var parameters = new Dictionary<string, object>
            {
                { "?token",          token },
                { "?tokenId",        tokenId },
                { "?expirationDate", expirationDate }
            };
            int tokenIdUpdated;

            // Returns the count that Execute reports through its out parameter, so callers can
            // tell whether any row carried the token.
            Client.Execute(sqlQuery, parameters, out tokenIdUpdated);

            return tokenIdUpdated;
        }

        #endregion
    }
}
