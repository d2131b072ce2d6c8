/*
 * Builds the portable xData and xVal records. Items get their identifier through
 * CommonPort.CopyIdentifier, empty lists in place of null children or values, and always start
 * with IsRemoved false. Values keep their content as a string produced by ConvertToString.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.Factory.Library
{
	public static class DataFactory
	{
		public static xData CreateItem(Identifier id, List<xData> children, List<xVal> values, string page = null)
		{
			return new xData()
			{
				ID = CommonPort.CopyIdentifier(id),
				Page = page,
				Children = children ?? new List<xData>(),
				Values = values ?? new List<xVal>(),
				IsRemoved = false
			};
		}

		public static xVal CreateValue(byte field, ValType type, object value)
		{
			return new xVal()
			{
				ID = field,
				Type = type,
				Value = value.ConvertToString()
			};
		}
	}
}
