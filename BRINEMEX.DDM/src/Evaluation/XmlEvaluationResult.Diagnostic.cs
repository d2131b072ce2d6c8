/*
 * Serializes diagnostics and locations to and from small XML fragments. XmlDiagnostic is the
 * builder, the finished diagnostic and its serializer in one object. Its setters change the
 * instance and return it for chaining, and Build returns that same object once a descriptor id is
 * set. AsXmlString writes a diag element and Read fills the instance from one. XmlLocation wraps
 * another ILocation and uses IDT to parse it from, or print it to, the text of a loc element.
 */
namespace BRINEMEX.DDM.Evaluation
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;

	using BRINEMEX.DDM.Evaluation.Diagnostics;
	using BRINEMEX.DDM.IO;
	using BRINEMEX.Infrastructure;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;

	internal static partial class XmlEvaluationResult
	{
		internal class XmlDiagnostic : ISerializer<IDiagnostic>, IDiagnosticBuilder, IDiagnostic
		{

			#region IDiagnosticBuilder Members

			/// <summary>
			/// Scans every element to the end of the reader. Each arg adds its text, a diag element
			/// supplies the A and ID attributes and an optional J, and the content of a loc element
			/// is parsed into a location. A missing or non-numeric A makes int.Parse throw.
			/// </summary>
			public IDiagnostic Read(XmlReader reader)
			{
				if (reader != null)
				{
					var args = new List<string>();
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.LocalName)
							{
							case Name.Argument:
								args.Add(reader.ReadString());
								break;

							case Name.IDiagnostic:
								SetApplicantId(int.Parse(reader.GetAttribute(Name.ApplicantId)));
								SetDescriptorId(reader.GetAttribute(Name.DescriptorId));

								// Unlike the suffix check in addDiag, Enum.TryParse here also
								// accepts numeric text, and a J value that does not parse is
								// ignored.
								var jurisdiction = reader.GetAttribute(Name.Jurisdiction);
								if (
									!string.IsNullOrEmpty(jurisdiction)
									&& Enum.TryParse(jurisdiction, out TaxJurisdiction j)
								)
									SetJurisdiction(j);

								break;

							case Name.Location:
								SetLocation(DiagnosticLocationBuilder.FromString(DDMXMLSerializer.ReadContent(reader.ReadSubtree())));
								break;
							}
						}
					}
					// Arguments come back as strings and empty ones are dropped, so a round trip
					// through AsXmlString does not keep argument types.
					AddArguments(args.Where(x => !string.IsNullOrEmpty(x)).ToArray());
				}

				return this;
			}

			#endregion

			#region ILocalizable Members

			public int ApplicantID { get; private set; }

			#endregion

			#region IDiagnostic Members

			public object[] Arguments => _Arguments;
			private object[] _Arguments;

			public string DescriptorId { get; private set; }

			public TaxJurisdiction? Jurisdiction { get; private set; }

			/// <summary>
			/// No actions are ever attached.
			/// </summary>
			public IEnumerable<IDiagnosticAction> GetActions => Enumerable.Empty<IDiagnosticAction>();

			public ILocation GetLocation { get; private set; }

			#endregion

			#region IDiagnosticBuilder Members

			/// <summary>
			/// Appends to any earlier arguments by copying both into a new array. Null or empty
			/// input leaves the current array untouched, and that array may still be null.
			/// </summary>
			public IDiagnosticBuilder AddArguments(params object[] arguments)
			{
				if ((arguments != null) && (arguments.Length > 0))
				{
					var update = new List<object>();
					if (_Arguments != null)
						update.AddRange(_Arguments);

					update.AddRange(arguments);
					_Arguments = update.ToArray();
				}
				return this;
			}

			public IDiagnostic Build()
				=> (DescriptorId == null) ? null : this;

			/// <summary>
			/// Null or whitespace ids are ignored, so an id, once set, cannot be cleared.
			/// </summary>
			public IDiagnosticBuilder SetDescriptorId(string descriptorId)
			{
				if (!string.IsNullOrWhiteSpace(descriptorId))
					this.DescriptorId = descriptorId;
				return this;
			}

			public IDiagnosticBuilder SetApplicantId(int applicantId)
			{
				this.ApplicantID = applicantId;
				return this;
			}

			public IDiagnosticBuilder SetLocation(ILocation location)
			{
				this.GetLocation = location;
				return this;
			}

			public IDiagnosticBuilder SetJurisdiction(TaxJurisdiction? jurisdiction)
			{
				this.Jurisdiction = jurisdiction;
				return this;
			}

			#endregion

			/// <summary>
			/// Instances come from GetBuilder or BuildFrom.
			/// </summary>
			protected XmlDiagnostic() { }

			/// <summary>
			/// Copies another diagnostic: the argument array is rebuilt, but the location object is
			/// shared with the source.
			/// </summary>
			protected XmlDiagnostic(IDiagnostic other)
			{
				if (other != null)
				{
					this.SetApplicantId(other.ApplicantID);
					this.SetDescriptorId(other.DescriptorId);
					this.SetLocation(other.GetLocation);
					this.AddArguments(other.Arguments);
					this.Jurisdiction = other.Jurisdiction;
				}
			}

			public static XmlDiagnostic GetBuilder() => new XmlDiagnostic();

			public static XmlDiagnostic BuildFrom(IDiagnostic other) => new XmlDiagnostic(other);

			#region ISerializer<IDiagnostic> Members

			/// <summary>
			/// Returns null when there is no descriptor id. Otherwise it yields, for example,
			/// &lt;diag A="1" ID="DS001"&gt;&lt;arg&gt;x&lt;/arg&gt;&lt;/diag&gt;, adding J, loc
			/// and arg only when they are present.
			/// </summary>
			public string AsXmlString()
			{
				string asString = null;
				if (!string.IsNullOrWhiteSpace(this.DescriptorId))
				{
					var root = new XElement(Name.IDiagnostic,
						new XAttribute(Name.ApplicantId, this.ApplicantID),
						new XAttribute(Name.DescriptorId, this.DescriptorId));

					if (this.Jurisdiction != null)
						root.Add(new XAttribute(Name.Jurisdiction, this.Jurisdiction.Value));

					if (this.GetLocation != null)
						root.Add(new XElement(Name.Location, IDT.PrintLocation(this.GetLocation)));

					if ((this.Arguments != null) && this.Arguments.Any())
						root.Add(from x in this.Arguments select new XElement(Name.Argument, x));

					asString = root.ToString();
				}

				return asString;
			}

			#endregion
		}

		/// <summary>
		/// While no location is wrapped, applicant and plan fall back to 1 and the paths to null.
		/// </summary>
		[DebuggerDisplay("{_DebuggerDisplay,nq}")]
		internal class XmlLocation : ISerializer<ILocation>, ILocation
		{
			#region ILocation Members

			public short ApplicantID => this._UnderlyingLocation?.ApplicantID ?? 1;

			public short PlanID => this._UnderlyingLocation?.PlanID ?? 1;

			public IdentifierPath GetTocPath => this._UnderlyingLocation?.GetTocPath;

			public IdentifierPath GetFieldPath => this._UnderlyingLocation?.GetFieldPath;

			#endregion

			#region ISerializer<ILocation> Members

			public string AsXmlString()
				=> new XElement(Name.Location, IDT.PrintLocation(this)).ToString();

			/// <summary>
			/// Stops at the first loc element whose text IDT parses into a location, and returns
			/// null if none does. If a location is already held, it returns itself without parsing.
			/// </summary>
			public ILocation Read(XmlReader reader)
			{
				if (reader != null)
				{
					var found = (this._UnderlyingLocation != null);
					while (reader.Read() && !found)
					{
						if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == Name.Location))
						{
							this._UnderlyingLocation = IDT.ParseLocation(reader.ReadElementContentAsString());
							found = (this._UnderlyingLocation != null);
						}
					}
				}
				return (this._UnderlyingLocation == null) ? null : this;
			}

			#endregion

			protected XmlLocation() { }

			protected XmlLocation(string location)
			{
				this._UnderlyingLocation = IDT.ParseLocation(location);
			}

			protected XmlLocation(ILocation other)
			{
				this._UnderlyingLocation = other;
			}

			internal static XmlLocation GetBuilder() => new XmlLocation();

			internal static XmlLocation BuildFrom(ILocation other) => new XmlLocation(other);

			/// <summary>
			/// Parses at once, and a string that does not parse still yields a wrapper, one that
			/// reports the fallback values.
			/// </summary>
			internal static XmlLocation Deserialize(string location) => new XmlLocation(location);

			protected ILocation _UnderlyingLocation { get; private set; }

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string _DebuggerDisplay => AsXmlString();
		}
	}
}
