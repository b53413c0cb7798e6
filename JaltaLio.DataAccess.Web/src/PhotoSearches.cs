/*
 * Saves and removes stored photo search definitions through Client. Get reads the set named
 * "PhotoSearches". Insert sends every search criterion in one POST and returns the int from
 * Execute, while Delete sends only the id with DELETE. Both writes clear the cache entry under
 * that same name afterwards, and this class offers no update method.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PhotoSearches : DataAccessObject, IPhotoSearches
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PhotoSearches");
        }
        /// <summary>
        /// Insert takes thirty-eight arguments: seven leading booleans, six From/To pairs, two sex
        /// flags, a race string, eight tag strings and eight int operators. The From/To bounds stay
        /// strings, so empty or non-numeric values are passed on unparsed.
        /// </summary>
        public int Insert(string Name, bool Before, bool After, bool BeforeAfter, bool Medical, bool Office, bool Internet, string AgeFrom, string AgeTo, string HeightFrom, string HeightTo, string WeightFrom, string WeightTo, string BmiFrom, string BmiTo, string BsaFrom, string BsaTo, string BodyFatFrom, string BodyFatTo, bool Female, bool Male, string Race, string Tag1, string Tag2, string Tag3, string Tag4, string Tag5, string Tag6, string Tag7, string Tag8, int Operator1, int Operator2, int Operator3, int Operator4, int Operator5, int Operator6, int Operator7, int Operator8)
        {
            // Unlike most keys in the neighbouring accessors, these carry no type prefix. Each key
            // matches its parameter name exactly, and the dictionary is handed to Execute without
            // change.
            var param = new Dictionary<string, object> 
                    { 
                        { "Name", Name }, 
                        { "Before", Before }, 
                        { "After", After }, 
                        { "BeforeAfter", BeforeAfter }, 
                        { "Medical", Medical }, 
                        { "Office", Office }, 
                        { "Internet", Internet }, 
                        { "AgeFrom", AgeFrom }, 
                        { "AgeTo", AgeTo }, 
                        { "HeightFrom", HeightFrom }, 
                        { "HeightTo", HeightTo }, 
                        { "WeightFrom", WeightFrom }, 
                        { "WeightTo", WeightTo }, 
                        { "BmiFrom", BmiFrom }, 
                        { "BmiTo", BmiTo }, 
                        { "BsaFrom", BsaFrom }, 
                        { "BsaTo", BsaTo }, 
                        { "BodyFatFrom", BodyFatFrom }, 
                        { "BodyFatTo", BodyFatTo }, 
                        { "Female", Female }, 
                        { "Male", Male }, 
                        { "Race", Race }, 
                        { "Tag1", Tag1 }, 
                        { "Tag2", Tag2 }, 
                        { "Tag3", Tag3 }, 
                        { "Tag4", Tag4 }, 
                        { "Tag5", Tag5 }, 
                        { "Tag6", Tag6 }, 
                        { "Tag7", Tag7 }, 
                        { "Tag8", Tag8 }, 
                        { "Operator1", Operator1 }, 
                        { "Operator2", Operator2 }, 
                        { "Operator3", Operator3 }, 
                        { "Operator4", Operator4 }, 
                        { "Operator5", Operator5 }, 
                        { "Operator6", Operator6 }, 
                        { "Operator7", Operator7 }, 
                        { "Operator8", Operator8 }, 
                    };
            var result = Client.Execute<int>("PhotoSearches", "POST", param);
            Client.CacheClient?.ClearCache("PhotoSearches");
            return result;
        }

        public void Delete(int nPhotoSearchId)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPhotoSearchId", nPhotoSearchId }, 
                    };
            // Delete carries the id in the dictionary rather than in the route, and the cache is
            // cleared only if Execute returns.
            Client.Execute("PhotoSearches", "DELETE", param);
            Client.CacheClient?.ClearCache("PhotoSearches");
        }
    }
}
