using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Healers;

namespace BRINEMEXWrapperLibrary.Healers {
	/// <summary>
	/// IFileProvider data healers for FENVALIN and AFR
	/// </summary>
	static class DataHealerFactory {
		/// <summary>
		/// Clones IConversionContext's data into a new IDataHealerContext
		/// </summary>
		/// <param name="context">conversion context to copy</param>
		public static IDataHealerContext SetupContext(IConversionContext context) {
			var dataContext = new DataHealerContext();

			// Entries are copied one by one, so later changes to the healer context do not alter
			// the conversion context's entry set.
			foreach (var kvp in context)
				dataContext[kvp.Key] = kvp.Value;

			return dataContext;
		}

		/// <summary>
		/// Creates all IFileProvider HealerRules applicable for this IFileProvider
		/// </summary>
		/// <param name="sourceIdentifier">source ID</param>
		/// <param name="context">data context</param>
		public static IDataHealer<IFileProviderEx> CreateFileHealer(string sourceIdentifier, IDataHealerContext context) {
			IDataHealerBuilder<IFileProviderEx> result = new DataHealerBuilder<IFileProviderEx>();

			// Each factory returns null when its source identifier or tax year does not match; the
			// nulls are filtered out below, so the healer can have no rules.
			var rules = new List<IDataHealerRule<IFileProviderEx>> {
				AFRT1_T5008Rule.CreateIfApplicable(sourceIdentifier, context),
				TDFT1_RL18Rule.CreateIfApplicable(sourceIdentifier, context)
			};

			return result.AddRules(rules.Where(r => r != null)).Build();
		}
	}
}
