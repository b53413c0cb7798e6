/*
 * Declares one zip-code lookup that returns a DataSet for a list view.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IZipCodeValidator : IDataAccessObject
	{
        #region "methods"

        DataSet GetForListView(String zipCode);
        #endregion
    }
}
