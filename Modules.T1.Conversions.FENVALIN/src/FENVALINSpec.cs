using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Collections;

namespace Modules.T1.Conversions.FENVALIN
{
	/// <summary>
	/// Maps each known FENVALIN namespace to its tax year and root element name.
	/// </summary>
	internal static class FENVALINSpec
	{
		/// <summary>
		/// Upper bound on RL-18 slips.
		/// </summary>
		public const int MaxRL18Slips = 500;
		#region (static) SupportedYears
		/// <summary>
		/// Gets supported years.
		/// </summary>
		/// <seealso cref="Spec"/>
		public static IEnumerable<short> SupportedYears => Specs.Values.Select(x => x.TaxYear).Distinct().OrderBy(x => x);

		/// <summary>
		///		Returns an enumerable collection of supported years.
		/// </summary>
		/// <param name="param1">Optional comma-separated list of years to filter by.</param>
		/// <returns>Supported years.</returns>
		public static IEnumerable<short> GetSupportedYears(string param1 = null)
		{
			if (!string.IsNullOrWhiteSpace(param1))
			{
				// Entries that do not parse are dropped. For example, "2018,abc,1990" gives 2018
				// when 2018 is supported and 1990 is not.
				var set =
					from num in param1.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					let n = Conversion.ConvertToShort(num)
					where n.HasValue
					select n.Value;

				// Intersect removes duplicates and keeps the order given in param1, not ascending
				// order.
				return set.Intersect(SupportedYears);
			}

			return SupportedYears;
		}

		/// <summary>
		///		Returns the minimum supported year.
		/// </summary>
		public static short GetMinSupportedYear()
			=> SupportedYears.Min();

		/// <summary>
		///		Returns a collection of supported years for specified root name.
		/// </summary>
		/// <param name="rootName">Root name of tax document.</param>
		/// <returns>Supported years.</returns>
		public static IEnumerable<short> GetSupportedYearsByRoot(string rootName)
		{
			var spec = Specs.Values
							.Where(x => x.RootName == rootName)
							.Select(x => x.TaxYear)
							.Distinct()
							.OrderBy(x => x);
			return spec;
		}

		/// <summary>
		///		Returns the minimum supported year for specified root name.
		/// </summary>
		/// <param name="rootName">Root name of tax document.</param>
		public static short GetMinSupportedYearByRoot(string rootName)
		{
			// Falls back to the minimum year across all roots when the root name is unknown or
			// null, so a year is always returned.
			var set = GetSupportedYearsByRoot(rootName);
			if (!set.Any())
			{
				return GetMinSupportedYear();
			}

			return set.Min();
		}

		// SupportedYears
		#endregion

		#region (static) GetYear
		/// <summary>
		///		Returns the year from specified namespace.
		/// </summary>
		/// <param name="uri">The namespace of an element in FENVALIN document.</param>
		public static short? GetYear(string uri)
		{
			// The namespace must match a key exactly, including scheme and letter case. There is
			// no trimming or partial matching.
			if (!string.IsNullOrEmpty(uri)
				&& Specs.TryGetValue(uri, out var spec))
			{
				return spec.TaxYear;
			}

			return null;
		}//GetYear
		#endregion

		/// <summary>
		///		Gets supported root names.
		/// </summary>
		/// <seealso cref="Spec"/>
		public static IEnumerable<string> SupportedRootNames => Specs.Values.Select(x => x.RootName).Distinct().OrderBy(x => x);

		#region (internal) static Specs
		/// <summary>
		///		List of specifications for FENVALIN.
		/// </summary>
		/// <seealso cref="Spec"/>
		internal static readonly IDictionary<string, Spec> Specs = new TupleList<short, string, string>
		{
			{ 2017, "http://wscitoyens.revenuquebec.ca/2017/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },

			{ 2018, "http://wscitoyens.revenuquebec.ca/2018/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2018, "http://wsrepresentants.revenuquebec.ca/2018/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2019, "http://wscitoyens.revenuquebec.ca/2019/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2019, "http://wsrepresentants.revenuquebec.ca/2019/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2020, "http://wscitoyens.revenuquebec.ca/2020/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2020, "http://wsrepresentants.revenuquebec.ca/2020/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2021, "http://wscitoyens.revenuquebec.ca/2021/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2021, "http://wsrepresentants.revenuquebec.ca/2021/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2022, "http://wscitoyens.revenuquebec.ca/2022/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2022, "http://wsrepresentants.revenuquebec.ca/2022/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2023, "http://wscitoyens.revenuquebec.ca/2023/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2023, "http://wsrepresentants.revenuquebec.ca/2023/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2024, "http://wscitoyens.revenuquebec.ca/2024/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2024, "http://wsrepresentants.revenuquebec.ca/2024/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName },

			{ 2025, "http://wscitoyens.revenuquebec.ca/2025/ObtenirDonnFiscalesCitGP",    FENVALINFileProvider.GPRootName },
			{ 2025, "http://wsrepresentants.revenuquebec.ca/2025/ObtenirDonnFiscalesCitPrep", FENVALINFileProvider.PreparateurRootName }
		}
		.ToDictionary(x => x.Item2, x => new Spec { TaxYear = x.Item1, NamespaceName = x.Item2, RootName = x.Item3 });
		#endregion = static Specs
	}//FENVALINSpec
}
