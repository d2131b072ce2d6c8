using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;

namespace BRINEMEX.IO.Extensions
{
	public static class ITaxDataItemExtensions
	{
		/// <summary>
		/// Converts the strings to decimals and sums them
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public static decimal? SumAsDecimals(this IEnumerable<string> source)
		{
			if (source == null)
			{
				return null;
			}
			// Items that fail conversion add nothing to the sum, so an empty sequence gives 0, not
			// null.
			return source.Select(x => Conversion.ConvertToDecimal(x)).Sum();
		}

		/// <summary>
		/// Converts the strings to decimals and sums them
		/// </summary>
		/// <param name="source"></param>
		/// <param name="selector">A function to test each converted decimal value for a condition.</param>
		/// <returns></returns>
		public static decimal? SumAsDecimals(this IEnumerable<string> source, Func<decimal?, bool> selector)
		{
			if (source == null)
			{
				return null;
			}
			// The selector also sees failed conversions as null, so it can drop them or keep them.
			return source.Select(x => Conversion.ConvertToDecimal(x)).Where(selector).Sum();
		}

		public static decimal? GetDecimal(this IKeywordData source, byte fieldID)
		{
			return Conversion.ConvertToDecimal(GetValue(source, fieldID));
		}

		/// <summary>
		/// Only Field1 and Field2 are mapped; any other field ID gives null.
		/// </summary>
		public static string GetValue(this IKeywordData source, byte fieldID)
		{
			string retValue = null;
			if (source != null)
			{
				switch (fieldID)
				{
					case (byte)PartKey.Field1:    retValue = source.Field1; break;
					case (byte)PartKey.Field2:    retValue = source.Field2; break;
					default: break;
				}
			}
			return retValue;
		}

		/// <summary>
		/// Finds A Keyword based on the selector argument
		/// </summary>
		/// <param name="source"></param>
		/// <param name="selector"></param>
		/// <returns></returns>
		public static IEnumerable<IKeywordData> ExtractAllKeywords(this TaxDataBuilder source, Func<IKeywordData, bool> selector)
        {
            List<IKeywordData> children = new List<IKeywordData>();
            // A null builder gives an empty list instead of throwing.
            children.AddRange(source?.ExtractAllChildren(selector) ?? Enumerable.Empty<IKeywordData>());
            return children;
		}

		/// <summary>
		/// Finds A Keyword on a collection of a tax data item.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="keywordID"></param>
		/// <returns></returns>
		public static IEnumerable<IKeywordData> ExtractAllKeywords(this TaxDataBuilder source, int keywordID)
        {
            List<IKeywordData> children = new List<IKeywordData>();
            children.AddRange(source?.ExtractAllChildren<IKeywordData>(x => x.KeywordID == keywordID) ?? Enumerable.Empty<IKeywordData>());
            return children;
		}
		/// <summary>
		/// Finds A Keyword on a collection of a tax data item.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="keywordID"></param>
		/// <param name="findEnum"></param>
		/// <param name="enumValues"></param>
		/// <returns></returns>
		public static IEnumerable<IKeywordData> ExtractAllKeywords(this TaxDataBuilder source, int keywordID, Func<IKeywordData, string> findEnum, params string[] enumValues)
        {
            List<IKeywordData> children = new List<IKeywordData>();
            // The enum test runs only on keywords that already match the ID, so findEnum need not
            // handle other keywords.
            children.AddRange(source?.ExtractAllChildren<IKeywordData>(x => x.KeywordID == keywordID && enumValues.Contains(findEnum(x))) ?? Enumerable.Empty<IKeywordData>());
            return children;
		}

		/// <summary>
		/// Finds A Keyword on a collection of a tax data item.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="keywordID"></param>
		/// <returns></returns>
		public static IKeywordData ExtractKeywordFirstOrDefault(this TaxDataBuilder source, int keywordID)
		{
			if (source == null)
			{
				return null;
			}
			return source.ExtractChildFirstOrDefault<IKeywordData>(k => k.KeywordID == keywordID);
		}

		/// <summary>
		/// Finds A Keyword on a collection of a tax data item.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="keywordID"></param>
		/// <param name="findEnum"></param>
		/// <param name="enumValues"></param>
		/// <returns></returns>
		public static IKeywordData ExtractKeywordFirstOrDefault(this TaxDataBuilder source, int keywordID, Func<IKeywordData, string> findEnum, params string[] enumValues)
		{
			if (source == null)
			{
				return null;
			}
			return source.ExtractChildFirstOrDefault<IKeywordData>(k => k.KeywordID == keywordID && enumValues.Contains(findEnum(k)));
		}

		public static bool ContainsKeyword(this IGroupData groupData, int keywordID)
		{
			// Only direct keyword children are checked, not nested groups.
			return FindKeyword(groupData, keywordID).Any();
		}

		public static IEnumerable<IKeywordData> FindKeyword(this IGroupData groupData, int keywordID)
		{
			List<IKeywordData> retVal = new List<IKeywordData>();
			if (groupData is object)
			{
				// Searches just one level deep, unlike the ExtractAllKeywords overloads on
				// TaxDataBuilder.
				foreach (IKeywordData child in groupData.Children.OfType<IKeywordData>())
				{
					if (child.KeywordID == keywordID)
					{
						retVal.Add(child);
					}
				}
			}
			return retVal;
		}

		public static bool ContainsKeyword(this IGroupData groupData, int keywordID, Func<IKeywordData, string> findEnum, params string[] enumValues)
		{
			return FindKeyword(groupData, keywordID, findEnum, enumValues).Any();
		}

		public static IEnumerable<IKeywordData> FindKeyword(this IGroupData groupData, int keywordID, Func<IKeywordData, string> findEnum, params string[] enumValues)
		{
			List<IKeywordData> foundKeywords = new List<IKeywordData>();
			foundKeywords.AddRange(FindKeyword(groupData, keywordID));
			// Unlike IsKeyword, a null findEnum or an empty value list yields nothing here, not
			// every match.
			if (foundKeywords.Any() && findEnum != null && enumValues != null && enumValues.Length != 0)
			{
				foreach (IKeywordData keywordData in foundKeywords)
				{
					if (enumValues.Contains(findEnum(keywordData)))
					{
						yield return keywordData;
					}
				}
			}
			yield break;
		}

		public static bool IsKeyword(this IKeywordData keywordData, int keywordID, Func<IKeywordData, string> findEnum, params string[] enumValues)
		{
			// A null findEnum or an empty value list matches on ID alone.
			return keywordData != null && keywordData.KeywordID == keywordID && (findEnum == null || enumValues == null || enumValues.Length == 0 || enumValues.Contains(findEnum(keywordData)));
		}

		public static IAltJData ExtractAltJ(this TaxDataBuilder source, TaxJurisdiction jur)
		{
			if (source == null)
			{
				return null;
			}
			return source.ExtractChildFirstOrDefault<IAltJData>(x => x.Jurisdiction == jur);
		}

		public static IAltJData FindAltJ(this ITaxDataItem source, TaxJurisdiction jur)
		{
            // Looks only at direct children and returns the first one for the jurisdiction.
            return source?.Children.OfType<IAltJData>().FirstOrDefault(x => x.Jurisdiction == jur);
		}
	}
}
