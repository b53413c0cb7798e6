/*
 * Handles cached country data with insert, update and delete. Insert carries TracingParameterSet
 * for the id it returns. Update and Delete bind their tracing attribute to nCountryId by a string,
 * so that string must change along with any rename.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface ICountries : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.CurrentCountrieId)]
        int Insert(string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled);

        [TracingParameterReplace(TracingParameter.CurrentCountrieId, "nCountryId")]
        void Update(int nCountryId, string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled);

        [TracingParameterReplace(TracingParameter.CurrentCountrieId, "nCountryId")]
        void Delete(int nCountryId);

    }
}
