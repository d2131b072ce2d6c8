/*
 * Searches trees of IStructureData. One method flattens a tree depth-first; the others find nodes
 * by a parsed identifier path or by an Id part. All searches are lazy iterators, so nothing is
 * walked until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace Modules.T1.Conversions.AFR.Tools
{
	internal static class StructureDataHelper
	{
		public static bool TryParsePath(string path, out IdentifierPath result)
		{
			result = null;

			if (!string.IsNullOrEmpty(path))
			{
				// Parse failures are swallowed, so a malformed path simply returns false.
				try { result = IDT.ParsePath(path); }
				catch (System.Exception) { }
			}

			return result != null;
		}

		public static IEnumerable<IStructureData> EnumerateStructure(IEnumerable<IStructureData> allStructure)
		{
			foreach (var current in allStructure)
			{
				// Each node comes before its descendants (pre-order), and siblings keep their
				// original order.
				yield return current;

				foreach (var item in EnumerateStructure(current.GetChildren))
					yield return item;
			}
		}

		public static IEnumerable<IStructureData> LocateStructure(IEnumerable<IStructureData> allStructure, IdentifierPath path)
		{
			return LocateStructure(allStructure, path.GetPath);
		}

		static IEnumerable<IStructureData> LocateStructure(IEnumerable<IStructureData> allStructure, IEnumerable<Identifier> identifiers)
		{
			// An empty path yields nothing; each level consumes one identifier and descends only
			// into children of matching nodes.
			if (identifiers.Any())
			{
				var current = identifiers.First();
				var remainder = identifiers.Skip(1);

				foreach (var iter in allStructure)
				{
					if (iter.GetID.CompareParts(current))  // Match occurred so possibly step into structure
					{
						if (remainder.Any())
						{
							foreach (var item in LocateStructure(iter.GetChildren, remainder))
								yield return item;
						}
						else
						{
							// Every match at the final level is returned, so sibling nodes with
							// equal identifiers all appear.
							yield return iter;
						}
					}
				}
			}
		}

		public static IEnumerable<IStructureData> LocateStructureByID(IEnumerable<IStructureData> allStructure, string id)
		{
			if (!string.IsNullOrEmpty(id))
			{
				foreach (var iter in allStructure)
				{
					// A matching node is returned without searching its children, so nested nodes
					// with the same Id below a match are not found.
					if (iter.GetID.CompareIdentPart(PartKey.Id, id))
					{
						yield return iter;
					}
					else
					{
						foreach (var item in LocateStructureByID(iter.GetChildren, id))
							yield return item;
					}
				}
			}
		}
	}
}
