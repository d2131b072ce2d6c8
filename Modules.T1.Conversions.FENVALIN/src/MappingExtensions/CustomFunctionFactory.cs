using BRINEMEX.IO.Mapping;
using BRINEMEX.Infrastructure;


using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    public static class CustomFunctionFactory
    {
        #region Fields

        public static readonly XNamespace Namespace = "http://solbenor.ca/conversions/v1/mapping/functions";

        #endregion

        #region Methods

        /// <summary>
        /// Registers resource-string(id) with the compiler's function factory. A null compiler,
        /// factory or function factory skips registration silently, and the same compiler is
        /// returned.
        /// </summary>
        public static IMappingCompiler Functions(IMappingCompiler compiler)
        {
            //we only use this from the compiler because we don't need a 'static' compiler
            compiler?.Factory?.FunctionFactory?.RegisterFunction(Namespace.NamespaceName, //<<- our own XSL namespaced 
                                                                 "resource-string",   //<<- our custom function name
                                                                  GetResourceStringImpl,  //<<- the delegate
                                                                  XPathResultType.String, //<<- the return type, ignored really
                                                                  XPathResultType.String); //<<- the single-valued of arguments
            return compiler;
        }
        #region External Functions

        #region Resource Functions

        /// <summary>
        /// Looks up the first argument as a global parameter in the resources namespace. A missing
        /// or empty id returns null, not an empty string.
        /// </summary>
        static Object GetResourceStringImpl(MappingContext context, Object[] args)
        {
            string result = null;

            string requestedID = GetStringValue(args?.ElementAtOrDefault(0));
            if (!String.IsNullOrEmpty(requestedID))
            {
                // Parameters are read from context.GlobalParameters, so the resource strings must
                // have been added as global parameters first, for example through
                // TryAddParameters.
                result = GetStringValue(context.GlobalParameters.GetParam(requestedID, MappingResourceFactory.Namespace.NamespaceName));
            }
            return result;
        }

        #endregion

        #endregion    
        /// <summary>
        /// Non-string values go through Conversion.ConvertToString. Null input and a null
        /// conversion both become an empty string, so callers never see null.
        /// </summary>
        private static String GetStringValue(Object arg) //hand this the result of args?.ElementAtOrDefault(0)
        {
            //interpret the value per our needs.
            string result = null;

            if (arg != null)
            {
                switch (arg)
                {
                    case String s:
                        result = s; //it's a valid string, just set it
                        break;

                    default: //we really just want a string.
                        result = Conversion.ConvertToString(arg);
                        break;
                }
            }
            return result ?? String.Empty; //if they asked for it then it shouldn't be nothing, but it could be
        }

        #endregion
    }
}
