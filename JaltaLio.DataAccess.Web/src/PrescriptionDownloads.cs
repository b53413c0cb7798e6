/*
 * Declares an IPrescriptionDownloads implementation with no members beyond what DataAccessObject
 * provides.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class PrescriptionDownloads: DataAccessObject, IPrescriptionDownloads
	{
	} // class
} // namespace
