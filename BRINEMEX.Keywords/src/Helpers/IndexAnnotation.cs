/*
 * Attaches an integer index to an XElement as an annotation, and ExtractIndex reads it back, or
 * null when there is none.
 */
#region Using Directives
using System;
using System.Xml.Linq;
#endregion
namespace BRINEMEX.Keywords.Helpers {
	internal class IndexAnnotation {
		public IndexAnnotation(int index) { Index = index; }
		public int Index { get; private set; }
		public static int? ExtractIndex(XElement elem) {
			int? result = null;
			var indexAnnotatiion = elem.Annotation<IndexAnnotation>();
			if (!(indexAnnotatiion is null))
				result = indexAnnotatiion.Index;
			return result;
		}
	}
}
