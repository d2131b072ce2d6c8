/*
 * Renders an expression tree back into text and maps symbol strings to and from the object-type,
 * delimiter and operator enums. GetString switches on the part's type and calls each child part's
 * own GetString, then joins the results with keywords, braces, separators and operator symbols.
 * The String* methods parse symbols and the *String methods print them; the pairs are inverses
 * except that "<>" parses but prints as "!=", and ExpressionObjectType.None prints as "" but ""
 * does not parse back. Unrecognised input makes these methods throw rather than return a default.
 */
using System;
using System.Text;
using System.Linq;
using BRINEMEX.Portable.Data;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable
{
	public static class ExpressionPort { 
		/// <summary>
		/// All cases append to one builder, and any part type without a case throws
		/// NotImplementedException.
		/// </summary>
		public static string GetString(IExpressionPart input) {  
			var result = new StringBuilder();
			
			switch(input.GetType) {
				case ExpressionPartType.Block: {
					var x = input as IExpressionBlock;
					// Produces "IF(p) { t } " followed by "ELSE { e } " only when an else branch
					// exists, so the output ends with a space either way.
					result.Append("IF(" + x.GetPredicate.GetString() + ")");
					result.Append(" { " + x.GetThen.GetString() + " } ");
					if(x.GetElse != null) { result.Append("ELSE { " + x.GetElse.GetString() + " } "); }
					break;
				}
				case ExpressionPartType.Container: {
					var x = input as IExpressionContainer;
					foreach(var item in x.GetParts) { 
						result.Append(item.GetString());
						// Block parts already end in a closing brace and get only a space; every
						// other part is terminated with "; ". For example, an equality followed by
						// a block prints "a == 'x'; IF(p) { t }  ".
						result.Append((item.GetType == ExpressionPartType.Block ? " " : "; "));
					}
					break;
				}
				case ExpressionPartType.Equality: {
					var x = input as IExpressionEquality;
					// An equality with no second operand is printed entirely by the part's own
					// GetString and returned at once, so the builder is not used.
					if(x.GetPart2 == null) { return x.GetString(); }
					result.Append(x.GetPart1.GetString() + " " + ExpressionPort.OperatorString(x.Operation) + " " + x.GetPart2.GetString());
					break;
				}
				case ExpressionPartType.Function: {
					var x = input as IExpressionFunction;
					// With ExpressionFunctions.None no name or parentheses are written, leaving
					// the bare parameter list, e.g. "'a', 'b'". The pre-incremented counter adds
					// ", " only before the second and later parameters.
					if(x.GetFunction != ExpressionFunctions.None) { result.Append(x.GetFunction.ToString() + "("); }
					if(x.GetParameters.Any()) {
						var cnt = 0;
						foreach (var param in x.GetParameters) { 
							if((++cnt) != 1) { result.Append(", "); }
							result.Append(param.GetString()); 
						}
					}
					if(x.GetFunction != ExpressionFunctions.None) { result.Append(")"); }
					break;
				}
				case ExpressionPartType.Method: {
					var x = input as IExpressionMethod;
					// Unlike a function, a method always gets its name and parentheses, so a
					// method with no parameters prints as "Name()".
					result.Append(x.GetMethod.ToString() + "(");
					if(x.GetParameters.Any()) {
						var cnt = 0;
						foreach (var param in x.GetParameters) { 
							if((++cnt) != 1) { result.Append(", "); }
							result.Append(param.GetString()); 
						}
					}
					result.Append(")");
					break;
				}
				case ExpressionPartType.Object: {
					var x = input as IExpressionObject;
					// A path takes precedence over the object-type symbol. Input, property and
					// filter follow, each prefixed with "."; for example, object type Data with
					// property P and no path, input or filter prints "$.P".
					if(x.GetPath != null) { result.Append(IDT.PrintPath(x.GetPath)); }
					else { result.Append(ExpressionPort.ObjectString(x.GetObjectType)); }
					if(x.GetInput != null) { result.Append("." + IDT.Print(x.GetInput)); }
					result.Append("." + x.GetProperty.ToString());
					if(x.GetFilter != null) { result.Append("." + IDT.Print(x.GetFilter)); }
					break;
				}
				case ExpressionPartType.Predicate: {
					var x = input as IExpressionPredicate;
					result.Append("(");
					// Delimiters are used in order, one after each part while any remain. Two
					// parts with [AND] give "(a && b)" with no trailing delimiter. If there are
					// fewer delimiters, the remaining parts are appended with nothing between
					// them.
					var max = x.GetDelimiters.Count();
					var cnt = 0;
					foreach(var item in x.GetParts) {
						result.Append(item.GetString());
						if(cnt < max) { result.Append(" " + ExpressionPort.DelimiterToString(x.GetDelimiters.ElementAt(cnt++)) + " "); }
					}
					result.Append(")");
					break;
				}
				case ExpressionPartType.Value: {
					var x = input as IExpressionValue;
					// The value goes through an as-cast to string, so a non-string value becomes
					// null and prints as NULL.
					result.Append(ExpressionPort.EscapeStringValue(x.GetValue as string));
					break;
				}
				default: throw new NotImplementedException();
			}
			return result.ToString();
		}
		/// <summary>
		/// Wraps the text in single quotes. Only when the text contains ', ", ( or ) is each of
		/// those backslash-escaped; for example, it's becomes 'it\'s'. A null input prints the
		/// unquoted keyword NULL.
		/// </summary>
		public static string EscapeStringValue(string input) {
			if(input == null) { return "NULL"; }
			if(input.IndexOfAny(new char[]{ '\'', '\"', '(', ')' }) < 0) { return string.Format("'{0}'",input); }
			else { return string.Format("'{0}'", input.Replace("\'","\\\'").Replace("\"","\\\"").Replace("(","\\(").Replace(")","\\)")); }
		}
		/// <summary>
		/// Gives the same mapping as DelimiterString, but an unknown value raises FormatException
		/// instead of a plain Exception.
		/// </summary>
		public static string DelimiterToString(ExpressionDelimiter delim) {
			switch(delim) {
				case ExpressionDelimiter.AND: return "&&";
				case ExpressionDelimiter.OR: return "||";
				default: throw new FormatException();
			}
		}
		/// <summary>
		/// Inverse of ObjectString for the three symbols. An empty string is not mapped back to
		/// None and throws.
		/// </summary>
		public static ExpressionObjectType StringObject(string str) {
			switch(str) {
				case "$": return ExpressionObjectType.Data;
				case "@": return ExpressionObjectType.Host;
				case "#": return ExpressionObjectType.Settings;
				default: throw new Exception("Delimiter not recognized: " + str);
			}
		}
		public static string ObjectString(ExpressionObjectType input) {
			switch(input) {
				case ExpressionObjectType.Data: return "$";
				case ExpressionObjectType.Host: return "@";
				case ExpressionObjectType.Settings: return "#";
				case ExpressionObjectType.None: return "";
				default: throw new Exception("Delimiter not recognized: " + input.ToString());
			}
		}
		public static ExpressionDelimiter StringDelimiter(string str) {
			switch(str) {
				case "&&": return ExpressionDelimiter.AND;
				case "||": return ExpressionDelimiter.OR;
				default: throw new Exception("Delimiter not recognized: " + str);
			}
		}
		public static string DelimiterString(ExpressionDelimiter input) {
			switch(input) {
				case ExpressionDelimiter.AND: return "&&";
				case ExpressionDelimiter.OR: return "||";
				default: throw new Exception("Delimiter not recognized: " + input.ToString());
			}
		}
		/// <summary>
		/// Accepts both "&lt;&gt;" and "!=" as not-equal. Because OperatorString prints "!=",
		/// parsing and then printing normalises "&lt;&gt;".
		/// </summary>
		public static ExpressionOperator StringOperator(string str) {
			switch(str) {
				case "==": return ExpressionOperator.EqualThan;
				case "<>": case "!=": return ExpressionOperator.NotEqualThan;
				case ">": return ExpressionOperator.SuperiorThan;
				case "<": return ExpressionOperator.BellowThan;
				case ">=": return ExpressionOperator.SuperiorOrEqualThan;
				case "<=": return ExpressionOperator.BellowOrEqualThan;
				default: throw new Exception("Operator not recognized: " + str);
			}
		}
		public static string OperatorString(ExpressionOperator input) {
			switch(input) {
				case ExpressionOperator.EqualThan: return "==";
				case ExpressionOperator.NotEqualThan: return "!=";
				case ExpressionOperator.SuperiorThan: return ">";
				case ExpressionOperator.BellowThan: return "<";
				case ExpressionOperator.SuperiorOrEqualThan: return ">=";
				case ExpressionOperator.BellowOrEqualThan: return "<=";
				default: throw new Exception("Operator not recognized: " + input.ToString());
			}
		}
	}
}
