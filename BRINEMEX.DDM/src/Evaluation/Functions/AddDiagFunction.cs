/*
 * Implements the XPath extension function addDiag, which turns its arguments into a diagnostic
 * serialized as an XML string. Each entry in Overloads is its own instance whose selector
 * delegates read the applicant id, descriptor id, location and extra arguments from the argument
 * array by position. Invoke runs the selectors in that order and feeds the results into an
 * XmlDiagnostic builder, splitting a jurisdiction suffix off the descriptor id along the way. It
 * returns the builder's XML, or null when no descriptor id was set.
 */
namespace BRINEMEX.DDM.Evaluation.Functions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.XPath;
	using System.Xml.Xsl;

	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;

	internal class AddDiagFunction : BaseFunction
	{
		/// <summary>
		/// Fallbacks for selectors an overload leaves unset: applicant 1, descriptor DS001, no
		/// location and no extra arguments. The private setters are assigned only in the object
		/// initializers of Overloads.
		/// </summary>
		protected Func<IDDMEvaluationContext, object[], int> GetApplicantID { get; private set; } = (context, args) => 1;

		protected Func<IDDMEvaluationContext, object[], string> GetDescriptorID { get; private set; } = (context, args) => "DS001";

		protected Func<IDDMEvaluationContext, object[], ILocation> GetLocation { get; private set; } = (context, args) => null;

		protected Func<IDDMEvaluationContext, object[], object[]> GetArguments { get; private set; } = (context, args) => null;

		internal AddDiagFunction(params XPathResultType[] args) : base(args) { }

		public override string FunctionName => "addDiag";

		public override object Invoke(XsltContext xsltContext, object[] args, System.Xml.XPath.XPathNavigator docContext)
		{
			DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);

			// Null when the XSLT context is not a DDM context, and the context-based applicant
			// selector then falls back to 1.
			var ddmContext = xsltContext as IDDMEvaluationContext;

			var diag = XmlEvaluationResult.XmlDiagnostic.GetBuilder();

			var appId = GetApplicantID(ddmContext, args);
			diag.SetApplicantId(appId);

			var descId = GetDescriptorID(ddmContext, args);
			if (!string.IsNullOrEmpty(descId))
			{
				// The suffix after the last dash is split off only when it is exactly the name of
				// a defined TaxJurisdiction member, because Enum.IsDefined on a string checks
				// names, not numbers. For DS001-XYZ, j is 5 and XYZ is tested: if it names a
				// member, the jurisdiction is set and the id becomes DS001. The check j > 0 leaves
				// an id that starts with a dash intact.
				var j = (descId.LastIndexOf('-'));
				if ((j > 0) && Enum.IsDefined(typeof(TaxJurisdiction), descId.Substring(j + 1)) && Enum.TryParse(descId.Substring(j + 1), out TaxJurisdiction jurisdiction))
				{
					diag.SetJurisdiction(jurisdiction);
					descId = descId.Substring(0, j);
				}
			}
			// SetDescriptorId ignores an empty or whitespace id, so DescriptorId stays null, Build
			// returns null and Invoke returns null.
			diag.SetDescriptorId(descId);

			var loc = GetLocation(ddmContext, args);
			diag.SetLocation(loc);

			diag.AddArguments(GetArguments(ddmContext, args));

			//only return a non-null result
			string asString = (diag.Build() != null) ? diag.AsXmlString() : null;

			DataDiagnosticsManager.Trace.Invoked(this.FunctionName, args, asString);
			return asString;
		}

		public override XPathResultType ReturnType => XPathResultType.Navigator;

		protected const int DefaultMaxArgs = 10;

		/// <summary>
		/// Applicant comes from the evaluation context, or is 1 when there is no context or no
		/// current applicant.
		/// </summary>
		private static short _GetAppFromContext(IDDMEvaluationContext context)
			=> context?.CurrentApplicant ?? 1;
		/// <summary>
		/// A number outside the short range makes Convert.ToInt16 throw OverflowException.
		/// </summary>
		private static short _GetAppFromArg(object arg)
			=> Convert.ToInt16(ConvertToNumber(arg) ?? 1);

		private static string _GetDescFromArg(object arg)
			=> ConvertToString(arg) ?? "DS001";

		/// <summary>
		/// Only the first node that is an IDDMDocumentNavigator is consulted. The result is null if
		/// the set is empty, holds no such node, or that node reports no location.
		/// </summary>
		private static ILocation _GetLocationFromNodeArg(object arg)
		{
			ILocation loc = null;

			var iterator = arg as XPathNodeIterator;
			if ((iterator != null) && (iterator.Count > 0))
			{
				var found = iterator.OfType<IDDMDocumentNavigator>()
					.Select(x => x.GetCurrentLocation())
					.FirstOrDefault();
				if (found != null)
					loc = new Evaluation.Diagnostics.DiagnosticLocationBuilder(found);
			}

			return loc;
		}

		/// <summary>
		/// A non-string argument, or XML that deserializes to something other than a location,
		/// gives null. Malformed XML that contains '&lt;' makes TryDeserialize throw XmlException.
		/// </summary>
		private static ILocation _GetLocationFromStringArg(object arg)
		{
			ILocation loc = null;
			if (XmlEvaluationResult.TryDeserialize(arg, out object deserialized))
				loc = deserialized as ILocation;
			return loc;
		}

		private static object[] _GetArgumentsFromArgs(IEnumerable<object> args)
			=> ((args == null) || !args.Any()) ? null : args.ToArray();

		/// <summary>
		/// A leading Number supplies the applicant id, otherwise the id comes from the context, and
		/// the next Navigator is the descriptor id. A later Navigator is a serialized location
		/// string, while a NodeSet gives the location of its first document node. The last two
		/// entries pass trailing arguments through as diagnostic arguments, with Maxargs set to
		/// DefaultMaxArgs.
		/// </summary>
		internal static readonly BaseFunction[] Overloads =
		{
			new AddDiagFunction(XPathResultType.Navigator)
			{
				GetApplicantID = (context, args) => _GetAppFromContext(context),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[0])
			},
			new AddDiagFunction(XPathResultType.Navigator, XPathResultType.Navigator)
			{
				GetApplicantID = (context, args) => _GetAppFromContext(context),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[0]),
				GetLocation = (context, args) => _GetLocationFromStringArg(args[1])
			},
			new AddDiagFunction(XPathResultType.Number, XPathResultType.Navigator)
			{
				GetApplicantID = (context, args) => _GetAppFromArg(args[0]),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[1])
			},
			new AddDiagFunction(XPathResultType.Number, XPathResultType.Navigator, XPathResultType.Navigator)
			{
				GetApplicantID = (context, args) => _GetAppFromArg(args[0]),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[1]),
				GetLocation = (context, args) => _GetLocationFromStringArg(args[2])
			},

			new AddDiagFunction(XPathResultType.Navigator, XPathResultType.NodeSet)
			{
				GetApplicantID = (context, args) => _GetAppFromContext(context),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[0]),
				GetLocation = (context, args) => _GetLocationFromNodeArg(args[1])
			},
			new AddDiagFunction(XPathResultType.Number, XPathResultType.Navigator, XPathResultType.NodeSet)
			{
				GetApplicantID = (context, args) => _GetAppFromArg(args[0]),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[1]),
				GetLocation = (context, args) => _GetLocationFromNodeArg(args[2])
			},
			new AddDiagFunction(XPathResultType.Navigator, XPathResultType.NodeSet, XPathResultType.Any)
			{
				GetApplicantID = (context, args) => _GetAppFromContext(context),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[0]),
				GetLocation = (context, args) => _GetLocationFromNodeArg(args[1]),
				GetArguments = (context, args) => _GetArgumentsFromArgs(args.Skip(2)), Maxargs = DefaultMaxArgs
			},
			new AddDiagFunction(XPathResultType.Number, XPathResultType.Navigator, XPathResultType.NodeSet, XPathResultType.Any)
			{
				GetApplicantID = (context, args) => _GetAppFromArg(args[0]),
				GetDescriptorID = (context, args) => _GetDescFromArg(args[1]),
				GetLocation = (context, args) => _GetLocationFromNodeArg(args[2]),
				GetArguments = (context, args) => _GetArgumentsFromArgs(args.Skip(3)), Maxargs = DefaultMaxArgs
			}
		};
	}
}
