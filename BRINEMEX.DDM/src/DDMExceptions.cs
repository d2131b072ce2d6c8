using System;
using System.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.DDM
{
	/// <summary>
	/// Thrown by a descriptor selector when a diagnostic names a descriptor the store does not hold;
	/// the report builder turns it into a DS002 diagnostic. Message: DDMStrings.DescriptorNotFoundException.
	/// </summary>
	public class DescriptorNotFoundException : Exception
	{
		public DescriptorNotFoundException(string descriptorId)
			: base(DDMExceptionMessage.Format("DDMStrings.DescriptorNotFoundException", descriptorId))
		{
			DescriptorId = descriptorId;
		}

		public string DescriptorId { get; private set; }
	}

	/// <summary>
	/// Thrown when a variable is declared twice in one scope. Message: DDMStrings.DuplicateVariableException.
	/// </summary>
	public class DuplicateVariableException : Exception
	{
		public DuplicateVariableException(string identifier)
			: base(DDMExceptionMessage.Format("DDMStrings.DuplicateVariableException", identifier))
		{
		}
	}

	/// <summary>
	/// Thrown when rules that did not compile are evaluated. Message: DDMStrings.RuleCompilationException.
	/// </summary>
	public class RuleCompilationException : Exception
	{
		public RuleCompilationException(int count)
			: base(DDMExceptionMessage.Format("DDMStrings.RuleCompilationException", count))
		{
		}
	}

	/// <summary>
	/// Thrown when two overloads of one XPath function take the same argument types.
	/// </summary>
	public class DuplicateFunctionException : Exception
	{
		public DuplicateFunctionException(string functionName, XPathResultType[] argTypes)
			: base($"{functionName}({string.Join(", ", argTypes.Select(x => x.ToString()))})")
		{
		}
	}

	internal static class DDMExceptionMessage
	{
		/// <summary>
		/// Formats the resource text with the arguments; without a resource provider the message is
		/// the arguments alone.
		/// </summary>
		internal static string Format(string key, params object[] args)
		{
			var format = Resolver.Get(key);
			return format == null ? string.Join(", ", args) : string.Format(format, args);
		}
	}
}
