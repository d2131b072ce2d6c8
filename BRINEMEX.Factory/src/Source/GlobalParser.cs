/*
 * Reads and writes global items as XML. BuildGlobals checks the Root element and hands each child
 * to BuildGlobal. BuildGlobal builds a GlobalItem from the id, shared and type attributes, the
 * Value element, and an expression created by ExpressionFactory. SerializeGlobals goes the other
 * way, writing one Global element per item under a new Root.
 */
namespace BRINEMEX.Factory.Source
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities;

    public static class GlobalParser
    {
        private const string xmlRoot = "Root";
        private const string xmlGlobal = "Global";
        private const string xmlExpression = "Expression";
        private const string xmlValue = "Value";

        private const string attID = "id";
        private const string attType = "type";
        private const string attShared = "shared";
        private const string attSubscribe = "subscribe";

        /// <summary>
        /// The root must be named "Root"; every child must be a "Global" element or parsing throws.
        /// </summary>
        public static IEnumerable<IGlobalItem> BuildGlobals(XElement xml)
        {
            var collection = new List<IGlobalItem>();
            // A null argument is not checked, so reading Name on it throws NullReferenceException.
            if (xml.Name != xmlRoot)
            {
                throw new XiglParseException("Xigl globals collection root expected: Root");
            }

            foreach (var element in xml.Elements())
            {
                collection.Add(BuildGlobal(element));
            }

            return collection;
        }

        /// <summary>
        /// The subscribe attribute is reached through a null check on the Expression element, so a
        /// missing Expression passes null to BooleanTrueValue instead of throwing. The Expression
        /// element's own id attribute is never read; the global's id is passed instead.
        /// </summary>
        public static IGlobalItem BuildGlobal(XElement x)
        {
            if (x.Name != xmlGlobal)
            {
                throw new XiglParseException("Xigl global element name expected: Root");
            }

            // Missing attributes or elements go through the StringValue, BooleanValue and
            // ElementValue helpers rather than being checked here.
            return new GlobalItem(
                x.Attribute(attID).StringValue(),
                x.Element(xmlValue).ElementValue(),
                x.Attribute(attShared).BooleanValue(),
                x.Attribute(attType).StringValue().ValueEnum(),
                ExpressionFactory.CreateExpression(x.Attribute(attID).StringValue(),
                x.Element(xmlExpression).ElementValue(),
                (x.Element(xmlExpression) != null ? x.Element(xmlExpression).Attribute(attSubscribe) : null).BooleanTrueValue()));
        }

        public static XElement SerializeGlobals(IEnumerable<IGlobalItem> collection)
        {
            var x = new XElement(xmlRoot);
            foreach (var item in collection)
            {
                var element = new XElement(xmlGlobal);
                // XAttribute throws ArgumentNullException if Key is null.
                element.Add(new XAttribute(attID, item.Key));
                // shared is written even when false.
                element.Add(new XAttribute(attShared, item.Shared));
                // Type is written with String() and read back through ValueEnum in BuildGlobal.
                element.Add(new XAttribute(attType, item.Type.String()));
                if (item.Val != null)
                {
                    element.Add(new XElement(xmlValue, item.Val));
                }

                if (item.Expression != null)
                {
                    // The expression text comes from GetPart.GetString() and becomes the element's
                    // content, which BuildGlobal reads back through ElementValue.
                    var ex = new XElement(xmlExpression, item.Expression.GetPart.GetString());
                    if (item.Expression.ID != null)
                    {
                        ex.Add(new XAttribute(attID, item.Expression.ID));
                    }

                    // subscribe is written only when true.
                    if (item.Expression.Subscribe)
                    {
                        // A bool attribute value is written as the text "true".
                        ex.Add(new XAttribute(attSubscribe, item.Expression.Subscribe));
                    }

                    element.Add(ex);
                }

                x.Add(element);
            }

            return x;
        }
    }
}
