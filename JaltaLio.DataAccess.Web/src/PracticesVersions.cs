/*
 * Declares an IPracticesVersions implementation that adds no members beyond those DataAccessObject
 * provides.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class PracticesVersions: DataAccessObject, IPracticesVersions
	{
	} // class
} // namespace
