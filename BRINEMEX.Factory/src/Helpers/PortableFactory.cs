/*
 * Converts deserialized x-prefixed objects into the factory's runtime types. Structures have two
 * targets: CreateStructure builds live structures with notes and visibility flags, while
 * CreateStructureItem builds plain structure items of the kind InterviewFactory lays out; each
 * recurses through children and maps values through a matching pair of switches on ValType.
 * Globals and toc entries are converted one to one in source order, and both value families share
 * CreateValidation.
 */
namespace BRINEMEX.Factory.Helpers
{
	using System;
	using System.Collections.Generic;
	using BRINEMEX.Portable.Common;
	using BRINEMEX.Portable.Data;
	using BRINEMEX.Factory.Objects;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;
	using BRINEMEX.Infrastructure.Keywords;

	public static class PortableFactory
	{
		/// <summary>
		/// Uses a collection of <see cref="xGlobal"/> to create a colleciton of <see cref="IGlobalLive"/>.
		/// </summary>
		/// <param name="source">A collection of <see cref="xGlobal"/>.</param>
		/// <returns>An enuyerable of <see cref="IGlobalLive"/>.</returns>
		public static IEnumerable<IGlobalLive> CreateGlobals(IEnumerable<xGlobal> source)
		{
			var lst = new List<IGlobalLive>();
			foreach (var s in source)
			{
				lst.Add(new GlobalLive(s.Key, s.Val, s.Shared, s.Type, s.Expression));
			}
			return lst;
		}

		/// <summary>
		/// Uses a collection of <see cref="xToc"/> to create a colleciton of <see cref="ITocLive"/>.
		/// </summary>
		/// <param name="source">A collection of <see cref="xToc"/>.</param>
		/// <returns>An enuyerable of <see cref="ITocLive"/>.</returns>
		public static IEnumerable<ITocLive> CreateItems(IEnumerable<xToc> source)
		{
			var lst = new List<ITocLive>();
			foreach (var s in source)
			{
				lst.Add(CreateItem(s));
			}
			return lst;
		}

		/// <summary>
		/// The node is built first and given its display and state flags, then children are
		/// converted depth-first, so each subtree is complete before it is attached.
		/// </summary>
		public static ITocLive CreateItem(xToc item)
		{
			var i = new TocLive(item.ID, item.Type, item.Index, item.MaxOccurs, item.Page, item.Expressions);

			i.Label = item.Label;
			i.Tooltip = item.Tooltip;
			i.IsRelevant = item.IsRelevant;
			i.IsEnabled = item.IsEnabled;
			i.IsVisible = item.IsVisible;
			i.Value = item.Value;

			foreach (var child in item.Children)
			{
				i.AddChild(CreateItem(child));
			}

			return i;
		}

		public static IEnumerable<IStructureLive> CreateStructures(IEnumerable<xStructure> source)
		{
			var lst = new List<IStructureLive>();
			foreach (var s in source)
			{
				lst.Add(CreateStructure(s));
			}
			return lst;
		}

		public static IStructureLive CreateStructure(xStructure source)
		{
			// A template is not built as a live structure: the same source is turned into a plain
			// structure item and wrapped, so its notes and its visible, removed and relevant flags
			// are not applied.
			if (source.Template)
				return new StructureWrapper(CreateStructureItem(source));

			var structure = new StructureLive(source.ID, source.MaxOccurs, null, CreateValues(source.Values), source.Expressions)
			{
				IsVisible = source.IsVisible,
				IsRemoved = source.IsRemoved,
				IsRelevant = source.IsRelevant
			};

			// A null notes list is allowed and simply adds no notes.
			if (source.Notes != null)
			{
				foreach (var n in source.Notes)
					structure.AddNote(n);
			}

			foreach (var item in source.Children)
			{
				structure.AddChild(CreateStructure(item));
			}

			return structure;
		}

		public static IEnumerable<IValueLive> CreateValues(IEnumerable<xValue> source)
		{
			var lst = new List<IValueLive>();
			foreach (var s in source)
			{
				lst.Add(CreateValue(s));
			}
			return lst;
		}

		public static IValueLive CreateValue(xValue source)
		{
			// The boxed Value is unboxed to the nullable type that matches the ValType, so a null
			// Value gives an empty value, while a boxed value of another type, such as an Int32
			// under xDecimal, throws InvalidCastException. A ValType with no case throws.
			switch (source.Type)
			{
				case ValType.xBoolean:
					return new ValueLiveBoolean(source.ID, source.Input, source.IsEnabled ,source.IsVisible, (Boolean?)source.Value, CreateValidation(source.Validation));
				case ValType.xDate:
					return new ValueLiveDate(source.ID, source.Input, source.IsEnabled, source.IsVisible, (DateTime?)source.Value, CreateValidation(source.Validation));
				case ValType.xDecimal:
					return new ValueLiveDecimal(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Decimal?)source.Value, CreateValidation(source.Validation));
				case ValType.xFloat:
					return new ValueLiveFloat(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Double?)source.Value, CreateValidation(source.Validation));
				case ValType.xInteger:
					return new ValueLiveInteger(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Int32?)source.Value, CreateValidation(source.Validation));
				case ValType.xEnum:
					return new ValueLiveEnum(source.ID, source.Input, source.IsEnabled, source.IsVisible, (UInt16?)source.Value, CreateValidation(source.Validation));
				case ValType.xString:
					// For strings the cast is a reference conversion, so null passes and any
					// non-string object throws.
					return new ValueLiveString(source.ID, source.Input, source.IsEnabled, source.IsVisible, (String)source.Value, CreateValidation(source.Validation));
				default:
					throw new Exception("Unrecognized value type: " + source.Type.ToString());
			}
		}

		public static IEnumerable<IValidationProperty> CreateValidation(IEnumerable<xValidationProperty> properties)
		{
			// A null list comes back as null rather than an empty list, so the difference between
			// no rules and an empty set is kept.
			if (properties == null)
				return null;

			var lst = new List<IValidationProperty>();
			foreach (var prp in properties)
			{
				// Each property's Type, Value, DescriptorID and Param are carried over in source
				// order.
				lst.Add(new ValidationProperty(prp.Type, prp.Value, prp.DescriptorID, param: prp.Param));
			}
			return lst;

		}

		public static IEnumerable<IStructureItem> CreateStructureItems(IEnumerable<xStructure> source)
		{
			var lst = new List<IStructureItem>();
			foreach (var s in source)
			{
				lst.Add(CreateStructureItem(s));
			}
			return lst;
		}

		public static IStructureItem CreateStructureItem(xStructure source)
		{
			// Children and values are converted first, recursively, and the new item receives the
			// finished lists; no flags or notes are carried over.
			return new StructureItem(source.ID, source.MaxOccurs, null, CreateStructureItems(source.Children), CreateValueItems(source.Values), source.Expressions);
		}

		public static IEnumerable<IValueItem> CreateValueItems(IEnumerable<xValue> source)
		{
			var lst = new List<IValueItem>();
			foreach (var s in source)
			{
				lst.Add(CreateValueItem(s));
			}
			return lst;
		}

		public static IValueItem CreateValueItem(xValue source)
		{
			// Mirrors CreateValue case for case but builds the plain value types, with the same
			// unboxing rules and the same exception for an unknown ValType.
			switch (source.Type)
			{
				case ValType.xBoolean:
					return new ValueBoolean(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Boolean?)source.Value, CreateValidation(source.Validation));
				case ValType.xDate:
					return new ValueDate(source.ID, source.Input, source.IsEnabled, source.IsVisible, (DateTime?)source.Value, CreateValidation(source.Validation));
				case ValType.xDecimal:
					return new ValueDecimal(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Decimal?)source.Value, CreateValidation(source.Validation));
				case ValType.xFloat:
					return new ValueFloat(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Double?)source.Value, CreateValidation(source.Validation));
				case ValType.xInteger:
					return new ValueInteger(source.ID, source.Input, source.IsEnabled, source.IsVisible, (Int32?)source.Value, CreateValidation(source.Validation));
				case ValType.xEnum:
					return new ValueEnum(source.ID, source.Input, source.IsEnabled, source.IsVisible, (UInt16?)source.Value, CreateValidation(source.Validation));
				case ValType.xString:
					return new ValueString(source.ID, source.Input, source.IsEnabled, source.IsVisible, (String)source.Value, CreateValidation(source.Validation));
				default:
					throw new Exception("Unrecognized value type: " + source.Type.ToString());
			}
		}
	}
}
