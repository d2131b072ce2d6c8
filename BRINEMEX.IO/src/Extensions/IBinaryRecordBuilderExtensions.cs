/*
 * Extension helpers write values into an IBinaryRecordBuilder and return the same builder so calls
 * can chain. A null builder or null input leaves the builder unchanged. AddValues passes the
 * values with IDs 1, 2 and 0 through AddValue. SetEnumValue asks the factory which field of the
 * record takes an enum or flag.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.IO.Extensions
{
	public static class IBinaryRecordBuilderExtensions
	{
		public static IBinaryRecordBuilder AddValue(this IBinaryRecordBuilder builder, IValueData value)
		{
			if (value != null && builder != null)
			{
				builder.SetField(value.ID, value.Value);
			}
			return builder;
		}

		public static IBinaryRecordBuilder AddValues(this IBinaryRecordBuilder builder, IEnumerable<IValueData> values)
		{
			if (builder != null && values != null && values.Any())
			{
				IValueData addDocListValue = values.FirstOrDefault(v => (v.ID == 1));
				IValueData dontAddDocListValue = values.FirstOrDefault(v => (v.ID == 2));
				// When values with both ID 1 and ID 2 exist and either is boolean (ID 1 is checked
				// first), that flag decides alone. If it is true, the other value is added: for
				// example, ID 2 = true adds the ID 1 value. If it is false, nothing is added, and
				// the early return also skips ID 0.
				if (addDocListValue != null && dontAddDocListValue != null)
				{
					IValueData flagValue = new IValueData[] { addDocListValue, dontAddDocListValue }.FirstOrDefault(x => x.Type == ValType.xBoolean);
					if (flagValue != null) //prefer the boolean flag if there is one
					{
						if (Conversion.ConvertToBooleanSafe(flagValue.Value))
						{
							AddValue(builder, flagValue.ID == 2 ? addDocListValue : dontAddDocListValue);
						}
						return builder;
					}
				}
				// Without a deciding flag both values are added, and AddValue ignores a missing
				// one.
				AddValue(builder, addDocListValue);
				AddValue(builder, dontAddDocListValue);

				IValueData typeIDValue = values.FirstOrDefault(v => (v.ID == 0));
				AddValue(builder, typeIDValue);
			}
			return builder;
		}

		public static IBinaryRecordBuilder SetEnumValue(this IBinaryRecordBuilder builder, IBinaryRecordFactory factory, int? value)
		{
			if (builder != null && value.HasValue)
			{
				KeywordDataType[] dataTypes = new KeywordDataType[] { KeywordDataType.Enum, KeywordDataType.Flag };
				// Field1 is used when its type is Enum or Flag, and Field2 is tried only
				// otherwise. When neither fits, the value is dropped.
				KeywordDataType? type = factory.GetFieldType(builder.ID, (byte)PartKey.Field1);
				if (type != null && dataTypes.Contains(type.Value))
				{
					builder.SetField((byte)PartKey.Field1, value.Value);
					return builder;
				}
				type = factory.GetFieldType(builder.ID, (byte)PartKey.Field2);
				if (type != null && dataTypes.Contains(type.Value))
				{
					builder.SetField((byte)PartKey.Field2, value.Value);
				}
			}
			return builder;
		}
	}
}
