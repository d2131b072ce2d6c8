/*
 * Turns structure data into PortableFile objects by deserializing JSON held in a structure's
 * portable-file values. A single structure converts directly. A collection is either searched for
 * one structure, first by the context's path key and then by its ID key, or mapped to every
 * structure that converts. All routes end in TryConvert, which reports failure as null rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;
using Modules.T1.Conversions.FENVALIN.Extensions;
using Modules.T1.Conversions.FENVALIN.Tools;

namespace Modules.T1.Conversions.FENVALIN.Converters
{
	public class PortableFileConverter :
		IDataConverter<IStructureData, PortableFile>,
		IDataConverter<IEnumerable<IStructureData>, PortableFile>,
		IDataConverter<IEnumerable<IStructureData>, IEnumerable<PortableFile>>
	{
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public bool CanConvertTo(Type destinationType, IConversionContext context)
		{
			return CanConvert(typeof(IStructureData), destinationType, context)
				|| CanConvert(typeof(IEnumerable<IStructureData>), destinationType, context);
		}

		/// <summary>
		/// Dispatches on the runtime source and checks the single-structure case before the
		/// collection case; unsupported pairs, or a collection with any other destination, yield
		/// null.
		/// </summary>
		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object result = null;
			if (CanConvert(sourceType, destinationType, context))
			{
				if (source is IStructureData dataSource)
				{
					result = Convert(dataSource, null, context);
				}
				else if (source is IEnumerable<IStructureData> enumSource)
				{
					if (TypeHelper.Matches<PortableFile>(destinationType))
					{
						result = Convert(enumSource, Null.As<PortableFile>(), context);
					}
					else if (TypeHelper.Matches<IEnumerable<PortableFile>>(destinationType))
					{
						result = Convert(enumSource, Null.As<IEnumerable<PortableFile>>(), context);
					}
				}
			}
			return result;
		}

		public PortableFile Convert(IStructureData source, PortableFile destination, IConversionContext context)
		{
			destination = TryConvert(source, out PortableFile pf) ? pf : null;
			return destination;
		}

		public PortableFile Convert(IEnumerable<IStructureData> source, PortableFile destination, IConversionContext context)
		{
			destination = null;

			// The path lookup takes precedence: the first structure at that path that converts
			// wins, and the ID lookup runs only if none does.
			if (context.TryGetValue<string>("FetchStructurePath", out string path) && StructureDataHelper.TryParsePath(path, out IdentifierPath ip))
			{
				foreach (IStructureData isd in StructureDataHelper.LocateStructure(source, ip))
				{
					if (TryConvert(isd, out PortableFile pf))
					{
						destination = pf;
						break;
					}
				}
			}
			if (destination == null && context.TryGetValue<string>("FetchStructureID", out string id) && !string.IsNullOrEmpty(id))
			{
				foreach (IStructureData isd in StructureDataHelper.LocateStructureByID(source, id))
				{
					if (TryConvert(isd, out PortableFile pf))
					{
						destination = pf;
						break;
					}
				}
			}
			return destination;
		}

		public IEnumerable<PortableFile> Convert(IEnumerable<IStructureData> source, IEnumerable<PortableFile> destination, IConversionContext context)
		{
			// The query is lazy, so conversion happens when the result is enumerated and again on
			// each enumeration; structures that do not convert are dropped.
			destination = StructureDataHelper
				.EnumerateStructure(source)
				.Select(s => Convert(s, Null.As<PortableFile>(), context))
				.Where(pf => pf != null);
			return destination;
		}

		private static bool TryConvert(IStructureData source, out PortableFile result)
		{
			result = null;
			// Only structures whose ID carries the FENVALIN portable-file part are considered.
			if (source != null && IDT.HasPart(source.GetID, PartKey.FENVALINPortableFile))
			{
				// Values are visited in ID order and each successful deserialization overwrites
				// the previous one, so the highest-ID value that parses wins; an empty or failing
				// value leaves an earlier result in place.
				foreach (IValueData ivd in
					source.GetValues.OrderBy(v => v.ID)
					.Where(v => v.Type == ValType.vPortableFile))
				{
					string json = ivd.Value;
					if (!string.IsNullOrEmpty(json))
					{
						try
						{
							result = PortableFile.Deserialize(json);
						}
						catch (Exception)
						{
							// A bad value is only traced, so a structure with no parsable value
							// converts to null instead of throwing.
							Trace.WriteLine($"Failed to get PortableFile '{IDT.Print(source.GetID)}'");
						}
					}
				}
			}
			return result != null;
		}
	}
}
