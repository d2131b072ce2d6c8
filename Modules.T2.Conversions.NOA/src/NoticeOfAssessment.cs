/*
 * Abstract base for notice content held as text with an encoding, which converts implicitly to
 * bytes or a string. The text constructor stores empty text as null and uses UTF-8. The byte
 * constructors decode with the given encoding, or with UTF-8 when none is given. Static helpers
 * build a masked identifier, compute a SHA-256 digest of its digits, and map a province given as
 * letters or a numeric code to a jurisdiction name.
 */
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.IO;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;
using BRINEMEX.Infrastructure.Enums;
using System.Linq;
using BRINEMEX.Utilities;
using System;
using Modules.T2.Conversions.NOA.Extensions;
using System.Xml;
using System.Security.Cryptography;

namespace Modules.T2.Conversions.NOA
{
	public abstract class NoticeOfAssessment
	{
		/// <summary>
		/// Empty text is stored as null, so ToBytes then returns null.
		/// </summary>
		protected NoticeOfAssessment(string content) { Content = !string.IsNullOrEmpty(content) ? content : null; ContentEncoding = Encoding.UTF8; }
		protected NoticeOfAssessment(byte[] content) : this(content, null) { }

		protected NoticeOfAssessment(byte[] content, Encoding encoding)
		{
			ContentEncoding = encoding ?? Encoding.UTF8;
			if (content != null)
				Content = ContentEncoding.GetString(content);
		}

		public string Content { get; }
		public Encoding ContentEncoding { get; }
		/// <summary>
		/// A null notice converts to null in both directions.
		/// </summary>
		public static implicit operator byte[](NoticeOfAssessment source) => source?.ToBytes();
		public static implicit operator string(NoticeOfAssessment source) => source?.ToString();

		public virtual byte[] ToBytes()
			=> string.IsNullOrEmpty(Content) ? null : ContentEncoding.GetBytes(Content);

		public override string ToString()
			=> Content;

		protected static XmlUrlResolver GetResourceResolver(IImportContext context) => ResolverFactory.GetResolver(context);

		private static string BuildMask(string ident, IImportContext context)
		{
			char[] result = "XXX XXX XXX".ToCharArray();
			char[] chars = ident?.Where(c => char.IsDigit(c)).ToArray();

			// With exactly nine digits, "123456789" gives "XXX XX6 789" after 2018 and "XXX XXX
			// 789" up to 2018; any other digit count keeps the full mask.
			if (chars?.Length == 9)
			{
				if (context.TaxYear <= 2018)
				{
					Array.Copy(chars, 6, result, 8, 3);
				}
				else
				{
					Array.Copy(chars, 5, result, 6, 1);
					Array.Copy(chars, 6, result, 8, 3);
				}
			}

			return new string(result);
		}

		private static string ComputeHash(string ident)
		{
			// Only the digits are hashed, so "123 456 789" and "123456789" give the same
			// 64-character upper-case hex digest; a null ident throws.
			var source = new string(ident.Where(c => char.IsDigit(c)).ToArray());

			var sb = new StringBuilder();
			using (SHA256 cryptoProvider = SHA256.Create())
			{
				var encoding = Encoding.UTF8;
				foreach (byte x in cryptoProvider.ComputeHash(encoding.GetBytes(source)))
				{
					sb.Append(x.ToString("x2"));
				}
			}

			return sb.ToString().ToUpperInvariant();
		}

		protected static string GetProvince(string province, IImportContext context)
		{
			string result = null;
			if (!string.IsNullOrEmpty(province))
			{
				// Letters-only input is parsed as a TaxJurisdiction member name, ignoring case;
				// input that mixes letters and digits gives empty.
				if (province.All(c => char.IsLetter(c)))
				{
					if (Enum.TryParse<TaxJurisdiction>(province, ignoreCase: true, out var jurisdiction))
					{
						result = string.Format("{0}", jurisdiction);
					}
				}
				else if (province.All(c => char.IsDigit(c)))
				{
					try
					{
						var year = Spec.GetPackageYear(context.TaxYear);
						var jurisdiction = ConversionCore.GetKeywordDictionary(context.TaxType, year).GetJurisdiction(Conversion.ConvertToInteger(province).GetValueOrDefault());
						// Values at or above Undefined count as no jurisdiction; lookup errors are
						// swallowed by the catch.
						result = jurisdiction >= TaxJurisdiction.Undefined ? null : string.Format("{0}", jurisdiction);
					}
					catch (Exception)
					{
					}
				}
			}

			// An unknown or failed lookup returns an empty string, never null.
			return result ?? string.Empty;
		}
	}
}
