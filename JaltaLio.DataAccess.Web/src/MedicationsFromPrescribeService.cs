/*
 * Declares the type with no members of its own beyond what DataAccessObject provides.
 */
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MedicationsFromPrescribeService : DataAccessObject, IMedicationsFromPrescribeService
    {

    }
}
