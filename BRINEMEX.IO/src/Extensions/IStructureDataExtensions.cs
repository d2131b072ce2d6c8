/*
 * Reports whether any structure item's keyword ID is among the given IDs. The ID is read from
 * Field1 of the item's GetID through IDT.GetVal and converted to an integer. Null or empty inputs,
 * or no match, give false.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.IO.Extensions
{
	public static class IStructureDataExtensions
	{
		public static bool ContainsAnyListedKeywords(this IEnumerable<IStructureData> source, params int[] keywordIDs)
		{
			if (source != null && keywordIDs != null && keywordIDs.Length != 0)
			{
				foreach (IStructureData d in source)
				{
					int? keywordID = Conversion.ConvertToInteger(IDT.GetVal(d.GetID, PartKey.Field1));
					if (keywordID.HasValue && keywordIDs.Contains(keywordID.Value))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
