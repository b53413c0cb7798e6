/*
 * Declares role writes that carry tracing attributes naming the current role id.
 */
using JaltaLio.DataAccess;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	public interface IRoles : IDataAccessObject ,IDataAccessCacheObject
	{
		/// <summary>
		/// Marks Insert with TracingParameterSet for CurrentRoleId; unlike Update and Delete, no
		/// parameter name is given.
		/// </summary>
		[ TracingParameterSet( TracingParameter.CurrentRoleId ) ]
		int Insert(string strRoleName);

        /// <summary>
        /// The string repeats this method's own parameter name with its exact case, so a rename of
        /// the parameter needs the string changed as well.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentRoleId, "nRoleId")]
		void Update(int nRoleId, string strName, string strDescription);
        
        /// <summary>
        /// Here the string is "nRoleID" with a capital D, which matches this method's parameter and
        /// not Update's.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentRoleId, "nRoleID")]
		void Delete(int nRoleID);
	}
}
