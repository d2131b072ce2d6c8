/*
 * Maps each DiagnosticType to a set of DiagnosticClassType flags through GetDiagnosticClass, and
 * the Is… predicates answer questions by testing bits of that set, so they work only for types
 * that switch lists. Two nested classes let an ISimpleDiagnostic be used as an IDiagnostic.
 * SimpleDiagnosticAdapter passes most members through and parses the diagnostic's location string
 * once, in its constructor, into a SimpleDiagnosticLocation. That wrapper forwards every ILocation
 * member to the parsed location and prints itself back through IDT.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
	public static class DataDiagnosticsManagerHelpers
	{
		public static bool IsDiagnosticBlockingCalc(this DiagnosticType diagnosticType)
		{
			// Masking keeps only the BlockingCalc bit, so extra flags do not matter;
			// RequiredValueMissing maps to BlockingCalc|BlockingFiling|BlockingElectronicFiling
			// and gives true, while Error maps to the two filing bits only and gives false.
			return DiagnosticClassType.BlockingCalc == (GetDiagnosticClass(diagnosticType) & DiagnosticClassType.BlockingCalc);
		}

		public static bool IsDiagnosticBlockingFiling(this DiagnosticType diagnosticType)
		{
			return DiagnosticClassType.BlockingFiling == (GetDiagnosticClass(diagnosticType) & DiagnosticClassType.BlockingFiling);
		}

		public static bool IsDiagnosticBlockingElectronicFiling(this DiagnosticType diagnosticType)
		{
			return DiagnosticClassType.BlockingElectronicFiling == (GetDiagnosticClass(diagnosticType) & DiagnosticClassType.BlockingElectronicFiling);
		}

		public static bool IsFatalError(DiagnosticType diagnosticType)
		{
			return IsFatalError(GetDiagnosticClass(diagnosticType));
		}

		public static bool IsFatalError(DiagnosticClassType diagnosticClass)
		{
			return DiagnosticClassType.FatalError == (diagnosticClass & DiagnosticClassType.FatalError);
		}

		public static bool IsError(this DiagnosticType diagnosticType)
		{
			return IsError(GetDiagnosticClass(diagnosticType));
		}

		public static bool IsError(this DiagnosticClassType diagnosticClass)
		{
			// Unlike the other predicates this compares the numeric value of the whole flag set
			// rather than testing a bit, so the result depends on the integer values of the enum
			// members: any class whose combined value exceeds Warning's counts as an error.
			return DiagnosticClassType.Warning < diagnosticClass;
		}

		public static bool IsMissingError(this DiagnosticType diagnosticType)
		{
			// MissingRequiredGIFICode is also reported by IsGIFIError, so one diagnostic can
			// satisfy both predicates.
			if (diagnosticType == DiagnosticType.MissingElementReferenced ||
										 diagnosticType == DiagnosticType.MissingElementReferenceAmounts ||
										 diagnosticType == DiagnosticType.MissingRequiredGIFICode)
				return true;

			return false;
		}

		public static bool IsGIFIError(DiagnosticType diagnosticType)
		{
			if (diagnosticType == DiagnosticType.MissingRequiredGIFIAmount ||
										 diagnosticType == DiagnosticType.MissingRequiredGIFICode)
				return true;

			return false;
		}

		public static bool IsWarning(DiagnosticType diagnosticType)
		{
			return IsWarning(GetDiagnosticClass(diagnosticType));
		}

		public static bool IsWarning(DiagnosticClassType diagnosticClass)
		{
			return DiagnosticClassType.Warning == (diagnosticClass & DiagnosticClassType.Warning);
		}

		public static bool IsOptimization(DiagnosticType diagnosticType)
		{
			return diagnosticType == DiagnosticType.Optimization;
		}

		/// <summary>
		/// Every predicate in this class that takes a DiagnosticType goes through this switch, so a
		/// DiagnosticType added without a case here makes all of them throw.
		/// </summary>
		public static DiagnosticClassType GetDiagnosticClass(this DiagnosticType diagnosticType)
		{
			switch (diagnosticType)
			{
				case DiagnosticType.SecurityProfileViolation:
					// SecurityProfileViolation is the only type whose class includes FatalError,
					// so IsFatalError is true for no other DiagnosticType.
					return DiagnosticClassType.FatalError | DiagnosticClassType.BlockingCalc | DiagnosticClassType.BlockingFiling | DiagnosticClassType.BlockingElectronicFiling;
				case DiagnosticType.RequiredValueMissing:
				case DiagnosticType.MissingElementReferenced:
					return DiagnosticClassType.BlockingCalc | DiagnosticClassType.BlockingFiling | DiagnosticClassType.BlockingElectronicFiling;
				case DiagnosticType.Error:
				case DiagnosticType.ElementViolatesStructureRule:
				case DiagnosticType.MissingElementReferenceAmounts:
				case DiagnosticType.MissingRequiredGIFIAmount:
				case DiagnosticType.MissingRequiredGIFICode:
					return DiagnosticClassType.BlockingFiling | DiagnosticClassType.BlockingElectronicFiling;
				case DiagnosticType.StructureRecordCountError:
					return DiagnosticClassType.BlockingElectronicFiling;
				case DiagnosticType.Warning:
					return DiagnosticClassType.Warning;
				case DiagnosticType.RuleViolation:
				case DiagnosticType.RecordInvalidForJurisdiction:
					return DiagnosticClassType.Calculation;
				case DiagnosticType.Optimization:
					return DiagnosticClassType.Optimization;
				case DiagnosticType.None:
				case DiagnosticType.Note:
				case DiagnosticType.Information:
					return DiagnosticClassType.Information;
				default:
					// Thrown for any DiagnosticType not named above, including values cast from
					// out-of-range integers.
					throw new NotImplementedException();
			}
		}

		public static bool IsSystemDiagnostic(IAnalyzedDiagnostic diagnostic)
		{
			// The null-conditional chain turns a null diagnostic or null tag list into false
			// instead of an exception, and comparing with true collapses the resulting bool? to a
			// plain bool.
			return diagnostic?.DescriptorTags?.Contains(SystemDescriptors.TAG_SYSTEM) == true;
		}

		#region SimpleDiagnosticAdapter

		/// <summary>
		/// Wraps an ISimpleDiagnostic so it can be used as an IDiagnostic; the wrapped diagnostic
		/// must not be null, and its location is parsed once at construction and reused on every
		/// GetLocation call.
		/// </summary>
		[DebuggerDisplay("[{DescriptorId,nq}] {ApplicantID,nq}")]
		public class SimpleDiagnosticAdapter : IDiagnostic
		{
			readonly ISimpleDiagnostic _Diagnostic;
			readonly ILocation _Location;

			public SimpleDiagnosticAdapter(ISimpleDiagnostic diagnostic)
			{
				if (diagnostic == null)
					throw new ArgumentNullException();

				this._Diagnostic = diagnostic;
				// Holds null when the location string cannot be parsed, so GetLocation can return
				// null.
				this._Location = SimpleDiagnosticLocation.FromString(diagnostic.Location);
			}

			public static IDiagnostic Standardize(ISimpleDiagnostic diagnostic)
			{
				if (diagnostic == null)
					return null;

				return new SimpleDiagnosticAdapter(diagnostic);
			}

			public int ApplicantID => _Diagnostic.ApplicantID.Value;

			public string DescriptorId => _Diagnostic.DescriptorId;

			public object[] Arguments => _Diagnostic.Arguments;

			public System.Nullable<BRINEMEX.Infrastructure.Enums.TaxJurisdiction> Jurisdiction
			{
				get
				{
					System.Nullable<BRINEMEX.Infrastructure.Enums.TaxJurisdiction> val = new System.Nullable<BRINEMEX.Infrastructure.Enums.TaxJurisdiction>();
					BRINEMEX.Infrastructure.Enums.TaxJurisdiction value;
					// A jurisdiction value that TryAltIntToEnum cannot convert yields null instead
					// of an exception.
					if (DataUtility.TryAltIntToEnum(_Diagnostic.Jurisdiction, out value))
					{
						val = new System.Nullable<BRINEMEX.Infrastructure.Enums.TaxJurisdiction>(value);
					}
					return val;
				}
			}

			public ILocation GetLocation => _Location;

			/// <summary>
			/// A simple diagnostic carries no actions, so an empty sequence is returned rather than
			/// null.
			/// </summary>
			public IEnumerable<IDiagnosticAction> GetActions => Enumerable.Empty<IDiagnosticAction>();
		}

		#endregion

		#region SimpleDiagnosticLocation

		public class SimpleDiagnosticLocation : ILocation
		{
			readonly ILocation _Nested;
			private SimpleDiagnosticLocation(ILocation loc)
			{
				this._Nested = loc;
			}

			public static ILocation FromLocation(ILocation location)
			{
				if (location == null)
					return null;

				return new SimpleDiagnosticLocation(location);
			}

			public static ILocation FromString(string location)
			{
				// A null parse result is returned as null, so FromLocation, and through it the
				// private constructor, only ever receives a non-null location to wrap.
				ILocation loc = IDT.ParseLocation(location);
				if (loc != null)
					return FromLocation(loc);

				return null;
			}

			public short ApplicantID => _Nested.ApplicantID;

			public short PlanID => _Nested.PlanID;

			public IdentifierPath GetTocPath => _Nested.GetTocPath;

			public IdentifierPath GetFieldPath => _Nested.GetFieldPath;

			public override string ToString()
			{
				// Printing goes back through IDT, so ToString gives the printed form of the
				// wrapped location's members.
				return IDT.PrintLocation(this);
			}
		}

		#endregion
	}
}
