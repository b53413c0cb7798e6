using JaltaLio.DataAccess.PatientsConfiguration;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Patients</c> Configuration DAO interface
	/// </summary>
	public interface IPatientsConfiguration : IDataAccessObject
	{
		#region Public methods

		#region Select Methods

		#region Patient Counts

		/// <summary>
		/// Retrieves the "global" count for all being shown sub-menu items of both for the patient configuration section's list-view operation
		/// </summary>
		/// <param name="inputDto">Input data-transfer object with the current patient id as a single input parameter</param>
		/// <returns>All count(s) for each configuration list</returns>
		ConfigurationCountsDto GetConfigurationCounts(ConfigurationCountsInputDto inputDto);
		#endregion

		#region Social History

		/// <summary>
		/// Retrieves all the question collection(s) applicable to a single patient for the "Social History" configuration view
		/// </summary>
		/// <param name="request">Input data-transfer object with the patient identifier</param>
		/// <returns>All the question collection(s) with any default metadata such as any available group(s)</returns>
		GetSocialHistoryQuestionsDto GetSocialHistoryQuestions(GetSocialHistoryQuestionsInputDto request);

		/// <summary>
		/// Retrieves a single "Social History" question collection for the modify/query operations for the "Social History" question editor (configuration)
		/// </summary>
		/// <param name="request">Data-transfer input object with the question and group identifier</param>
		/// <returns>Returns the question along with its associated group metadata</returns>
		SocialHistoryQuestionDto GetSocialHistoryQuestion(GetSocialHistoryQuestionInputDto request);

		/// <summary>
		/// Creates a new question for a specified patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the question parameters (including the associated possible answer(s))</param>
		/// <returns>A sanitized instance of the newly created question</returns>
		SocialHistoryQuestionDto CreateSocialHistoryQuestion(CreateSocialHistoryQuestionInputDto request);

		/// <summary>
		/// Modifies an existing question for a specified patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the question parameters (including the associated possible answer(s))</param>
		/// <returns>A sanitized instance of the modified question</returns>
		SocialHistoryQuestionDto UpdateSocialHistoryQuestion(UpdateSocialHistoryQuestionInputDto request);
		#endregion

		#region Family History

		/// <summary>
		/// Retrieves all the available "Family History" question/problems applicable to a single patient for the configuration question list-view process
		/// </summary>
		/// <param name="request">Input data-transfer object with the patient identifier</param>
		/// <returns>All the "Family History" collection of questions, problems, and associated metadata</returns>
		GetFamilyHistoryProblemsDto GetFamilyHistoryProblems(GetFamilyHistoryProblemsInputDto request);

		/// <summary>
		/// Retrieves a single "Family History" question/problem applicable to a single patient for the modify/query "Family History" question process
		/// </summary>
		/// <param name="request">Input data-transfer object with the question and group identifier</param>
		/// <returns>A data-transfer object with all the "Family History" configuration data and metadata</returns>
		FamilyHistoryProblemDto GetFamilyHistoryProblem(GetFamilyHistoryProblemInputDto request);

		/// <summary>
		/// Creates a single "Family History" question/problem for a single patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the configuration input parameters</param>
		/// <returns>Returns a newly created question/problem data-transfer object</returns>
		FamilyHistoryProblemDto CreateFamilyHistoryProblem(CreateFamilyHistoryProblemInputDto request);

		/// <summary>
		/// Modifies a single "Family History" question/problem for a single patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the configuration input parameters</param>
		/// <returns>Returns a newly modified question/problem data-transfer object</returns>
		FamilyHistoryProblemDto UpdateFamilyHistoryProblem(UpdateFamilyHistoryProblemInputDto request);
		#endregion

		#region Medical History
		/// <summary>
		/// Retrieves all the available "Medical History" question/problems applicable to a single patient for the configuration question list-view process
		/// </summary>
		/// <param name="request">Input data-transfer object with the patient identifier</param>
		/// <returns>All the "Medical History" collection of questions, problems, and associated metadata</returns>
		GetMedicalHistoryProblemsDto GetMedicalHistoryProblems(GetMedicalHistoryProblemsInputDto request);

		/// <summary>
		/// Retrieves a single "Medical History" question/problem applicable to a single patient for the modify/query "Medical History" question process
		/// </summary>
		/// <param name="request">Input data-transfer object with the question and group identifier</param>
		/// <returns>A data-transfer object with all the "Medical History" configuration data and metadata</returns>
		MedicalHistoryProblemDto GetMedicalHistoryProblem(GetMedicalHistoryProblemInputDto request);

		/// <summary>
		/// Creates a single "MedicalHistory" question/problem for a single patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the configuration input parameters</param>
		/// <returns>Returns a newly created question/problem data-transfer object</returns>
		MedicalHistoryProblemDto CreateMedicalHistoryProblem(CreateMedicalHistoryProblemInputDto request);

		/// <summary>
		/// Modifies a single "Medical History" question/problem for a single patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the configuration input parameters</param>
		/// <returns>Returns a newly modified question/problem data-transfer object</returns>
		MedicalHistoryProblemDto UpdateMedicalHistoryProblem(UpdateMedicalHistoryProblemInputDto request);
		#endregion

		#region Referral Sources

		/// <summary>
		/// Retrieves all the available referral source(s) for a single patient for the modify list-view "Referral Sources" process
		/// </summary>
		/// <param name="request">Input data-transfer object with the patient identifier</param>
		/// <returns>All the "Referral Source" collection data applicable to a single patient</returns>
		GetReferralSourcesDto GetReferralSources(GetReferralSourcesInputDto request);

		/// <summary>
		/// Retrieves a single referr source for a single patient for modifying "Referral Sources"
		/// </summary>
		/// <param name="request">Input data-transfer object with all the necessary parameters to query for a "Referral Source" configuration data collection</param>
		/// <returns>A data-transfer object with all the "Referral Source" configuration and associated metadata</returns>
		ReferralSourceDto GetReferralSource(GetReferralSourceInputDto request);

		/// <summary>
		/// Creates a "Referral Source" for a single patient 
		/// </summary>
		/// <param name="request">Input data-transfer object with all the necessary input parameters</param>
		/// <returns>Returns a data-transfer object with any associated metadata as well</returns>
		ReferralSourceDto CreateReferralSource(CreateReferralSourceInputDto request);

		/// <summary>
		/// Modifies a "Referral Source" for a single patient
		/// </summary>
		/// <param name="request">Input data-transfer object with all the configuration input parameters</param>
		/// <returns>Returns a modified "Referral Source" data-transfer object</returns>
		ReferralSourceDto UpdateReferralSource(UpdateReferralSourceInputDto request);
		#endregion

		#endregion

		#endregion
	}
}
