/*
 * Acts as the entry point of the data diagnostics engine. It builds, parses, compiles and
 * serializes rule sets, reads and writes descriptors and single diagnostics as XML, and runs an
 * evaluation that gathers diagnostics into one bag. ParseRules returns a builder that CompileRules
 * accepts, and both fall back to default rules built from the tax mode and year of the context.
 * Evaluate runs applicant checks, then structure item checks, then the rules carried on the
 * request, and routes every diagnostic those passes emit through one helper that traces it before
 * storing it. The nested Trace class wraps a single TraceSource, builds its messages lazily, and
 * most of its methods drop out of calling code compiled without the TRACE symbol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using BRINEMEX.DDM.Evaluation;
using BRINEMEX.DDM.Evaluation.Diagnostics;
using BRINEMEX.DDM.IO;
using BRINEMEX.DDM.Report;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM
{
	public class DataDiagnosticsManager : IDataDiagnosticsManager
	{
		/// <summary>
		/// Shared instance, created once by the static constructor; the constructor is private, so
		/// code outside this class reaches the manager only through this field.
		/// </summary>
		public static readonly IDataDiagnosticsManager Instance;

		static DataDiagnosticsManager()
		{
			Instance = new DataDiagnosticsManager();
		}

		//
		//	Factory
		//
		private DataDiagnosticsManager()
		{
		}

		//
		//	IDataDiagnosticsManager
		//
		public IDataRules BuildDefaultRules(ITaxContext context)
		{
			// Stays null when no context is given, and CompileRules passes that null on to its
			// caller.
			IDataRules rules		= null;

			if (context != null)
			{
				// The defaults carry just two properties, taxMode and taxYear, each holding the
				// ToString form of the matching context value.
				rules				=
					Language.DataRules.Builder
						.SetProperties(new KeyValuePair<string, string>[] {
							new KeyValuePair<string, string>("taxMode", context.TaxMode.ToString()),
							new KeyValuePair<string, string>("taxYear", context.Year.ToString()),
						})
						.Build();
				}
			return rules;
			}

		public string GetDefaultDescriptor(Enums.ValType valType, Enums.ValueValidationType validationType)
		{
			return SystemDescriptors.GetDefaultDescriptor(valType, validationType);
		}

		public IDataRulesBuilder ParseRules(XmlReader reader, IDDMCompilationContext context)
		{
			// Starts from the defaults, so a null reader, a reader that yields no element, or an
			// element of a type not listed below all return the default rules.
			Language.DataRules	rules	= BuildDefaultRules(context) as Language.DataRules;

			if (reader != null)
			{
				// The stopwatch times only the XML read; EndedParsing stops it and logs the
				// elapsed time.
				Stopwatch	sw		= Trace.StartedParsing();
				IDDMElement	element	= DDMXMLSerializer.CreateReader(reader).Read();
				Trace.EndedParsing(sw);

				if (element != null)
				{
					// A whole rules document replaces the defaults outright, and the as-cast gives
					// null if the parsed element is not a DataRules; a lone diag or ruleset
					// element is instead added to a fresh set of defaults.
					switch (element.Type)
					{
						case "dataDiagnostics":
						case "DataRules":
							rules	= element as Language.DataRules;
							break;

						case "diag":
						case "ruleset":
							rules	= BuildDefaultRules(context) as Language.DataRules;
							rules.Add(element);
							break;
						}
					}
				}

			return rules;
			}

		public IDataRules CompileRules(IDataRulesBuilder builder, IDDMCompilationContext context)
		{
			IDataRules rules		= null;

			if (builder != null)
			{
				Stopwatch	sw	= Trace.StartedCompiling();
				// Compilation is delegated to the builder itself; the trace call afterwards counts
				// how many rulesets compiled.
				rules			= builder.CompileRules(context);
				Trace.EndedCompiling(rules, sw);
				}

			// A null builder and a null compile result both fall back to the defaults, which are
			// themselves null when the context is null.
			return rules ?? BuildDefaultRules(context);
			}

		public void SerializeRules(XmlWriter writer, IDataRules rules)
		{
			// Either argument being null makes this a silent no-op.
			if (writer != null && rules != null)
				DDMXMLSerializer.CreateWriter(writer).Write(rules);
			}

		public IDDMCompilationContextBuilder CompilationContextBuilder => DDMCompilationContext.Builder;
		public IDDMRequestBuilder RequestBuilder => DDMRequest.Builder;

		public IEnumerable<IDiagnosticDescriptor> ReadDescriptors(XmlReader reader)
		{
			return DescriptorBuilder.ReadDescriptorCollection(reader);
		}

		public void SerializeDescriptors(XmlWriter writer, IEnumerable<IDiagnosticDescriptor> descriptors)
		{
			DescriptorBuilder.WriteDescriptorCollection(writer, descriptors);
		}

		public void SerializeDiagnostic(XmlWriter writer, IDiagnostic diagnostic)
		{
			// A null diagnostic writes nothing and never looks at the writer; only a real
			// diagnostic paired with a null writer throws.
			if (diagnostic != null)
			{
				if (writer == null)
					throw new ArgumentNullException();

				// WriteRaw inserts the XML text unescaped, so the diagnostic appears as markup in
				// the output rather than as escaped text.
				writer.WriteRaw(
					XmlEvaluationResult.XmlDiagnostic.BuildFrom(diagnostic).AsXmlString());
				}
			}

		public IDiagnostic DeserializeDiagnostic(XmlReader reader)
		{
			return XmlEvaluationResult.XmlDiagnostic.GetBuilder().Read(reader);
		}

		public IDiagnosticDescriptor NullDescriptor		=> DescriptorNull.Null;
		public IDiagnosticBag Evaluate(IDDMRequest request, CancellationToken cancellationToken)
		{
			// Tracing starts before any null check; the traced message reads request?.Context, so
			// a null request is accepted here.
			Stopwatch		 sw					= Trace.StartedEvaluation(request);
			// A new bag is made for each call and returned on every path: it is empty if the token
			// was already cancelled, the request is null or the document has no applicants.
			IDiagnosticBag	 diagnostics		= new DiagnosticBag();

			if (!cancellationToken.IsCancellationRequested)
			{
				// While this registration lives, cancelling the token adds a timeout failure
				// diagnostic to the bag, and the callback can run on the thread that calls Cancel.
				// Disposing the registration at the end of the block stops later cancellations
				// from reaching the returned bag. The same token is also passed to each evaluator.
				using (CancellationTokenRegistration linkedRegistration = cancellationToken.Register(() => CancellationCallback(diagnostics)))
				{
					if (request != null && request.Document.Applicants.Any())
					{
						try
						{
							//	Generate applicant-specific diagnostics for all applicants
							ApplicantDiagnostic.Evaluate(
								request, d => _EmitDiagnostic(diagnostics, d), cancellationToken);

							// Enum values compare by their underlying numbers, so structure checks
							// run for Relevance and any mode ordered before it, and only against
							// the current applicant's data.
							if (request.Context.EvaluationMode <= DDMEvaluationMode.Relevance)
							{
								//	Generate structure item diagnostics for the current context applicant
								StructureItemDiagnostic.Evaluate(
									request.Document.GetDataForApplicant(request.Context.CurrentApplicant),
									request.Context,
									d => _EmitDiagnostic(diagnostics, d), cancellationToken);
								}

							if (request.Rules != null)
							{
								// The rule pass is skipped once an earlier pass has emitted a
								// diagnostic with descriptor id DM005; the check scans the whole
								// bag.
								if (!diagnostics.Any(x => x.DescriptorId == "DM005"))
								{
									request.Rules.Evaluate(request.Context,
										d => _EmitDiagnostic(diagnostics, d), cancellationToken);
								}
							}
						}
						catch (Exception xEx)
						{
							// An exception from any of the three passes ends the run early.
							// Diagnostics already emitted stay in the bag, and one failure
							// diagnostic wrapping the exception is added, so the caller gets a bag
							// and not an exception.
							_EmitDiagnostic(diagnostics, new CatastrophicFailureDiagnostic(xEx));

							Trace.WriteException(xEx);
							}
					}
				}
			}

			// Runs on every path, including a token that was cancelled before evaluation began.
			Trace.EndedEvaluation(sw);

			return diagnostics;
			}

		private static void _EmitDiagnostic(IDiagnosticBag diagnostics, IDiagnostic diagnostic)
		{
			// Diagnostics from the evaluators, and the caught-exception failure, pass through
			// here. The cancellation callback adds to the bag directly and is not traced.
			Trace.EmittedDiagnostic(diagnostic);

			diagnostics.Add(diagnostic);
			}

		public IDDMReportBuilder GetReportBuilder(DDMReportType reportType, IDDMReportContext ddmContext)
		{
			return BaseReport.GetBuilder(reportType, ddmContext);
			}

		private void CancellationCallback(IDiagnosticBag diagnostics)
		{
			// Cancellation is reported with the same failure diagnostic type used for caught
			// exceptions; only the wrapped TimeoutException tells the two apart.
			if (diagnostics != null)
				diagnostics.Add(new CatastrophicFailureDiagnostic(new TimeoutException()));
			}

		public static int EvaluationTimeout 
		{ 
			get 
			{
				int timeout = -1;

				timeout = ConfigValues.Instance.DDMEvaluationTimeout;

				// The -1 above is overwritten at once by the configured value; zero is rejected,
				// while any other value, negative included, is returned unchanged.
				if(timeout == 0)
					throw new  InvalidOperationException("Timeout: " + timeout);

				return timeout;
				} 
		}
		#region Tracing
		/// <summary>
		/// Static tracing helpers for parsing, compiling and evaluation, all writing to one named
		/// TraceSource.
		/// </summary>
		public class Trace
		{
			/// <summary>
			/// Event ids let listeners filter by kind. The end-of-evaluation, end-of-compilation
			/// and navigator messages use id 0 instead.
			/// </summary>
			private const int	ExceptionEventID					= 0x0001;
			private const int	FailedToCompileExpressionEventID	= 0x0002;
			private const int	FailedToEvaluateExpressionEventID	= 0x0003;
			private const int	FailedToResolveFunctionEventID		= 0x0004;
			private const int	FailedToResolveVariableEventID		= 0x0005;
			private const int	ContextDumpEventID					= 0x0006;
			private const int	DeprecatedLanguageElementEventID	= 0x0007;
			private const int	FailedToIncludeVariableEventID		= 0x0008;

			private const int	ForEachThisEventID					= 0x0009;
			private const int	PerformingSumEventID				= 0x000A;

			private const int	EmittedDiagnosticEventID			= 0x000B;

			private const int	EvaluatingEventID					= 0x000C;
			private const int	EvaluatedEventID					= 0x000D;
			private const int	CompilingEventID					= 0x000E;
			private const string _Null								= "<null>";

			/// <summary>
			/// Its switch and listeners are set through standard TraceSource configuration under
			/// this name, and its switch level decides which lazy messages are built.
			/// </summary>
			private static readonly TraceSource _TraceSource			= new TraceSource("BRINEMEX.DDM");

			static Trace()
			{
				// Runs once, on first use of Trace, and logs the current local time as the first
				// information entry.
				WriteInformation(DateTime.Now.ToString());
				}

			/// <summary>
			/// Conditional("TRACE") removes calls, argument evaluation included, from callers
			/// compiled without TRACE. The Started methods lack the attribute because they must
			/// still return a stopwatch.
			/// </summary>
			[Conditional("TRACE")]
			public static void WriteInformation(string message)
			{
				_TraceSource.TraceInformation(message);
				}

			[Conditional("TRACE")]
			public static void WriteInformation(string format, params object[] args)
			{
				// Formats before tracing, so WriteInformation("{0} rules", 3) logs "3 rules".
				WriteInformation(string.Format(format, args));
				}

			[Conditional("TRACE")]
			public static void WriteWarning(int id, string format, params object[] args)
			{
				_TraceSource.TraceEvent(TraceEventType.Warning, id, format, args);
				}

			[Conditional("TRACE")]
			public static void WriteError(int id, string format, params object[] args)
			{
				_TraceSource.TraceEvent(TraceEventType.Error, id, format, args);
				}

			[Conditional("TRACE")]
			public static void WriteVerbose(int id, string format, params object[] args)
			{
				_TraceSource.TraceEvent(TraceEventType.Verbose, id, format, args);
				}

			[Conditional("TRACE")]
			private static void TraceEvent(TraceEventType traceEventType, int eventID, Func<string> getMessage)
			{
				// The delegate runs only if the switch admits this level, so costly formatting is
				// skipped when filtered out; a null message is traced as empty.
				if (_TraceSource.Switch.ShouldTrace(traceEventType))
				{
					_TraceSource.TraceEvent(traceEventType, eventID, getMessage() ?? string.Empty);
					}
				}

			[Conditional("TRACE")]
			public static void EmittedDiagnostic(IDiagnostic diagnostic)
			{
				TraceEvent(TraceEventType.Information, EmittedDiagnosticEventID, () =>
					$"Emitted diagnostic '{_FormatObject(diagnostic)}'."
					);
				}

			[Conditional("TRACE")]
			internal static void EvaluatingExpression(IDDMExpression expression)
			{
				TraceEvent(TraceEventType.Information, EvaluatingEventID, () =>
					$"Evaluating: '{_FormatObject(expression)}'.");
				}

			[Conditional("TRACE")]
			internal static void EvaluatedExpression(IDDMExpression expression, object result)
			{
				TraceEvent(TraceEventType.Information, EvaluatedEventID, () =>
					$"Evaluated: '{_FormatObject(expression)}' -> '{_FormatObject(result)}'.");
				}

			[Conditional("TRACE")]
			internal static void EvaluatingRelevanceExpression(IDDMExpression expression)
			{
				TraceEvent(TraceEventType.Information, EvaluatingEventID, () =>
					$"Evaluating rel: {_FormatObject(expression)}");
				}

			[Conditional("TRACE")]
			internal static void EvaluatedRelevanceExpression(IDDMExpression expression, bool result)
			{
				TraceEvent(TraceEventType.Information, EvaluatedEventID, () =>
					$"Evaluated rel: '{_FormatObject(expression)}' -> '{result}'");
				}

			[Conditional("TRACE")]
			internal static void FailedToEvaluateExpression(IDDMExpression expression, Exception xEx = null)
			{
				// The message is traced first and the exception follows as a separate event with
				// ExceptionEventID; a null exception still yields an empty error event.
				TraceEvent(TraceEventType.Error, FailedToEvaluateExpressionEventID, () =>
					$"Failed to evaluated expression '{_FormatObject(expression)}'.");
				WriteException(xEx);
				}

			[Conditional("TRACE")]
			internal static void FailedToIncludeVariable(IDDMElement variable)
			{
				Func<string> msgFunc =
					() => $"Failed to include variable '{_FormatObject(variable)}'. Cannot add variable after rulesets.";

				TraceEvent(TraceEventType.Error, FailedToIncludeVariableEventID, msgFunc);
				// Also written to the console outside the switch check, so it shows even when the
				// level filters the error out; the message is built a second time for this.
				System.Console.WriteLine(msgFunc());
				}

			[Conditional("TRACE")]
			internal static void EvaluatingVariable(IDDMVariable variable)
			{
				TraceEvent(TraceEventType.Information, EvaluatingEventID, () =>
					$"var {_FormatObject(variable)}");
				}

			[Conditional("TRACE")]
			internal static void EvaluatedVariable(IDDMVariable variable, object result)
			{
				TraceEvent(TraceEventType.Verbose, EvaluatedEventID, () =>
					$"var {_FormatObject(variable)} -> '{_FormatObject(result)}'.");
				}

			[Conditional("TRACE")]
			internal static void Compiling(object item)
			{
				TraceEvent(TraceEventType.Verbose, CompilingEventID, () =>
					$"Compiling {_FormatObject(item)}");
				}

			[Conditional("TRACE")]
			internal static void Evaluating(object item)
			{
				TraceEvent(TraceEventType.Information, EvaluatingEventID, () =>
					$"{_FormatObject(item)}" ?? "");
				}

			[Conditional("TRACE")]
			internal static void Evaluated(object item, object result)
			{
				TraceEvent(TraceEventType.Information, EvaluatedEventID, () =>
					$"{_FormatObject(item)} -> '{_FormatObject(result)}'.");
				}

			[Conditional("TRACE")]
			internal static void Invoking(string functionName, object[] args)
			{
				Func<string> argsFunc = () =>
				{
					// Each argument goes through _FormatObject, so Invoking f with 1 and null logs
					// "Invoking f(1,<null>)"; a null array gives empty parentheses.
					string argsString = args != null ? string.Join(",", args.Select(x => _FormatObject(x))) : string.Empty;
					return $"Invoking {functionName}({argsString})";
				};

				TraceEvent(TraceEventType.Information, EvaluatingEventID, argsFunc);
				}

			[Conditional("TRACE")]
			internal static void Invoked(string functionName, object[] args, object result)
			{
				Func<string> argsFunc = () =>
				{
					string argsString = args != null ? string.Join(",", args.Select(x => _FormatObject(x))) : string.Empty;
					return $"Invoked {functionName}({argsString}) -> '{_FormatObject(result)}'.";
				};

				TraceEvent(TraceEventType.Information, EvaluatedEventID, argsFunc);
				}

			[Conditional("TRACE")]
			internal static void FailedToCompileExpression(string expression, Exception xEx = null)
			{
				TraceEvent(TraceEventType.Error, FailedToCompileExpressionEventID, () =>
					$"Failed to compile expression '{expression}'.");
				WriteException(xEx);
				}

			[Conditional("TRACE")]
			internal static void FailedToResolveFunction(string prefix, string name, System.Xml.XPath.XPathResultType[] argTypes)
			{
				Func<string> msgFunc = () =>
				{
					System.Text.StringBuilder sb	= new System.Text.StringBuilder();
					if (!string.IsNullOrWhiteSpace(prefix))
					{
						sb.AppendFormat("{0}:", prefix);
						}
					sb.Append(name);
					// With prefix "ns", name "f" and argument types Number and String, the text is
					// "ns:f(Number,String)"; a blank prefix drops the "ns:" part.
					sb.AppendFormat( "({0})", string.Join(",", argTypes.Select(x => x.ToString())));

					return $"Failed to resolve function '{ sb.ToString()}'.";
					};

				TraceEvent(TraceEventType.Error, FailedToResolveFunctionEventID, msgFunc);
				System.Console.WriteLine(msgFunc());
				}

			[Conditional("TRACE")]
			internal static void FailedToResolveVariable(string prefix, string name)
			{
				Func<string> msgFunc = () =>
				{
					System.Text.StringBuilder sb	= new System.Text.StringBuilder();
					// The name is printed in variable syntax: prefix "ns" and name "x" give
					// "$ns:x", and a blank prefix gives "$x".
					sb.Append("$");
					if (!string.IsNullOrWhiteSpace(prefix))
					{
						sb.AppendFormat("{0}:", prefix);
						}
					sb.Append(name);

					return $"Failed to resolve variable '{sb.ToString()}'.";
					};

				TraceEvent(TraceEventType.Error, FailedToResolveVariableEventID, msgFunc);
				System.Console.WriteLine(msgFunc());
				}

			[Conditional("TRACE")]
			internal static void TraceDeprecatedLanguage(string oldElement, string newElement, System.Xml.XmlNodeType nodeType = System.Xml.XmlNodeType.Element)
			{
				Func<string> msgFunc =
					() => string.Format("Language {0} '{1}' has been deprecated in favor of '{2}'.", nodeType, oldElement, newElement);

				TraceEvent(TraceEventType.Warning, DeprecatedLanguageElementEventID, msgFunc);
				System.Console.WriteLine(msgFunc());
				}

			/// <summary>
			/// Overload for the other request shape. The message is conditional, but the stopwatch
			/// is always started and returned so it can be handed to EndedEvaluation.
			/// </summary>
			public static Stopwatch StartedEvaluation(IDataRequest request, DDMEvaluationMode evalMode)
			{
				WriteInformation(string.Format("Started evaluation {0} {1}, Mode: '{2}', AppN: '{3}'",
					request.TaxType, request.TaxYear, evalMode, request.ApplicantID));
				return Stopwatch.StartNew();
				}

			internal static Stopwatch StartedEvaluation(IDDMRequest request)
			{
				Func<string> msgFunc = () => $"Started evaluation {_FormatObject(request?.Context)}.";
				TraceEvent(TraceEventType.Information, EvaluatingEventID, msgFunc);
				return Stopwatch.StartNew();
				}

			public static void EndedEvaluation(Stopwatch sw)
			{
				// This method is not conditional, so the stopwatch is always stopped; without
				// TRACE only the message is dropped.
				sw.Stop();
				Func<string> msgFunc = () => $"Ended evaluation. Elapsed: '{_FormatObject(sw)}'.";
				TraceEvent(TraceEventType.Information, 0, msgFunc);
				}

			internal static Stopwatch StartedParsing()
			{
				WriteInformation("Started parsing rules.");
				return Stopwatch.StartNew();
				}

			[Conditional("TRACE")]
			internal static void EndedParsing(Stopwatch sw)
			{
				// Because this method is conditional, builds without TRACE never stop the parsing
				// stopwatch; it is simply discarded.
				sw.Stop();
				WriteInformation($"Ended parsing rules. Elapsed: '{_FormatObject(sw)}'.");
				}

			internal static Stopwatch StartedCompiling()
			{
				WriteInformation("Started compiling rules.");
				return Stopwatch.StartNew();
				}

			[Conditional("TRACE")]
			internal static void EndedCompiling(IDataRules rules, Stopwatch sw)
			{
				sw.Stop();
				Func<string> msgFunc = () =>
				{
					// With no rules only the elapsed time is reported.
					if (rules == null)
						return $"Ended compiling rules. Elapsed: '{sw.Elapsed}'.";
					// Only elements of type ruleset are counted. With 5 rulesets of which 3
					// compiled, the message reads "Ended compiling 3 rules." followed by "WARNING:
					// 2 rules did not compile." The query is enumerated once per count.
					var rulesets	= rules.Elements.Where(x => x.Type == "ruleset");
					var nCompiled	= rulesets.Count(x => x.IsCompiled);
					var nRulesets	= rulesets.Count();

					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					sb.AppendFormat("Ended compiling {0} rules.", nCompiled).AppendLine();
					if (nCompiled < nRulesets)
						sb.AppendFormat("WARNING: {0} rules did not compile.", nRulesets - nCompiled).AppendLine();
					sb.AppendFormat("Elapsed: '{0}'.", sw.Elapsed);

					return sb.ToString();
					};

				TraceEvent(TraceEventType.Information, 0, msgFunc);
				}

			[Conditional("TRACE")]
			internal static void DumpContext(IDDMEvaluationContext context)
			{
				Func<string> contextFunc = () =>
				{
					System.Text.StringBuilder sb	= new System.Text.StringBuilder();
					// VariablesInContext is enumerated twice, once for the count and once for the
					// listing.
					sb.AppendLine($"Context: {context.TaxMode} {context.Year} ({context.VariablesInContext.Count()} variables)");

					foreach (IDDMVariable variable in context.VariablesInContext)
					{
						sb.AppendLine($"${variable.Identifier} ({variable.VariableType})");
						}
					return sb.ToString();
					};

				TraceEvent(TraceEventType.Verbose, ContextDumpEventID, contextFunc);
				}

			[Conditional("TRACE")]
			internal static void DumpRegisteredFunctions(IEnumerable<Evaluation.Functions.BaseFunction> functions)
			{
				Func<string> functionFunc = () =>
				{
					System.Text.StringBuilder sb	= new System.Text.StringBuilder();
					// Sorted by name, then by minimum and maximum argument counts, so overloads of
					// one name appear together and in a stable order.
					foreach (var function in functions.OrderBy(x => x.FunctionName).ThenBy(x => x.Minargs).ThenBy(x => x.Maxargs))
					{
						sb.AppendLine($"Function: {_FormatObject(function)}");
						}
					return sb.ToString();
					};

				// A null sequence traces nothing.
				if (functions != null)
					TraceEvent(TraceEventType.Verbose, ContextDumpEventID, functionFunc);
				}

			[Conditional("TRACE")]
			internal static void OnNavigatorMove(ILocation location)
			{
				TraceEvent(TraceEventType.Verbose, 0, () => $"OnNavigatorMove from '{_FormatObject(location)}'.");
				}

			[Conditional("TRACE")]
			internal static void OnNavigatorMoved(ILocation location)
			{
				TraceEvent(TraceEventType.Verbose, 0, () => $"OnNavigatorMoved to '{_FormatObject(location)}'.");
				}

			[Conditional("TRACE")]
			internal static void ForEachIteration(IDDMDocumentNavigator navigator)
			{
				TraceEvent(TraceEventType.Information, ForEachThisEventID, () => $"foreach on {_FormatObject(navigator)}");
				}

			[Conditional("TRACE")]
			internal static void Adding(decimal? value, ILocation location)
			{
				// The m and d suffixes mark decimal and double values in the log; the int overload
				// has no suffix.
				TraceEvent(TraceEventType.Verbose, PerformingSumEventID, () =>
					$"adding '{_FormatObject(value)}m' from '{_FormatObject(location)}'");
				}

			[Conditional("TRACE")]
			internal static void Adding(double? value, ILocation location)
			{
				TraceEvent(TraceEventType.Verbose, PerformingSumEventID, () =>
					$"adding '{_FormatObject(value)}d', from '{_FormatObject(location)}'");
				}

			[Conditional("TRACE")]
			internal static void Adding(int? value, ILocation location)
			{
				TraceEvent(TraceEventType.Verbose, PerformingSumEventID, () =>
					$"adding '{_FormatObject(value)}' from '{_FormatObject(location)}'");
				}

			[Conditional("TRACE")]
			internal static void WriteException(Exception ex)
			{
				// A null exception still produces an error event, with an empty message.
				TraceEvent(TraceEventType.Error, ExceptionEventID, () => ex?.ToString() ?? string.Empty);
				}

			/// <summary>
			/// Turns any trace argument into readable text. Type checks run in order and the first
			/// match wins, so an object matching several branches takes the earlier one. A
			/// navigator is printed by recursing on its current location.
			/// </summary>
			private static string _FormatObject(object obj)
			{
				System.Text.StringBuilder sb	= new System.Text.StringBuilder();

				if (obj != null)
				{
					if (obj is System.Xml.XPath.XPathNodeIterator)
					{
						System.Xml.XPath.XPathNodeIterator iter = obj as System.Xml.XPath.XPathNodeIterator;
						int count = iter.Count;

						// For example, an iterator over two navigators at locations A and B prints
						// "2 nodes: {A}{B}"; nodes that are not document navigators are counted
						// but not listed.
						sb.AppendFormat("{0} nodes", count);
						if (count > 0)
						{
							sb.Append(": ");
							foreach (IDDMDocumentNavigator item in iter.OfType<IDDMDocumentNavigator>())
								sb.AppendFormat("{{{0}}}", IDT.PrintLocation(item.GetCurrentLocation()));
							}
						}
					else if (obj is IDiagnostic)
					{
						sb.Append(XmlEvaluationResult.XmlDiagnostic.BuildFrom(obj as IDiagnostic).AsXmlString());
						}
					else if (obj is XmlEvaluationResult.ISerializer<IDiagnostic>)
					{
						sb.Append((obj as XmlEvaluationResult.ISerializer<IDiagnostic>).AsXmlString());
						}
					else if (obj is IDDMExpression)
						sb.Append((obj as IDDMExpression).Expression);
					else if (obj is IDDMElement)
						sb.Append(obj.ToString());
					else if (obj is IDDMDocumentNavigator)
						sb.Append(_FormatObject((obj as IDDMDocumentNavigator).GetCurrentLocation()));
					else if (obj is IDDMVariable)
						sb.AppendFormat("${0}", (obj as IDDMVariable).Identifier);
					else if (obj is IdentifierPath)
						sb.Append(IDT.PrintPath(obj as IdentifierPath));
					else if (obj is ILocation)
						sb.Append(IDT.PrintLocation(obj as ILocation));
					else if (obj is Identifier)
						sb.Append(IDT.Print(obj as Identifier));
					else if (obj is Evaluation.Functions.BaseFunction)
					{
						Evaluation.Functions.BaseFunction function = obj as Evaluation.Functions.BaseFunction;
						// Prints the function name followed by its comma-joined argument types,
						// the same shape used when functions are dumped.
						sb.AppendFormat("{0}({1})", function.FunctionName, string.Join(",", function.ArgTypes.Select(x => x.ToString())));
						}
					else if (obj is Stopwatch)
						sb.Append((obj as Stopwatch).Elapsed);
					else if (obj is IDDMEvaluationContext)
					{
						IDDMEvaluationContext context = obj as IDDMEvaluationContext;
						// Matches the wording of the public StartedEvaluation overload, so both
						// request shapes log alike.
						sb.AppendFormat("Context: {0} {1}, Mode: '{2}', AppN: '{3}'", 
							context.TaxMode, context.Year, context.EvaluationMode, context.CurrentApplicant);
						}
					else
						sb.Append(obj.ToString());
					}

				// A null object, or one whose text is empty, prints as "<null>".
				if (sb.Length == 0)
					sb.Append(_Null);

				return sb.ToString();
				}
			}
		#endregion
		}
	}
