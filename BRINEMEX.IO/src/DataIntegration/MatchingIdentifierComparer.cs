/*
 * Decides whether two identifiers refer to the same item by comparing their keyword, enum and
 * group parts, which are all read through IDT.GetVal and converted to nullable integers; the
 * version part is never read. When both keywords are null, the ID strings decide instead. Hash
 * codes follow the same rule, and structure items are compared and hashed through their ID
 * identifiers.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.IO.DataIntegration
{
	/// <summary>
	/// Provides an equality comparer that processes an identifier's group and keyword values, but ignores versions.
	/// </summary>
	public sealed class MatchingIdentifierComparer : EqualityComparer<Identifier>, IEqualityComparer<IStructureItem>
	{
		public static int? GetIdentifierPart(Identifier ident, PartKey key) => IDT.GetVal(ident, key).ConvertToInteger();
		public static int? GetGroup(Identifier ident) => GetIdentifierPart(ident, PartKey.Group);
		public static int? GetKeyword(Identifier ident) => GetIdentifierPart(ident, PartKey.Keyword);
		/// <summary>
		/// When the keyword is null, result is set to 0 and false is returned, so callers must
		/// check the return value before trusting a 0.
		/// </summary>
		public static bool TryGetKeyword(Identifier ident, out int result)
		{
			int? k = GetKeyword(ident);
			result = k.GetValueOrDefault();
			return k.HasValue;
		}

		public static int? GetEnum(Identifier ident) => GetIdentifierPart(ident, PartKey.Enum);
		public static string GetID(Identifier ident) => IDT.GetVal(ident, PartKey.ID).ConvertToString();

		public static bool AreEqual(Identifier x, Identifier y)
		{
			// skip itself
			if (ReferenceEquals(x, y) || ReferenceEquals(x, null) && ReferenceEquals(y, null)) return true;
			// just in case
			if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;

			// knowing that neither x not y are null
			// (version is typically not applicable)
			int? xword = GetKeyword(x);
			int? yword = GetKeyword(y);
			// Two null parts compare equal under int? equality, so identifiers that both lack an
			// enum still match on it. Example: keywords 5 and 5, groups 2 and 2 match without
			// looking at ID; with both keywords null, IDs "a" and "A" differ under ordinal
			// comparison.
			return xword == yword &&
				GetEnum(x) == GetEnum(y) &&
				GetGroup(x) == GetGroup(y) &&
				(xword.HasValue || StringComparer.Ordinal.Equals(GetID(x), GetID(y)));
		}

		/// <inheritdoc />
		public override bool Equals(Identifier x, Identifier y) => AreEqual(x, y);

		/// <inheritdoc />
		public override int GetHashCode(Identifier obj)
		{
			// Equal identifiers share a keyword, or share an ID when the keyword is null, so they
			// get the same hash; enum and group are left out, which only adds collisions. A null
			// ID hashes to 0.
			int? key = GetKeyword(obj);
			return key.HasValue ?
				key.GetValueOrDefault() :
				GetID(obj)?.GetHashCode() ?? 0;
		}

		/// <inheritdoc />
		public bool Equals(IStructureItem x, IStructureItem y) => Equals(x?.ID, y?.ID);
		/// <inheritdoc />
		public int GetHashCode(IStructureItem obj) => GetHashCode(obj?.ID);
	}
}
