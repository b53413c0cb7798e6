using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Declares two GetHelpUrl overloads, one with no arguments and one taking an int id.
	/// </summary>
	public interface ISettings : IDataAccessObject
	{
        string GetHelpUrl();
        string GetHelpUrl(int id);
	}
}
