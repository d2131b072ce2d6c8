/*
 * Exposes a named global's raw string as an XSLT context variable; evaluation returns the stored
 * value unchanged, whatever XSLT context is passed in.
 */
using System;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation
{
    internal class DDMGlobalVariable : IXsltContextVariable
    {
        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// A null, empty or whitespace name throws ArgumentNullException.
        /// </summary>
        protected DDMGlobalVariable(string name, string value)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException();
            }

            Name = name;
            Value = value;
        }

        /// <summary>
        /// A null item gives null instead of throwing.
        /// </summary>
        internal static DDMGlobalVariable FromGlobal(IGlobalItem v)
        {
            DDMGlobalVariable res = null;
            if (v != null)
            {
                res = new DDMGlobalVariable(v.Key, v.Val);
            }

            return res;
        }

        public object Evaluate(XsltContext xsltContext)
        {
            return Value;
        }

        #region IXsltContextVariable

        /// <summary>
        /// The variable is reported as neither local nor a parameter, with result type Any, so the
        /// XPath engine does not assume a specific type for it.
        /// </summary>
        public bool IsLocal => false;

        public bool IsParam => false;


        public System.Xml.XPath.XPathResultType VariableType => System.Xml.XPath.XPathResultType.Any;
        #endregion
    }
}
