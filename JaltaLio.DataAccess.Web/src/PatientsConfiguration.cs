/*
 * Manages four configuration lists: social history questions, family history problems, medical
 * history problems and referral sources. Each list has a fetch-many, a fetch-one, a create and an
 * update call, and GetConfigurationCounts stands apart. Every method wraps its DTO under the
 * single key "request", POSTs it to a "PatientsConfiguration/..." route and returns the typed
 * result of Client.Execute. No state is kept, and no cache is cleared after creates or updates.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.PatientsConfiguration;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Contains methods and properties for a PatientsConfiguration.
	/// </summary>
	public class PatientsConfiguration : DataAccessObject, IPatientsConfiguration
	{
		
		/// <summary>
		/// Interface to method: GetConfigurationCounts(ConfigurationCountsInputDto request)
        /// </summary>
		public ConfigurationCountsDto GetConfigurationCounts(ConfigurationCountsInputDto request)
        {
            // The DTO goes in as one value, so the parameters have a single top-level key however
            // many fields the DTO has. A duplicate key added to this initializer would throw
            // ArgumentException when the dictionary is built.
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The counts come back as ConfigurationCountsDto exactly as Execute returns them;
            // nothing here sums or checks them.
            return Client.Execute<ConfigurationCountsDto>(
                "PatientsConfiguration/GetConfigurationCounts",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetSocialHistoryQuestions(GetSocialHistoryQuestionsInputDto request)
        /// </summary>
        public GetSocialHistoryQuestionsDto GetSocialHistoryQuestions(GetSocialHistoryQuestionsInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The route name drops "Questions": GetSocialHistoryQuestions posts to
            // GetSocialHistory. The method name and the route string therefore cannot be derived
            // from each other.
            return Client.Execute<GetSocialHistoryQuestionsDto>(
                "PatientsConfiguration/GetSocialHistory",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetSocialHistoryQuestion(GetSocialHistoryQuestionInputDto request)
        /// </summary>
        public SocialHistoryQuestionDto GetSocialHistoryQuestion(GetSocialHistoryQuestionInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // This returns SocialHistoryQuestionDto, the same type as create and update. One model
            // therefore serves single-question reads and writes.
            return Client.Execute<SocialHistoryQuestionDto>(
                "PatientsConfiguration/GetSocialHistoryQuestion",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method CreateSocialHistoryQuestion(CreateSocialHistoryQuestionInputDto request)
        /// </summary>
        public SocialHistoryQuestionDto CreateSocialHistoryQuestion(CreateSocialHistoryQuestionInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Creation also goes by POST and returns the question as Execute gives it back.
            return Client.Execute<SocialHistoryQuestionDto>(
                "PatientsConfiguration/CreateSocialHistoryQuestion",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method UpdateSocialHistoryQuestion(UpdateSocialHistoryQuestionInputDto request)
        /// </summary>
        public SocialHistoryQuestionDto UpdateSocialHistoryQuestion(UpdateSocialHistoryQuestionInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Updates use POST, not PUT as AppointmentCategories.Update does. The verb string must
            // match what this route accepts.
            return Client.Execute<SocialHistoryQuestionDto>(
                "PatientsConfiguration/UpdateSocialHistoryQuestion",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetFamilyHistoryProblems(GetFamilyHistoryProblemsInputDto request)
        /// </summary>
        public GetFamilyHistoryProblemsDto GetFamilyHistoryProblems(GetFamilyHistoryProblemsInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Like the social history list call, this route drops the last word:
            // GetFamilyHistoryProblems posts to GetFamilyHistory.
            return Client.Execute<GetFamilyHistoryProblemsDto>(
                "PatientsConfiguration/GetFamilyHistory",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetFamilyHistoryProblem(GetFamilyHistoryProblemInputDto request)
        /// </summary>
        public FamilyHistoryProblemDto GetFamilyHistoryProblem(GetFamilyHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // For the single-item fetch, the route matches the method name, unlike the list call
            // above.
            return Client.Execute<FamilyHistoryProblemDto>(
                "PatientsConfiguration/GetFamilyHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method CreateFamilyHistoryProblem(CreateFamilyHistoryProblemInputDto request)
        /// </summary>
        public FamilyHistoryProblemDto CreateFamilyHistoryProblem(CreateFamilyHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Returns FamilyHistoryProblemDto, the same type that the single fetch and the update
            // give back.
            return Client.Execute<FamilyHistoryProblemDto>(
                "PatientsConfiguration/CreateFamilyHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method UpdateFamilyHistoryProblem(UpdateFamilyHistoryProblemInputDto request)
        /// </summary>
        public FamilyHistoryProblemDto UpdateFamilyHistoryProblem(UpdateFamilyHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Follows the same POST pattern; no cache entries are cleared after the change.
            return Client.Execute<FamilyHistoryProblemDto>(
                "PatientsConfiguration/UpdateFamilyHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetMedicalHistoryProblems(GetMedicalHistoryProblemsInputDto request)
        /// </summary>
        public GetMedicalHistoryProblemsDto GetMedicalHistoryProblems(GetMedicalHistoryProblemsInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The route is shortened again: GetMedicalHistoryProblems posts to GetMedicalHistory,
            // the third list call whose route differs from its method name.
            return Client.Execute<GetMedicalHistoryProblemsDto>(
                "PatientsConfiguration/GetMedicalHistory",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetMedicalHistoryProblem(GetMedicalHistoryProblemInputDto request)
        /// </summary>
        public MedicalHistoryProblemDto GetMedicalHistoryProblem(GetMedicalHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The route matches the method name here; the returned MedicalHistoryProblemDto is
            // shared with create and update.
            return Client.Execute<MedicalHistoryProblemDto>(
                "PatientsConfiguration/GetMedicalHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method CreateMedicalHistoryProblem(CreateMedicalHistoryProblemInputDto request)
        /// </summary>
        public MedicalHistoryProblemDto CreateMedicalHistoryProblem(CreateMedicalHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Creation sends the whole input DTO under "request" and returns the stored problem as
            // Execute produces it.
            return Client.Execute<MedicalHistoryProblemDto>(
                "PatientsConfiguration/CreateMedicalHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method UpdateMedicalHistoryProblem(UpdateMedicalHistoryProblemInputDto request)
        /// </summary>
        public MedicalHistoryProblemDto UpdateMedicalHistoryProblem(UpdateMedicalHistoryProblemInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The update route is named exactly like the method, and the verb is POST rather than
            // PUT.
            return Client.Execute<MedicalHistoryProblemDto>(
                "PatientsConfiguration/UpdateMedicalHistoryProblem",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetReferralSources(GetReferralSourcesInputDto request)
        /// </summary>
        public GetReferralSourcesDto GetReferralSources(GetReferralSourcesInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // GetReferralSources keeps its full name in the route, unlike the three history list
            // calls above.
            return Client.Execute<GetReferralSourcesDto>(
                "PatientsConfiguration/GetReferralSources",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetReferralSource(GetReferralSourceInputDto request)
        /// </summary>
        public ReferralSourceDto GetReferralSource(GetReferralSourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Returns ReferralSourceDto, the type that CreateReferralSource and
            // UpdateReferralSource also return.
            return Client.Execute<ReferralSourceDto>(
                "PatientsConfiguration/GetReferralSource",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method CreateReferralSource(CreateReferralSourceInputDto request)
        /// </summary>
        public ReferralSourceDto CreateReferralSource(CreateReferralSourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Creation of a referral source uses the same single-key body as every other method in
            // this class.
            return Client.Execute<ReferralSourceDto>(
                "PatientsConfiguration/CreateReferralSource",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method UpdateReferralSource(UpdateReferralSourceInputDto request)
        /// </summary>
        public ReferralSourceDto UpdateReferralSource(UpdateReferralSourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The update result is returned directly; anything cached elsewhere is not cleared
            // here.
            return Client.Execute<ReferralSourceDto>(
                "PatientsConfiguration/UpdateReferralSource",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }
    }
}
