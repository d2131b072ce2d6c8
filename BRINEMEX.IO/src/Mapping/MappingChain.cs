/*
 * A singly linked list of compiled mappings. It runs an element through each mapping in turn,
 * passing each link's output to the next link. Create builds the list in input order, and
 * SetSuccessor splices new links in after the current one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping {
	[DebuggerDisplay("{" + nameof(_DebuggerDisplay) + "}")]
	public class MappingChain {
		public MappingChain(CompiledMapping mapping, MappingChain successor = null) {
			Mapping = mapping;
			Successor = successor;
		}

		/// <summary>
		/// chain holds the first link, which is returned, and head holds the last link added. An
		/// empty sequence returns null.
		/// </summary>
		public static MappingChain Create(IEnumerable<CompiledMapping> mappings) {
			MappingChain chain = null;
			MappingChain head = null;

			foreach (var mapping in mappings) {
				var tmp = new MappingChain(mapping);

				chain = chain ?? tmp;
				head = head?.SetSuccessor(tmp) ?? tmp;
			}
			return chain;
		}

		public static MappingChain Create(params CompiledMapping[] mappings) => Create(mappings ?? Enumerable.Empty<CompiledMapping>());

		public XElement Transform(XElement source, IMappingInterpreter mapper) {
			XElement result = mapper.Transform(source, Mapping);

			// A null from the mapper is passed on down the chain. If the rest of the chain yields
			// null, this link's result is used; if that is null too, the input element is
			// returned.
			result = Successor?.Transform(result, mapper) ?? result ?? source;
			return result;
		}

		[System.Obsolete("Use interface instead")]
		public XElement Transform(XElement source, Mapper mapper) => Transform(source, (IMappingInterpreter)mapper);

		public CompiledMapping Mapping { get; }

		public MappingChain Successor { get; set; }

		public MappingChain EndLink {
			get {
				var iter = this;

				while (null != iter.Successor) {
					iter = iter.Successor;
				}
				return iter;
			}
		}

		public MappingChain SetSuccessor(CompiledMapping mapping) => SetSuccessor((null != mapping) ? new MappingChain(mapping) : null);

		/// <summary>
		/// Splices in after this link: with A-&gt;C, A.SetSuccessor(B) gives A-&gt;B-&gt;C, because
		/// C is first attached to B's end link. Passing null drops the current successor and
		/// returns this link.
		/// </summary>
		public MappingChain SetSuccessor(MappingChain successor) {
			successor?.EndLink.SetSuccessor(Successor);
			Successor = successor;

			// Return new successor or current link if none was provided...
			return Successor ?? this;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _DebuggerDisplay {
			get {
				var buffer = new StringBuilder();

				buffer.Append($"'{Mapping.Name}'");

				string rest = Successor?._DebuggerDisplay;
				if (!string.IsNullOrWhiteSpace(rest)) {
					buffer.Append($"-> {rest}");
				}
				return buffer.ToString();
			}
		}
	}
}
