/*
 * Data contract that carries the input global values and plans. Both lists stay null unless they
 * are set or deserialized.
 */
namespace BRINEMEX.Portable.Calc {
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	using BRINEMEX.Infrastructure.Interfaces;
	using BRINEMEX.Infrastructure.Interfaces.Modules;
	using BRINEMEX.Portable.Common;
	using BRINEMEX.Portable.Domain;

	[DataContract]
	public class xCalcInput {
		[DataMember]
		public List<xGlobalValue> Globals { get; set; }

		[DataMember]
		public List<xPlan> Plans { get; set; }
	}
}
