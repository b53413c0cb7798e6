using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Notifies through MyJaltaLio PN+ downloading steps
    /// </summary>
    public class PracticesPNPlusSteps : DataAccessObject
    {
        /// <summary>
        /// Stores in the database that PN+ started setting up a step
        /// </summary>
        /// <param name="step">Name of the current step</param>
        public void UpdateAsStarted(string step)
        {
            // REPLACE overwrites any earlier row for the same practice and step, so restarting a
            // step resets its start time. The fixed date in Completed marks a step that has
            // started but not yet finished.
            const string sql = @"REPLACE INTO {PracticesPrefix}PracticesPNPlusSteps (PracticeId, Step, Started, Completed) VALUES (?practiceId, ?step, NOW(), '2000-01-01')";

            var pars = new Dictionary<string, object>
            {
                { "?practiceId", Client.LoggedPracticeId },
                { "?step", step },
            };

            Client.Execute(sql, pars);
        }

        /// <summary>
        /// Stores in the database that PN+ finished setting up a step
        /// </summary>
        /// <param name="step">Name of the current step</param>
        public void UpdateAsCompleted(string step)
        {
            // If UpdateAsStarted has not been called for this step, no row matches and nothing is
            // recorded.
            const string sql = @"UPDATE {PracticesPrefix}PracticesPNPlusSteps SET Completed = NOW() WHERE PracticeId = ?practiceId AND Step = ?step";

            var pars = new Dictionary<string, object>
            {
                { "?practiceId", Client.LoggedPracticeId },
                { "?step", step }
            };

            Client.Execute(sql, pars);
        }
    }
}
