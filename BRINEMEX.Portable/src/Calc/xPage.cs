/*
 * A serializable page that holds its fields, the form types it applies to and a print reason.
 * IPage consumers get read-only enumerable views of both lists, which return the same list
 * objects.
 */
namespace BRINEMEX.Portable.Calc {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	using SR = System.Runtime;
	using SS = System.Runtime.Serialization;
	using BRINEMEX.Infrastructure.Enums.Shared;
	using BRINEMEX.Infrastructure.Interfaces.Modules;
	using BRINEMEX.Portable.Common;
	using BRINEMEX.Portable.Domain;

	[SS.DataContract]
	[DebuggerDisplay("{_DebuggerDisplay,nq}")]
	public class xPage : IPage {
		/// <summary>
		/// Unlike xField, this starts with empty lists, so fields and form types can be added
		/// without a null check. DataContractSerializer skips constructors, so deserialized pages
		/// get their lists only from the data.
		/// </summary>
		public xPage() {
			this.ID = null;
			this.Instance = 0;
			this.PrintReason = 0;
			this.Fields = new List<xField>();
			this.FormTypes = new List<FormType>();
		}
		[SS.DataMember]
		public string ID { get; set; }
		[SS.DataMember]
		public short? Instance { get; set; }
		[SS.DataMember]
		public Byte PrintReason { get; set; }
		[SS.DataMember]
		public List<xField> Fields { get; set; }
		[SS.DataMember]
		public List<FormType> FormTypes { get; set; }

		/// <summary>
		/// This is kept out of the contract because it returns the same list as Fields.
		/// </summary>
		[SS.IgnoreDataMember]
		public IEnumerable<IField> GetFields {
			get {
				return this.Fields;
			}
		}

		[SS.IgnoreDataMember]
		public IEnumerable<FormType> GetFormTypes {
			get {
				return this.FormTypes;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _DebuggerDisplay {
			get {
				return this.ID;
			}
		}
	}
}
