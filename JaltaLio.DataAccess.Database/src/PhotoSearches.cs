/*
 * Saves photo search definitions in PhotoSearches and soft-deletes them, and both operations are
 * tied to the logged-in user. Insert stores one search: the Before, After, BeforeAfter, Medical,
 * Office, Internet, Female and Male flags, string range bounds, Race, eight tags and eight integer
 * operators. It takes UserId from Client.LoggedUserId, not from a parameter. Delete writes that
 * same user into DeletedUserId. Both writes then refresh the "PhotoSearches" cache entries, and
 * Get loads the table by that name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PhotoSearches : DataAccessObject, IPhotoSearches
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PhotoSearches");
        }
        /// <summary>
        /// In the SQL, the columns Before and After are quoted with backticks so that they are read
        /// as identifiers, while their placeholders keep the plain names ?Before and ?After. Range
        /// bounds such as AgeFrom and BmiTo arrive as strings and are passed on unchanged. No
        /// numeric check and no from-to order check happens here, so an empty string is stored as
        /// given.
        /// </summary>
        public int Insert(string Name, bool Before, bool After, bool BeforeAfter,
            bool Medical, bool Office, bool Internet,
            string AgeFrom, string AgeTo, string HeightFrom, string HeightTo,
            string WeightFrom, string WeightTo, string BmiFrom, string BmiTo,
            string BsaFrom, string BsaTo, string BodyFatFrom, string BodyFatTo,
            bool Female, bool Male, string Race, string Tag1, string Tag2,
            string Tag3, string Tag4, string Tag5, string Tag6,
            string Tag7, string Tag8, int Operator1, int Operator2, int Operator3,
            int Operator4, int Operator5, int Operator6, int Operator7,
            int Operator8)
        {
            const string cQuery =
                "INSERT INTO PhotoSearches (UserId, " +
                "Name, `Before`, `After`, BeforeAfter, Medical, Office, Internet, " +
                "AgeFrom, AgeTo, HeightFrom, HeightTo, WeightFrom, WeightTo, BmiFrom, BmiTo, " +
                "BsaFrom, BsaTo, BodyFatFrom, BodyFatTo, Female, Male, Race, " +
                "Tag1, Tag2, Tag3, Tag4, Tag5, Tag6, Tag7, Tag8, " +
                "Operator1, Operator2, Operator3, Operator4, Operator5, Operator6, Operator7, Operator8) " +
                "VALUES (?UserId, " +
                "?Name, ?Before, ?After, ?BeforeAfter, ?Medical, ?Office, ?Internet, " +
                "?AgeFrom, ?AgeTo, ?HeightFrom, ?HeightTo, ?WeightFrom, ?WeightTo, ?BmiFrom, ?BmiTo, " +
                "?BsaFrom, ?BsaTo, ?BodyFatFrom, ?BodyFatTo, ?Female, ?Male, ?Race, " +
                "?Tag1, ?Tag2, ?Tag3, ?Tag4, ?Tag5, ?Tag6, ?Tag7, ?Tag8, " +
                "?Operator1, ?Operator2, ?Operator3, ?Operator4, ?Operator5, ?Operator6, ?Operator7, ?Operator8)";
            // Holds 39 entries, one for each placeholder in cQuery: 38 from the parameters plus
            // ?UserId. A column added to the INSERT needs a matching key here.
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?Name", Name },
                { "?Before", Before },
                { "?After", After },
                { "?BeforeAfter", BeforeAfter },
                { "?Medical", Medical },
                { "?Office", Office },
                { "?Internet", Internet },
                { "?AgeFrom", AgeFrom },
                { "?AgeTo", AgeTo },
                { "?HeightFrom", HeightFrom },
                { "?HeightTo", HeightTo },
                { "?WeightFrom", WeightFrom },
                { "?WeightTo", WeightTo },
                { "?BmiFrom", BmiFrom },
                { "?BmiTo", BmiTo },
                { "?BsaFrom", BsaFrom },
                { "?BsaTo", BsaTo },
                { "?BodyFatFrom", BodyFatFrom },
                { "?BodyFatTo", BodyFatTo },
                { "?Female", Female },
                { "?Male", Male },
                { "?Race", Race },
                { "?Tag1", Tag1 },
                { "?Tag2", Tag2 },
                { "?Tag3", Tag3 },
                { "?Tag4", Tag4 },
                { "?Tag5", Tag5 },
                { "?Tag6", Tag6 },
                { "?Tag7", Tag7 },
                { "?Tag8", Tag8 },
                { "?Operator1", Operator1 },
                { "?Operator2", Operator2 },
                { "?Operator3", Operator3 },
                { "?Operator4", Operator4 },
                { "?Operator5", Operator5 },
                { "?Operator6", Operator6 },
                { "?Operator7", Operator7 },
                { "?Operator8", Operator8 },
                { "?UserId", Client.LoggedUserId }
            };

            // The caches are refreshed only after Execute returns; if it throws, both caches stay
            // as they were.
            int nResult = Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("PhotoSearches");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("PhotoSearches");
            return nResult;
        }
        /// <summary>
        /// Marks the search as deleted and keeps the row: DeletedUserId is set to
        /// Client.LoggedUserId to record who deleted it. The WHERE clause matches on PhotoSearchId
        /// alone.
        /// </summary>
        public void Delete(int nPhotoSearchId)
        {
            const string cQuery = "UPDATE PhotoSearches SET DeletedUserId=?DeletedUserId WHERE PhotoSearchId=?PhotoSearchId";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?DeletedUserId", Client.LoggedUserId },
                { "?PhotoSearchId", nPhotoSearchId }
            };

            Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("PhotoSearches");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("PhotoSearches");
        }
    }
}
