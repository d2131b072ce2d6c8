/*
 * Keeps a list of custom XPath function declarations and finds one by namespace, name and argument
 * count. Every RegisterFunction overload wraps its delegate in a declaration, using the empty
 * namespace when none is given, and funnels into the private RegisterFunction. That method first
 * removes any declaration that would resolve for the same namespace, name and argument count, then
 * appends the new one. ResolveFunction returns the first declaration whose namespace and name
 * match and whose minimum and maximum argument counts include the count asked for. Because of that
 * replacement step, a later registration overrides an earlier one for the same call shape.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Xml.XPath;
using System.Diagnostics;

namespace BRINEMEX.IO.Mapping
{
	public class MappingFunctionFactory : IMappingFunctionFactory
	{
		public IMappingFunctionFactory RegisterFunction(string name, System.Func<object> evalFunc, XPathResultType returnType)
		{
			return RegisterFunction(string.Empty, name, evalFunc, returnType);
		}

		public IMappingFunctionFactory RegisterFunction(string namespaceName, string name, System.Func<object> evalFunc, XPathResultType returnType)
		{
			return RegisterFunction(new XsltFunctionDeclaration(namespaceName, name, new XsltMappingContextFunction(evalFunc, returnType)));
		}

		public IMappingFunctionFactory RegisterFunction(string name, System.Func<MappingContext, object> evalFunc, XPathResultType returnType)
		{
			return RegisterFunction(string.Empty, name, evalFunc, returnType);
		}

		public IMappingFunctionFactory RegisterFunction(string namespaceName, string name, System.Func<MappingContext, object> evalFunc, XPathResultType returnType)
		{
			return RegisterFunction(new XsltFunctionDeclaration(namespaceName, name, new XsltMappingContextFunction(evalFunc, returnType)));
		}

		public IMappingFunctionFactory RegisterFunction(string name, System.Func<MappingContext, object[], object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes)
		{
			return RegisterFunction(string.Empty, name, evalFunc, returnType, argTypes);
		}

		public IMappingFunctionFactory RegisterFunction(string namespaceName, string name, System.Func<MappingContext, object[], object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes)
		{
			return RegisterFunction(new XsltFunctionDeclaration(namespaceName, name, new XsltMappingContextFunction(evalFunc, returnType, argTypes)));
		}

		public IMappingFunctionFactory RegisterFunction(string name, System.Func<MappingContext, object[], XPathNavigator, object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes)
		{
			return RegisterFunction(string.Empty, name, evalFunc, returnType, argTypes);
		}

		public IMappingFunctionFactory RegisterFunction(string namespaceName, string name, System.Func<MappingContext, object[], XPathNavigator, object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes)
		{
			return RegisterFunction(new XsltFunctionDeclaration(namespaceName, name, new XsltMappingContextFunction(evalFunc, returnType, argTypes)));
		}

		public IMappingFunctionFactory RegisterFunctions(IMappingFunctionFactory other)
		{
			if (other?.FunctionDeclarations != null)
			{
				// Copies the other factory's declarations first, so calling this with the factory
				// itself does not change the list while it is being enumerated.
				var funcs = other.FunctionDeclarations.ToArray();
				foreach (var fun in funcs)
					RegisterFunction(fun);
			}
			return this;
		}

		private IMappingFunctionFactory RegisterFunction(IMappingFunction fun)
		{
			if (fun != null)
			{
				// The lookup uses the new function's own argument types; e.g. registering a
				// two-argument "matches" removes an existing "matches" whose range covers two
				// arguments before adding the new one.
				var existing = ResolveFunction(fun.NamespaceName, fun.Name, fun.Implementation.ArgTypes);
				if (existing != null)
					_FunctionDeclarations.Remove(existing);
				// Appending puts a replacement at the end of the list, after declarations
				// registered before it.
				_FunctionDeclarations.Add(fun);
			}

			return this;
		}

		public IMappingFunction ResolveFunction(string namespaceName, string name, params XPathResultType[] argTypes)
		{
			// A null argument array counts as zero arguments, and a null namespace as the empty
			// namespace.
			int argLength = argTypes?.Length ?? 0;
			string ns = namespaceName ?? string.Empty;
			// Searches the list in order and returns null when nothing matches; a call with three
			// arguments matches only declarations whose range includes three.
			return _FunctionDeclarations
				.Where(fun => fun.NamespaceName == ns && fun.Name == name && argLength <= fun.Implementation.Maxargs && argLength >= fun.Implementation.Minargs)
				.FirstOrDefault();
		}

		public IEnumerable<IMappingFunction> FunctionDeclarations => _FunctionDeclarations;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ICollection<IMappingFunction> _FunctionDeclarations = new List<IMappingFunction>();
	}
}
