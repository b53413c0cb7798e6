/*
 * Serves the patient-configuration lookup lists: social history questions with their responses,
 * family history problems, medical history problems, and referral sources with their items. It
 * offers paged listings, single-record reads, creates and updates for each list, plus counts of
 * enabled rows. Each paged listing builds a count query and a page query around a "WHERE 0 = 0"
 * placeholder, edits both strings by text replacement to either filter out disabled rows or sort
 * them after enabled ones, and binds only the page size and offset as parameters. The sort column
 * and direction from the request pass through getSortColumn and getSortOrder before being spliced
 * into ORDER BY. Each create and update writes through the Client table helpers, then re-reads the
 * record through the matching private get method, so the caller receives what is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Keeps no state of its own: every read and write goes through Client, which is reached
    /// without a declaration here, so each call stands alone.
    /// </summary>
    public class PatientsConfiguration : DataAccessObject, IPatientsConfiguration
    {
        public PatientsConfiguration()
        {
        }

        /// <summary>
        /// Runs one COUNT query per flag that is set, and each query counts only rows with Disabled
        /// = 0. Flags left false issue no query, and their counts keep whatever default the new DTO
        /// holds. The one empty parameter dictionary serves all four queries because none of them
        /// has a placeholder.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.ConfigurationCountsDto GetConfigurationCounts(JaltaLio.DataAccess.PatientsConfiguration.ConfigurationCountsInputDto request)
        {
            var response = new JaltaLio.DataAccess.PatientsConfiguration.ConfigurationCountsDto();

            var parameters = new Dictionary<string, object>();
            var sql = "";

            if (request.IncludeSocialHistoryCount)
            {
                sql = @"
                    SELECT COUNT(*) AS Total
                    FROM SocialHistoryDescriptions
                    WHERE SocialHistoryDescriptions.Disabled = 0
                ";

                var row = Client.GetDataRow(sql, parameters);
                // A null row leaves that count at its default rather than throwing.
                if (row != null)
                {
                    response.SocialHistoryCount = Convert.ToInt32(row["Total"]);
                }
            }

            if (request.IncludeFamilyHistoryCount)
            {
                sql = @"
                    SELECT COUNT(*) AS Total
                    FROM FamilyHistoryDescription
                    WHERE FamilyHistoryDescription.Disabled = 0
                ";

                var row = Client.GetDataRow(sql, parameters);
                if (row != null)
                {
                    response.FamilyHistoryCount = Convert.ToInt32(row["Total"]);
                }
            }

            if (request.IncludeMedicalHistoryCount)
            {
                sql = @"
                    SELECT COUNT(*) AS Total
                    FROM Problems
                    WHERE Problems.Disabled = 0
                ";

                var row = Client.GetDataRow(sql, parameters);
                if (row != null)
                {
                    response.MedicalHistoryCount = Convert.ToInt32(row["Total"]);
                }
            }

            if (request.IncludeReferralSourcesCount)
            {
                sql = @"
                    SELECT COUNT(*) AS Total
                    FROM RefSource
                    WHERE RefSource.Disabled = 0
                ";

                var row = Client.GetDataRow(sql, parameters);
                if (row != null)
                {
                    response.ReferralSourcesCount = Convert.ToInt32(row["Total"]);
                }
            }

            return response;
        }

        /// <summary>
        /// Returns one page of social history questions with their enabled responses joined into
        /// one string. It also returns the total record and page counts, which come from a separate
        /// COUNT query over the same filter.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionsDto GetSocialHistoryQuestions(JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionsInputDto request)
        {
            // Defaults when the request leaves a value null: page 1, 50 rows, disabled questions
            // excluded, sorted by the Question alias ascending.
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            bool includeDisabled = request.IncludeDisabled ?? false;
            string sortColumn = getSortColumn(request.SortColumn ?? "Question", "Question");
            string order = getSortOrder(request.Order ?? "ASC");

            // Page 0 is accepted. The offset formula below clamps it, so page 0 and page 1 both
            // start at row 0.
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }

            // Page size must fall in 10..50 inclusive. For example, 9 and 51 are rejected, while
            // 10, 50 and the default 50 pass.
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            // "WHERE 0 = 0" is always true and gives the Replace calls below a WHERE keyword to
            // hook onto. Replacing "WHERE" yields "WHERE ... Disabled = 0 AND 0 = 0", which stays
            // valid SQL.
            string totalRecordsSql = @"
                SELECT COUNT(*) AS Total
                FROM SocialHistoryDescriptions
                WHERE 0 = 0
                ";

            // The LEFT JOIN keeps questions that have no enabled responses. Because the response
            // Disabled test sits in the join condition rather than WHERE, disabled responses
            // simply drop out of the concatenation instead of hiding the question. IFNULL turns
            // the one unmatched null row into '', so such a question gets an empty Responses
            // string; with responses "Never" and "Current" it gets "Never; Current". The trailing
            // Label and Id sort keys break ties, so rows keep one fixed order from page to page.
            string sql = @"
                SELECT SocialHistoryDescriptions.SocialHistoryDescriptionId AS Id, 
                    SocialHistoryDescriptions.Label AS Question, 
                    GROUP_CONCAT( IFNULL(SmokingStatus.Label, '') SEPARATOR  '; ') AS Responses,
                    SocialHistoryDescriptions.Disabled
                FROM SocialHistoryDescriptions
                    LEFT JOIN SmokingStatus ON (
                        SocialHistoryDescriptions.SocialHistoryDescriptionId = SmokingStatus.SocialHistoryDescriptionId && 
                        SmokingStatus.Disabled = 0)
                WHERE 0 = 0                     
                GROUP BY SocialHistoryDescriptions.SocialHistoryDescriptionId
                ORDER BY " + sortColumn + " " + order + ", SocialHistoryDescriptions.Label, SocialHistoryDescriptions.SocialHistoryDescriptionId" + @"
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            // Three cases follow. When disabled rows are included and the sort is not by Disabled,
            // Disabled ASC is put first so enabled rows (0) come before disabled ones. When they
            // are included and the sort is already Disabled, the query is left alone. When they
            // are excluded, both queries get the same Disabled = 0 filter, so the total matches
            // the rows that can be paged.
            if (includeDisabled && sortColumn != "Disabled")
            {
                sql = sql.Replace("ORDER BY", "ORDER BY SocialHistoryDescriptions.Disabled ASC,");
            }
            else
            {
                if (!includeDisabled)
                {
                    sql = sql.Replace("WHERE", "WHERE SocialHistoryDescriptions.Disabled = 0 AND");
                    totalRecordsSql = totalRecordsSql.Replace("WHERE", "WHERE SocialHistoryDescriptions.Disabled = 0 AND");
                }
            }

            // The offset is pageSize * max(page - 1, 0). For example, page 3 with 20 rows gives
            // OFFSET 40, and page 0 or 1 gives OFFSET 0.
            var parameters = new Dictionary<string, object> {
                { "?pageSize", pageSize },
                { "?pageStart", pageSize * Math.Max(page - 1, 0) }
            };

            // The count query runs with the same dictionary even though it has no placeholders of
            // its own.
            var totalItems = Client.GetDataRow(totalRecordsSql, parameters);
            int total = 0;
            if (totalItems != null)
            {
                total = Convert.ToInt32(totalItems["Total"]);
            }

            // TotalPages is a ceiling division. For example, 45 records at 20 per page give (45 +
            // 19) / 20 = 3, and 0 records give 0 pages.
            var response = new JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionsDto
            {
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            var questionRows = Client.GetDataTable(sql, parameters);
            // Select is deferred, so each row becomes a DTO only when the caller enumerates
            // Records. The DataTable has already been fetched by then.
            response.Records = questionRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionDto
                {
                    Id = Convert.ToInt32(r["Id"]),
                    Question = Convert.ToString(r["Question"]),
                    Responses = Convert.ToString(r["Responses"]),
                    Disabled = Convert.ToBoolean(r["Disabled"])
                };
            });

            return response;
        }

        /// <summary>
        /// Only forwards the id. Validation and the not-found error come from
        /// getSocialHistoryQuestion.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryQuestionDto GetSocialHistoryQuestion(JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionInputDto request)
        {
            return getSocialHistoryQuestion(request.Id);
        }

        /// <summary>
        /// The question row is inserted first because each response row needs its new id as the
        /// link. The method then re-reads the question, so the result carries the response ids just
        /// assigned.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryQuestionDto CreateSocialHistoryQuestion(JaltaLio.DataAccess.PatientsConfiguration.CreateSocialHistoryQuestionInputDto request)
        {
            var id = Client.SocialHistoryDescriptions.Insert(request.Question, "", false, request.Disabled);

            foreach (var item in request.Responses)
            {
                Client.SmokingStatus.Insert("", item.Response, false, id);
            }

            return getSocialHistoryQuestion(id);
        }

        /// <summary>
        /// Checks the question id, then checks that every supplied response id belongs to this
        /// question, all before writing. A bad id therefore aborts with a BadRequestException
        /// before any row changes. After that it updates the question, inserts responses without an
        /// id, updates those with one, and finally calls DisableNotIn with every id kept or
        /// created.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryQuestionDto UpdateSocialHistoryQuestion(JaltaLio.DataAccess.PatientsConfiguration.UpdateSocialHistoryQuestionInputDto request)
        {
            int id = request.Id;

            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", "Social History Id must be greater than 0.");
            }

            if (!Client.SocialHistoryDescriptions.ExistsById(id))
            {
                throw new BadRequestException("InvalidId", String.Format("Social History Id {0} does not exists", id));
            }

            // Responses with a null Id are new and take no part in the check, and the hash set
            // collapses duplicate ids. For example, ids [4, 4, null] become {4}.
            var responseIds = request.Responses.Where(r => r.Id.HasValue).Select(r => r.Id.Value).ToImmutableHashSet();

            if (responseIds.Any())
            {
                // GetIdsByIds receives the question id and the requested set, and any requested id
                // missing from its result is reported. For example, sending {3, 9} when only 3 is
                // returned throws "Response Id not found: 9".
                var existingResponsesIds = Client.SmokingStatus.GetIdsByIds(id, responseIds);
                var notFoundResponsesIds = responseIds.Except(existingResponsesIds);
                if (notFoundResponsesIds.Any())
                {
                    throw new BadRequestException("InvalidId", "Response Id not found: " + String.Join(",", notFoundResponsesIds));
                }
            }

            // The first write happens here, after all checks have passed.
            Client.SocialHistoryDescriptions.Update(id, request.Question, request.Disabled);

            var updatedResponsesIds = new List<int>();
            // Each response id ends up in updatedResponsesIds: the existing id for updates, the id
            // returned by InsertNoCache for new rows. Every update passes false as its third
            // argument.
            foreach (var r in request.Responses)
            {
                int responseId = 0;
                if (r.Id.HasValue == false)
                {
                    responseId = Client.SmokingStatus.InsertNoCache(r.Response, false, id);
                }
                else
                {
                    responseId = r.Id.Value;
                    Client.SmokingStatus.UpdateNoCache(responseId, r.Response, false);
                }
                updatedResponsesIds.Add(responseId);
            }

            // Runs last so that ids created in the loop are in the list. For example, with
            // responses [{Id 7}, {no Id}] and an insert returning 12, it receives [7, 12].
            Client.SmokingStatus.DisableNotIn(id, updatedResponsesIds);

            return getSocialHistoryQuestion(id);
        }

        /// <summary>
        /// Shared reader for the get, create and update paths. It rejects ids of 0 or less and ids
        /// with no row, both with BadRequestException, and then maps the description row. The
        /// responses come from GetBySocialHistoryDescriptionId and are materialised with ToList,
        /// unlike the deferred Records of the listings.
        /// </summary>
        private JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryQuestionDto getSocialHistoryQuestion(int id)
        {
            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", "Social History Id must be greater than 0.");
            }

            var row = Client.SocialHistoryDescriptions.GetById(id);

            if (row == null)
            {
                throw new BadRequestException("InvalidId", String.Format("Social History Id {0} does not exist.", id));
            }

            var result = new JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryQuestionDto
            {
                Id = Convert.ToInt32(row["SocialHistoryDescriptionId"]),
                Question = Convert.ToString(row["Label"]),
                Disabled = Convert.ToBoolean(row["Disabled"])
            };

            var responseRows = Client.SmokingStatus.GetBySocialHistoryDescriptionId(id);
            result.Responses = responseRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.SocialHistoryResponseDto
                {
                    Id = Convert.ToInt32(r["SmokingStatusId"]),
                    Response = Convert.ToString(r["Label"])
                };
            }).ToList();

            return result;
        }

        /// <summary>
        /// Pages the family history problems the same way as GetSocialHistoryQuestions, but reads
        /// one table with no join. The SyncToMpn column is exposed as SyncMyJaltaLio.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.GetFamilyHistoryProblemsDto GetFamilyHistoryProblems(JaltaLio.DataAccess.PatientsConfiguration.GetFamilyHistoryProblemsInputDto request)
        {
            // Same defaults as the social history listing, except the default sort is the Problem
            // alias.
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            bool includeDisabled = request.IncludeDisabled ?? false;
            string sortColumn = getSortColumn(request.SortColumn ?? "Problem", "Problem");
            string order = getSortOrder(request.Order ?? "ASC");

            // Page 0 is allowed and maps to the same offset as page 1.
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }

            // Page size must fall in 10..50 inclusive.
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            // The "WHERE 0 = 0" placeholder lets the Disabled filter be added by text replacement
            // below.
            string totalRecordsSql = @"
                SELECT COUNT(*) AS Total
                FROM FamilyHistoryDescription
                WHERE 0 = 0
                ";

            // Sorting ties break on Label and then Id, so rows do not shift between pages.
            string sql = @"
                SELECT FamilyHistoryDescription.FamilyHistoryDescriptionId AS Id, 
                    FamilyHistoryDescription.Label AS Problem, 
                    FamilyHistoryDescription.SyncToMpn,
                    FamilyHistoryDescription.Disabled
                FROM FamilyHistoryDescription
                WHERE 0 = 0                    
                ORDER BY " + sortColumn + " " + order + ", FamilyHistoryDescription.Label, FamilyHistoryDescription.FamilyHistoryDescriptionId" + @"
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            // The same three-way choice as the social history listing: put disabled rows last,
            // leave the query alone when already sorting by Disabled, or filter both queries to
            // Disabled = 0.
            if (includeDisabled && sortColumn != "Disabled")
            {
                sql = sql.Replace("ORDER BY", "ORDER BY FamilyHistoryDescription.Disabled ASC,");
            }
            else
            {
                if (!includeDisabled)
                {
                    sql = sql.Replace("WHERE", "WHERE FamilyHistoryDescription.Disabled = 0 AND");
                    totalRecordsSql = totalRecordsSql.Replace("WHERE", "WHERE FamilyHistoryDescription.Disabled = 0 AND");
                }
            }

            // For example, page 2 at size 10 gives OFFSET 10.
            var parameters = new Dictionary<string, object> {
                { "?pageSize", pageSize },
                { "?pageStart", pageSize * Math.Max(page - 1, 0) }
            };

            var totalItems = Client.GetDataRow(totalRecordsSql, parameters);
            int total = 0;
            if (totalItems != null)
            {
                total = Convert.ToInt32(totalItems["Total"]);
            }

            var response = new JaltaLio.DataAccess.PatientsConfiguration.GetFamilyHistoryProblemsDto
            {
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            var problemRows = Client.GetDataTable(sql, parameters);
            // Deferred Select: each row is converted when Records is enumerated.
            response.Records = problemRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.GetFamilyHistoryProblemDto
                {
                    Id = Convert.ToInt32(r["Id"]),
                    Problem = Convert.ToString(r["Problem"]),
                    SyncMyJaltaLio = Convert.ToBoolean(r["SynctoMpn"]),
                    Disabled = Convert.ToBoolean(r["Disabled"])
                };
            });

            return response;
        }

        /// <summary>
        /// Forwards to getFamilyHistoryProblem, which does the id checks.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.FamilyHistoryProblemDto GetFamilyHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.GetFamilyHistoryProblemInputDto request)
        {
            return getFamilyHistoryProblem(request.Id);
        }

        /// <summary>
        /// Performs no input checks of its own. The new id goes straight into
        /// getFamilyHistoryProblem, so the returned DTO reflects the stored row.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.FamilyHistoryProblemDto CreateFamilyHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.CreateFamilyHistoryProblemInputDto inputDto)
        {
            var id = Client.FamilyHistoryDescription.Insert(inputDto.Problem, inputDto.Disabled, "", inputDto.SyncMyJaltaLio);

            return getFamilyHistoryProblem(id);
        }

        /// <summary>
        /// The id is checked for range and existence before the single Update call, and the stored
        /// row is then read back for the response.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.FamilyHistoryProblemDto UpdateFamilyHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.UpdateFamilyHistoryProblemInputDto request)
        {
            int id = request.Id;

            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", "Family History Problem Id must be greater than 0.");
            }

            if (!Client.FamilyHistoryDescription.ExistsById(id))
            {
                throw new BadRequestException("InvalidId", String.Format("Family History Problem Id {0} does not exist.", id));
            }

            Client.FamilyHistoryDescription.Update(id, request.Problem, request.Disabled, request.SyncMyJaltaLio);

            return getFamilyHistoryProblem(id);
        }

        /// <summary>
        /// Reads one family history problem, throwing BadRequestException for ids of 0 or less or
        /// ids with no row, and maps SyncToMpn to SyncMyJaltaLio.
        /// </summary>
        private JaltaLio.DataAccess.PatientsConfiguration.FamilyHistoryProblemDto getFamilyHistoryProblem(int id)
        {
            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", String.Format("Family History Problem Id {0} must be greater than 0.", id));
            }

            var row = Client.FamilyHistoryDescription.GetById(id);

            if (row == null)
            {
                throw new BadRequestException("InvalidId", String.Format("Family History Problem Id {0} does not exist.", id));
            }

            var result = new JaltaLio.DataAccess.PatientsConfiguration.FamilyHistoryProblemDto
            {
                Id = Convert.ToInt32(row["FamilyHistoryDescriptionId"]),
                Problem = Convert.ToString(row["Label"]),
                SyncMyJaltaLio = Convert.ToBoolean(row["SyncToMpn"]),
                Disabled = Convert.ToBoolean(row["Disabled"])
            };

            return result;
        }


        /// <summary>
        /// Pages the Problems table with the same validation, filtering, sorting and paging rules
        /// as the other listings. The Problem column is selected unaliased, which matches the
        /// default sort column "Problem".
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.GetMedicalHistoryProblemsDto GetMedicalHistoryProblems(JaltaLio.DataAccess.PatientsConfiguration.GetMedicalHistoryProblemsInputDto request)
        {
            // Defaults: page 1, size 50, disabled excluded, ascending by Problem.
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            bool includeDisabled = request.IncludeDisabled ?? false;
            string sortColumn = getSortColumn(request.SortColumn ?? "Problem", "Problem");
            string order = getSortOrder(request.Order ?? "ASC");

            // Page 0 is allowed and reads from offset 0.
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }

            // Page size must fall in 10..50 inclusive.
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            // "WHERE 0 = 0" exists so the Disabled filter can be spliced in by Replace.
            string totalRecordsSql = @"
                SELECT COUNT(*) AS Total
                FROM Problems
                WHERE 0 = 0
                ";

            // Ties break on Problem and then ProblemId to keep the paging order fixed.
            string sql = @"
                SELECT Problems.ProblemId AS Id, 
                    Problems.Problem, 
                    Problems.SyncToMpn,
                    Problems.Disabled
                FROM Problems
                WHERE 0 = 0                    
                ORDER BY " + sortColumn + " " + order + ", Problems.Problem, Problems.ProblemId" + @"
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            // Either put disabled rows after enabled ones, leave the query alone for a Disabled
            // sort, or filter both queries to enabled rows.
            if (includeDisabled && sortColumn != "Disabled")
            {
                sql = sql.Replace("ORDER BY", "ORDER BY Problems.Disabled ASC,");
            }
            else
            {
                if (!includeDisabled)
                {
                    sql = sql.Replace("WHERE", "WHERE Problems.Disabled = 0 AND");
                    totalRecordsSql = totalRecordsSql.Replace("WHERE", "WHERE Problems.Disabled = 0 AND");
                }
            }

            // For example, page 4 at size 25 gives OFFSET 75.
            var parameters = new Dictionary<string, object> {
                { "?pageSize", pageSize },
                { "?pageStart", pageSize * Math.Max(page - 1, 0) }
            };

            var totalItems = Client.GetDataRow(totalRecordsSql, parameters);
            int total = 0;
            if (totalItems != null)
            {
                total = Convert.ToInt32(totalItems["Total"]);
            }

            var response = new JaltaLio.DataAccess.PatientsConfiguration.GetMedicalHistoryProblemsDto
            {
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            var problemRows = Client.GetDataTable(sql, parameters);
            // Deferred Select: each row is converted when Records is enumerated.
            response.Records = problemRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.GetMedicalHistoryProblemDto
                {
                    Id = Convert.ToInt32(r["Id"]),
                    Problem = Convert.ToString(r["Problem"]),
                    SyncMyJaltaLio = Convert.ToBoolean(r["SynctoMpn"]),
                    Disabled = Convert.ToBoolean(r["Disabled"])
                };
            });

            return response;
        }

        /// <summary>
        /// Forwards to getMedicalHistoryProblem for validation and mapping.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.MedicalHistoryProblemDto GetMedicalHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.GetMedicalHistoryProblemInputDto request)
        {
            return getMedicalHistoryProblem(request.Id);
        }

        /// <summary>
        /// Only the problem text, Disabled and SyncMyJaltaLio come from the request; every other
        /// Insert argument is a fixed literal. The created row is then read back by id.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.MedicalHistoryProblemDto CreateMedicalHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.CreateMedicalHistoryProblemInputDto inputDto)
        {
            var id = Client.Problems.Insert(inputDto.Problem, "", "", "", inputDto.Disabled, false, 0, 0, -1, inputDto.SyncMyJaltaLio, 0);

            return getMedicalHistoryProblem(id);
        }

        /// <summary>
        /// Checks the id range and existence before Update, then returns the row as stored.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.MedicalHistoryProblemDto UpdateMedicalHistoryProblem(JaltaLio.DataAccess.PatientsConfiguration.UpdateMedicalHistoryProblemInputDto request)
        {
            int id = request.Id;

            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", String.Format("Medical History Problem Id {0} must be greater than 0.", id));
            }

            if (!Client.Problems.ExistsById(id))
            {
                throw new BadRequestException("InvalidId", String.Format("Medical History Problem Id {0} does not exist.", id));
            }

            Client.Problems.Update(id, request.Problem, request.Disabled, request.SyncMyJaltaLio);

            return getMedicalHistoryProblem(id);
        }

        /// <summary>
        /// Reads one Problems row by id, throwing BadRequestException for ids of 0 or less or ids
        /// with no row.
        /// </summary>
        private JaltaLio.DataAccess.PatientsConfiguration.MedicalHistoryProblemDto getMedicalHistoryProblem(int id)
        {
            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", String.Format("Medical History Problem Id {0} must be greater than 0.", id));
            }

            var row = Client.Problems.GetById(id);

            if (row == null)
            {
                throw new BadRequestException("InvalidId", String.Format("Medical History Problem Id {0} does not exists", id));
            }

            var result = new JaltaLio.DataAccess.PatientsConfiguration.MedicalHistoryProblemDto
            {
                Id = Convert.ToInt32(row["ProblemId"]),
                Problem = Convert.ToString(row["Problem"]),
                SyncMyJaltaLio = Convert.ToBoolean(row["SyncToMpn"]),
                Disabled = Convert.ToBoolean(row["Disabled"])
            };

            return result;
        }


        /// <summary>
        /// Pages the referral sources. Each row's numeric RefSourceType becomes a label in SQL, so
        /// sorting by the Type alias orders by label text rather than by number.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.GetReferralSourcesDto GetReferralSources(JaltaLio.DataAccess.PatientsConfiguration.GetReferralSourcesInputDto request)
        {
            // Defaults: page 1, size 50, disabled excluded, ascending by the Source alias.
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 50;
            bool includeDisabled = request.IncludeDisabled ?? false;
            string sortColumn = getSortColumn(request.SortColumn ?? "Source", "Source");
            string order = getSortOrder(request.Order ?? "ASC");

            // Page 0 is allowed and maps to offset 0.
            if (page < 0)
            {
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }

            // Page size must fall in 10..50 inclusive.
            if (pageSize < 10)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            if (pageSize > 50)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 10 and 50");
            }

            // The always-true placeholder gives the Replace calls a WHERE keyword to extend.
            string totalRecordsSql = @"
                SELECT COUNT(*) AS Total
                FROM RefSource
                WHERE 0 = 0
                ";

            // The CASE gives the same labels as getReferralSourceType, so the list and
            // single-record views agree. A type value outside 0..5 yields NULL here. Ties break on
            // Label, Type and then Id.
            string sql = @"
                SELECT 
                    RefSource.RefSourceId AS Id, 
                    RefSource.Label AS Source,
                        CASE RefSource.RefSourceType
                            WHEN 0 THEN 'Free Text'
                            WHEN 1 THEN 'Patient'
                            WHEN 2 THEN 'Other Provider'
                            WHEN 3 THEN 'Insurance'
                            WHEN 4 THEN 'Item List / Free Text'
                            WHEN 5 THEN 'Item List Only'
                        END AS Type,
                    RefSource.Disabled
                FROM RefSource
                WHERE 0 = 0                    
                ORDER BY " + sortColumn + " " + order + ", RefSource.Label, Type, RefSource.RefSourceId" + @"
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            // Either put disabled sources after enabled ones, leave the query alone for a Disabled
            // sort, or filter both queries to enabled rows.
            if (includeDisabled && sortColumn != "Disabled")
            {
                sql = sql.Replace("ORDER BY", "ORDER BY RefSource.Disabled ASC,");
            }
            else
            {
                if (!includeDisabled)
                {
                    sql = sql.Replace("WHERE", "WHERE RefSource.Disabled = 0 AND");
                    totalRecordsSql = totalRecordsSql.Replace("WHERE", "WHERE RefSource.Disabled = 0 AND");
                }
            }

            // For example, page 2 at size 50 gives OFFSET 50.
            var parameters = new Dictionary<string, object> {
                { "?pageSize", pageSize },
                { "?pageStart", pageSize * Math.Max(page - 1, 0) }
            };

            var totalItems = Client.GetDataRow(totalRecordsSql, parameters);
            int total = 0;
            if (totalItems != null)
            {
                total = Convert.ToInt32(totalItems["Total"]);
            }

            var response = new JaltaLio.DataAccess.PatientsConfiguration.GetReferralSourcesDto
            {
                Page = page,
                PageSize = pageSize,
                TotalPages = (total + pageSize - 1) / pageSize,
                TotalRecords = total
            };

            var sourceRows = Client.GetDataTable(sql, parameters);
            // Deferred Select. Convert.ToString turns a NULL Type into an empty string.
            response.Records = sourceRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.GetReferralSourceDto()
                {
                    Id = Convert.ToInt32(r["Id"]),
                    Source = Convert.ToString(r["Source"]),
                    Type = Convert.ToString(r["Type"]),
                    Disabled = Convert.ToBoolean(r["Disabled"])
                };
            });

            return response;
        }

        /// <summary>
        /// Forwards to getReferralSource for validation and mapping.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceDto GetReferralSource(JaltaLio.DataAccess.PatientsConfiguration.GetReferralSourceInputDto request)
        {
            return getReferralSource(request.Id);
        }

        /// <summary>
        /// Inserts the source and then one item per request item, whatever TypeId is.
        /// getReferralSource returns items only for the ItemListOnly type, so for other types the
        /// response has Items null.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceDto CreateReferralSource(JaltaLio.DataAccess.PatientsConfiguration.CreateReferralSourceInputDto request)
        {
            int id = Client.RefSource.Insert(request.Source, "", request.TypeId, request.Disabled);

            foreach (var item in request.Items)
            {
                Client.RefSourceItems.InsertNoCache(id, item.Item, 0, false, 0, "");
            }

            return getReferralSource(id);
        }

        /// <summary>
        /// Checks the source id and every supplied item id before writing. It then updates the
        /// source, and only when TypeId is 5 does it insert new items, update existing ones and
        /// call DisableNotIn.
        /// </summary>
        public JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceDto UpdateReferralSource(JaltaLio.DataAccess.PatientsConfiguration.UpdateReferralSourceInputDto request)
        {
            int id = request.Id;

            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", "Referral Source Id must be greater than 0.");
            }

            if (!Client.RefSource.ExistsById(id))
            {
                throw new BadRequestException("InvalidId", String.Format("Referral Source Id {0} does not exists", id));
            }

            // Item ids are checked against this source even when TypeId is not 5 and the items
            // will not be written. Null ids mark new items, and the set drops duplicates.
            var itemIds = request.Items.Where(r => r.Id.HasValue).Select(r => r.Id.Value).ToImmutableHashSet();

            if (itemIds.Any())
            {
                // Any requested id missing from what GetIdsByIds returns is listed. For example,
                // sending {2, 8} with only 2 returned throws "Referral Source Item Id not found:
                // 8".
                var existingItemsIds = Client.RefSourceItems.GetIdsByIds(id, itemIds);
                var notFoundItemsIds = itemIds.Except(existingItemsIds);
                if (notFoundItemsIds.Any())
                {
                    throw new BadRequestException("InvalidId", "Referral Source Item Id not found: " + String.Join(",", notFoundItemsIds));
                }
            }

            // The first write happens here, after all checks.
            Client.RefSource.Update(id, request.Source, request.TypeId, request.Disabled);

            if (request.TypeId == 5)
            {
                // Only on type "Item List Only" we can update the list of valid items
                var updatedItemIds = new List<int>();
                // Each item id, existing or newly returned by InsertNoCache, is collected for
                // DisableNotIn. For example, [{Id 5}, {no Id}] with a new id of 11 gives [5, 11].
                foreach (var item in request.Items)
                {
                    int refSourceItemId = 0;
                    if (item.Id.HasValue == false)
                    {
                        refSourceItemId = Client.RefSourceItems.InsertNoCache(id, item.Item, 0, false, 0, "");
                    }
                    else
                    {
                        refSourceItemId = item.Id.Value;
                        Client.RefSourceItems.UpdateNoCache(refSourceItemId, item.Item, false);
                    }
                    updatedItemIds.Add(refSourceItemId);
                }

                // Runs after the loop so that the newly inserted ids are included.
                Client.RefSourceItems.DisableNotIn(id, updatedItemIds);
            }

            // request.Id is the same value as id, checked above.
            return getReferralSource(request.Id);
        }

        /// <summary>
        /// Reads one referral source. It throws BadRequestException for ids of 0 or less or ids
        /// with no row, and loads items only when the stored type is ItemListOnly; otherwise Items
        /// stays null.
        /// </summary>
        private JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceDto getReferralSource(int id)
        {
            if (id <= 0)
            {
                throw new BadRequestException("InvalidId", String.Format("Referral Source Id {0} must be greater than 0.", id));
            }

            var row = Client.RefSource.GetById(id);

            if (row == null)
            {
                throw new BadRequestException("InvalidId", String.Format("Referral Source Id {0} does not exist.", id));
            }

            IEnumerable<JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceItemDto> items = null;

            // The stored type, not the request, decides whether items are loaded and which label
            // is returned.
            var referralSourceType = Convert.ToInt32(row["RefSourceType"]);

            if (referralSourceType == (int)ReferralSourceType.ItemListOnly)
            {
                items = getReferralSourceItems(id);
            }

            var result = new JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceDto
            {
                Id = Convert.ToInt32(row["RefSourceId"]),
                Source = Convert.ToString(row["Label"]),
                Type = getReferralSourceType(referralSourceType),
                Items = items,
                Disabled = Convert.ToBoolean(row["Disabled"])
            };

            return result;
        }

        /// <summary>
        /// Returns only enabled items of one source, ordered by OrderNum and then by id for ties.
        /// The Select is deferred, so items are converted when the caller enumerates them.
        /// </summary>
        private IEnumerable<JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceItemDto> getReferralSourceItems(int id)
        {
            string sql = "SELECT RefSourceItemId AS Id, ItemName FROM RefSourceItems WHERE Disabled = 0 AND RefSourceId = ?RefSourceId ORDER BY OrderNum, RefSourceItemId";
            var parameters = new Dictionary<string, object>
            {
                { "?RefSourceId", id }
            };

            var itemRows = Client.GetDataTable(sql, parameters);
            var items = itemRows.AsEnumerable().Select(r =>
            {
                return new JaltaLio.DataAccess.PatientsConfiguration.ReferralSourceItemDto
                {
                    Id = Convert.ToInt32(r["Id"]),
                    Item = Convert.ToString(r["ItemName"])
                };
            });

            return items;
        }

        /// <summary>
        /// Turns a stored type number into the same label the list query's CASE produces. A value
        /// matching no case falls through the switch and returns "".
        /// </summary>
        private string getReferralSourceType(int referralSourceType)
        {
            var type = (ReferralSourceType)referralSourceType;

            var result = "";

            switch (type)
            {
                case ReferralSourceType.FreeText:
                    result = "Free Text";
                    break;
                case ReferralSourceType.Patient:
                    result = "Patient";
                    break;
                case ReferralSourceType.OtherProvider:
                    result = "Other Provider";
                    break;
                case ReferralSourceType.Insurance:
                    result = "Insurance";
                    break;
                case ReferralSourceType.ItemListOrFreeText:
                    result = "Item List / Free Text";
                    break;
                case ReferralSourceType.ItemListOnly:
                    result = "Item List Only";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Because the column is spliced straight into ORDER BY text, only a bare identifier or a
        /// single table-qualified one is accepted. For example, "Question" and "RefSource.Label"
        /// pass, while "Label DESC", "a,b" or "1" fall back to defaultColumn. The column itself is
        /// not checked against the query's columns.
        /// </summary>
        private string getSortColumn(string sortColumn, string defaultColumn)
        {
            if (Regex.IsMatch(sortColumn, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
            {
                return sortColumn;
            }

            return defaultColumn;
        }

        /// <summary>
        /// Matches "DESC" in any case. For example, "desc" gives "DESC", while "ASC", "down" or ""
        /// give "ASC".
        /// </summary>
        private string getSortOrder(string order)
        {
            return String.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        }
    }
}
