/*
 * Compares XPathResultType values with Any as a wildcard: Any matches every type, itself included,
 * while other types match only themselves. Equals and the static AreEqual give the same answer.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Helpers
{
    class XPathResultTypeEqualityComparer : IEqualityComparer<XPathResultType>
    {
        #region public
        public static bool AreEqual(XPathResultType x, XPathResultType y)
        {
            return ((x == XPathResultType.Any) || (y == XPathResultType.Any)) || (x == y);
        }

        public bool Equals(XPathResultType x, XPathResultType y)
        {
            return XPathResultTypeEqualityComparer.AreEqual(x, y);
        }

        public int GetHashCode(XPathResultType obj)
        {
            return obj.GetHashCode();
        }
        #endregion public
    }
}
