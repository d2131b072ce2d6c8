/*
 * Moves return data between its xReturnData object form and XML through DataContractSerializer.
 * Writing first cuts string values of globals, page fields and nested children at the first
 * control character U+0000 to U+0008, then splits table loops and serializes. Reading deserializes
 * and then splits table loops, so both directions give the same table layout. Splitting runs only
 * for tax year 2022 and later, breaks a table whose rows repeat field IDs into consecutive copies,
 * and numbers new copies above every instance already in the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Modules.TX.Map.EFILE.Extensions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable.Calc;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Result;

#nullable enable

namespace Modules.TX.Map.EFILE.Converters
{
	public class xReturnDataConverter
		: IDataConverter<xReturnData, XElement>
		, IDataConverter<XElement, xReturnData>
	{
		private static readonly char[] CharactersToDiscard =
		{
			'\u0000','\u0001','\u0002','\u0003','\u0004','\u0005','\u0006','\u0007','\u0008',
		};

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext? context)
		{
			return this.ImplementsConversion(sourceType, destinationType);
		}

		public object? Convert(Type sourceType, object? source, Type destinationType, IConversionContext? context)
		{
			object? destination = null;

			if (CanConvert(sourceType, destinationType, context))
			{
				if (source is XElement xElementSource)
				{
					destination = Convert(xElementSource, Null.As<xReturnData>(), context);
				}
				else if (source is xReturnData xrdSource)
				{
					destination = Convert(xrdSource, Null.As<XElement>(), context);
				}
			}

			return destination;
		}

		public XElement? Convert(xReturnData? source, XElement? destination, IConversionContext? context)
		{
			// Cleaning runs before splitting so the copied tables and the XML carry the cut
			// values; the source object is changed in place.
			CleanGlobals(source);
			CleanData(source);
			SplitTableLoops(source!, context);

			var serializer = new DataContractSerializer(typeof(xReturnData));
			destination = serializer.WriteToXElement(source, CreateWriterSettings());
			return destination;
		}

		public xReturnData? Convert(XElement? source, xReturnData? destination, IConversionContext? context)
		{
			var serializer = new DataContractSerializer(typeof(xReturnData));
			destination = serializer.ReadFromXElement<xReturnData>(source);
			destination = SplitTableLoops(destination!, context);
			return destination;
		}

		private static void CleanGlobals(xReturnData data)
		{
			for (var i = 0; i < data.Globals.Count; i++)
			{
				var global = data.Globals[i];
				if (global.Type == ValType.String)
				{
					var value = global.Value as string;
					if (value != null)
					{
						var stopIndex = value.IndexOfAny(CharactersToDiscard);
						if (stopIndex >= 0)
						{
							global.Value = value.Substring(0, stopIndex);
						}
					}
				}
			}
		}

		private static void CleanData(xReturnData data)
		{
			for (var i = 0; i < data.Pages.Count; i++)
			{
				for (var j = 0; j < data.Pages[i].Fields.Count; j++)
				{
					var field = data.Pages[i].Fields[j];
					if (field.Type == ValType.String)
					{
						var value = field.Value as string;
						if (value != null)
						{
							var stopIndex = value.IndexOfAny(CharactersToDiscard);
							if (stopIndex >= 0)
							{
								field.Value = value.Substring(0, stopIndex);
							}
						}
					}
					// Children are cleaned whatever the parent's type, since CleanFields checks
					// each child's own type.
					CleanFields(field.Children);
				}
			}
		}

		private static void CleanFields(IEnumerable<xField>? fields)
		{
			if (fields == null)
			{
				return;
			}
			foreach (var field in fields)
			{
				var value = field.Value as string;
				if (field.Type == ValType.String && value != null)
				{
					var stopIndex = value.IndexOfAny(CharactersToDiscard);
					if (stopIndex >= 0)
					{
						field.Value = value.Substring(0, stopIndex);
					}
				}
				CleanFields(field.Children);
			}
		}

		private static XmlWriterSettings CreateWriterSettings()
		{
			// Indentation is on only in debug configuration.
			var settings = new XmlWriterSettings()
			{
				Encoding = Encoding.UTF8,
				Indent = ConfigValues.Instance.IsDebug,
			};
			return settings;
		}

		private static xReturnData SplitTableLoops(xReturnData xrd, IConversionContext? context)
		{
			if (context.GetTaxYear() >= 2022)
			{
				var instGen = CreateInstanceGenerator(xrd);
				// Lazy, so form schemas load at most once per call and only when a table with
				// repeated IDs is found.
				var lazyFormLookup = new Lazy<ILookup<string, xTaxForm>>(() => GetFormSchemas(context));

				foreach (xPage xp in xrd.Pages)
				{
					for (var i = 0; i < xp.Fields.Count; i++)
					{
						if (xp.Fields[i].Code == CalcValueCode.Table_Start)
						{
							if (xp.Fields[i].Children.GroupBy(f => f.ID).Any(g => g.MoreThan(1)))
							{
								var table = xp.Fields[i];
								// The original table keeps any instance it has; its rows are moved
								// out and given back, starting with this table.
								table.Instance ??= (short)instGen.NextInstance;
								var originalRows = new List<xField>(table.Children);
								table.Children.Clear();

								// Takes the first table field with children and a matching ID from
								// the page's forms ordered by page; a null lookup or no match
								// gives null and the ID-repeat fallback.
								var storedFields = lazyFormLookup.Value?[xp.ID]
									.OrderBy(_form => _form.Page)
									.SelectMany(_form => _form.Fields.Where(_field => _field.Type == FieldType.Table && _field.Children?.Count > 0))
									.FirstOrDefault(_field => _field.ID == table.ID);

								if (storedFields != null)
								{
									var order = -1;

									foreach (var field in originalRows)
									{
										// A row opens a new copy when its schema position is not
										// after the previous row's: schema A,B,C and rows
										// A,B,C,A,B give 0,1,2,0,1 and two tables. An ID absent
										// from the schema gets -1 and always opens a copy.
										var tagOrder = storedFields.Children.FindIndex(f => f.ID == field.ID);

										if (tagOrder <= order)
										{
											table = CopyFieldInfo(table);
											table.Instance = (short)instGen.NextInstance;
											// Inserting at ++i places each copy after the previous
											// one and moves the loop past it, so copies are not
											// examined again.
											xp.Fields.Insert(++i, table);
										}

										order = tagOrder;
										table.Children.Add(field);
									}
								}
								else
								{
									foreach (var field in originalRows)
									{
										// Without a schema, a repeated ID in the current table
										// starts a copy, so rows A,B,A,B become two tables of A,B.
										if (table.Children.Any(f => f.ID == field.ID))
										{
											table = CopyFieldInfo(table);
											table.Instance = (short)instGen.NextInstance;
											xp.Fields.Insert(++i, table);
										}

										table.Children.Add(field);
									}
								}
							}
						}
					}
				}
			}

			return xrd;
		}

		private static ILookup<string, xTaxForm>? GetFormSchemas(IConversionContext? context)
		{
			string? mappingPackageName = Configure.GetMappingPackageName("EF", context);

			var lookup = MappingCore.GetMappingPackageFile(
				context.GetTaxType(), context.GetTaxYear(),
				context.GetVersion(), mappingPackageName
			).GetFormSchemas();
			return lookup;
		}

		/// <summary>
		/// Copies header data with an empty child list; the Instance + 1 set here is replaced by
		/// the generator's value at both call sites.
		/// </summary>
		private static xField CopyFieldInfo(xField source)
		{
			var destination = new xField
			{
				Code = source.Code,
				ID = source.ID,
				Instance = (short)(source.Instance + 1),
				Type = source.Type,
				Value = source.Value,
				Children = new List<xField>(),
			};
			return destination;
		}

		/// <summary>
		/// Seeds the generator one above the highest instance on any page or field at any depth:
		/// pages 1 and 2 with a nested field of 5 give 6, and no instances at all give 1.
		/// </summary>
		private static InstanceGenerator CreateInstanceGenerator(xReturnData xrd)
		{
			var instGen = new InstanceGenerator(
				(Enumerable.Max(
					Enumerable.Concat(
						xrd.Pages.Select(p => p.Instance),
						xrd.Pages.Select(p => MaxInstance(p.Fields))
					)
				) ?? 0) + 1
			);
			return instGen;
		}

		/// <summary>
		/// Null for a null or empty list; otherwise the largest non-null instance among the fields
		/// and, recursively, their children.
		/// </summary>
		private static short? MaxInstance(IEnumerable<xField>? fields)
		{
			return (fields == null) ? null
				: fields.Select(f => MaxNullables(f.Instance, MaxInstance(f.Children))).Max();
		}

		private static short? MaxNullables(short? x, short? y)
		{
			return x.HasValue ?
				(y.HasValue ? Math.Max(x.Value, y.Value) : x.Value)
				: (y ?? null);
		}
	}
}
