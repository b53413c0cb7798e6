using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Declares no properties, so an instance carries no data beyond its type.
	/// </summary>
	public class PatientRecordPharmacy
	{
	}
}
