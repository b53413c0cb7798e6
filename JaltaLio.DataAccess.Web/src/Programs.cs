/*
 * Data access type for IPrograms with no members beyond an empty constructor.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class Programs: DataAccessObject, IPrograms {
        public Programs()
        {
        }
    }
}
