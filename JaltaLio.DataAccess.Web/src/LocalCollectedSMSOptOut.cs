/*
 * Declares an empty data-access class that adds no members to its inherited base.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class TextPageUnsuscribed : DataAccessObject, ITextPageUnsuscribed
	{
	}
}
