/*
 * All four types here declare no properties, so their instances carry no data.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.RXIntegration
{
	public class SearchPatientsResponse
	{
	}

	public class RetrievePatientsResponse
	{
	}

	public class Provider
	{
	}

	public class CreateDocumentRequest
	{
	}
}
