/*
 * A serializable field node that holds a value, its type and code, and nested child fields. It
 * exposes the children to callers that only know IField through GetChildren, which returns the
 * same list.
 */
namespace BRINEMEX.Portable.Calc {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	using SR = System.Runtime;
	using SS = System.Runtime.Serialization;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Enums.Shared;
	using BRINEMEX.Infrastructure.Interfaces.Modules;
	using BRINEMEX.Portable.Common;
	using BRINEMEX.Portable.Domain;

	[SS.DataContract]
	[DebuggerDisplay("{_DebuggerDisplay,nq}")]
	public class xField : IField {
		/// <summary>
		/// Children starts as null, not empty, so code that walks GetChildren must handle null for
		/// leaf fields.
		/// </summary>
		public xField() {
			this.ID = 0;
			this.Instance = null;
			this.Value = null;
			this.Children = null;
			this.Type = 0;
			this.Code = 0;
		}
		[SS.DataMember]
		public int ID { get; set; }
		[SS.DataMember]
		public short? Instance { get; set; }
		[SS.DataMember]
		public object Value { get; set; }
		[SS.DataMember]
		public List<xField> Children { get; set; }
		[SS.DataMember]
		public ValType Type { get; set; }
		[SS.DataMember]
		public CalcValueCode Code { get; set; }

		/// <summary>
		/// This is kept out of the contract because it returns the same list as Children.
		/// </summary>
		[SS.IgnoreDataMember]
		public IEnumerable<IField> GetChildren {
			get {
				return this.Children;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _DebuggerDisplay {
			get {
				return this.ID.ToString();
			}
		}
	}
}
