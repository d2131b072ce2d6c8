/*
 * Reads and writes entries in an import context's GlobalValues dictionary by string key. Each
 * getter yields null or default when the context is null, the key is absent or the stored value is
 * null. Applicant and plan IDs go through Conversion.ConvertToShort.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Extensions
{
	public static class IImportContextExtensions
	{
		public static short? GetApplicantID(this IImportContext context)
		{
			short? retVal = null;
			object value = null;
			if (context is object && context.GlobalValues.TryGetValue("ApplicantID", out value) && value != null)
			{
				retVal = Conversion.ConvertToShort(value);
			}
			return retVal;
		}

		public static LanguageEnum? GetLanguage(this IImportContext context)
		{
			LanguageEnum? retVal = null;
			object value = null;
			if (context is object && context.GlobalValues.TryGetValue("Language", out value) && value != null)
			{
				if (TypeHelper.IsString(value.GetType()))
				{
					// String values are parsed by name through Enum.Parse, which also accepts
					// numeric text and throws on an unknown name. Other values are unboxed
					// straight to LanguageEnum.
					retVal = (LanguageEnum)System.Enum.Parse(typeof(LanguageEnum), value.ToString());
				}
				else
				{
					retVal = (LanguageEnum)value;
				}
			}
			return retVal;
		}

		public static short? GetPlanID(this IImportContext context)
		{
			short? retVal = null;
			object value = null;
			if (context is object && context.GlobalValues.TryGetValue("PlanID", out value) && value != null)
			{
				retVal = Conversion.ConvertToShort(value);
			}
			return retVal;
		}

		public static TValue GetGlobalValue<TValue>(this IImportContext context, string key)
		{
			TValue retVal = default;
			object value = null;
			if (context is object && context.GlobalValues.TryGetValue(key, out value) && value != null)
			{
				// IConvertible values are converted, so a stored int 5 read as string gives "5".
				// Anything else must already be a TValue or the cast throws.
				retVal = value is System.IConvertible ? (TValue)System.Convert.ChangeType(value, typeof(TValue)) : (TValue)value;
			}
			return retVal;
		}

		public static void SetGlobalValue(this IImportContext context, string key, object value)
		{
            if (context?.GlobalValues != null)
            {
				// The indexer adds a new key or overwrites an existing one.
				context.GlobalValues[key] = value;
            }
		}
	}
}
