/*
 * Adds a per-instance lookup from singular product-form words to their plural spellings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	public partial class FullscriptEvents : DataAccessObject, IFullscriptEvents
	{
		/// <summary>
		/// Keys use the default case-sensitive comparer, so "Capsule" has no entry; gel, liquid and
		/// powder map to themselves.
		/// </summary>
		Dictionary<string, string> pluralFormats = new Dictionary<string, string>
			{
				{"capsule", "capsules"},
				{"chewable", "chewables"},
				{"gel", "gel"},
				{"liquid", "liquid"},
				{"lozenge", "lozenges"},
				{"packet", "packets"},
				{"pellet", "pellets"},
				{"drop", "drops"},
				{"powder", "powder"},
				{"strip", "strips"},
				{"suppository", "suppositories"},
				{"tablet", "tablets"}
			};

	/// <summary>
	/// Only runs the base constructor.
	/// </summary>
	public FullscriptEvents() : base() { }


	}
}
