/*
 * Holds the result of a calculation: applicant and plan numbers, a tax-return flag, global values,
 * diagnostics, pages and named string buffers. It is both a data contract and marked Serializable.
 * Globals, pages and diagnostics are also exposed as interface-typed enumerables for IReturnData
 * consumers, and those views return the same lists.
 */
using System;
using System.Collections.Generic;
using SR = System.Runtime;
using SS = System.Runtime.Serialization;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Portable.Common;


namespace BRINEMEX.Portable.Calc
{
	[SS.DataContract]
	[Serializable]
	public class xReturnData : IReturnData {
		/// <summary>
		/// Applicant and plan default to 1, and every collection starts empty, so a fresh result
		/// can be filled without null checks.
		/// </summary>
		public xReturnData() {
			this.ApplicantID = 1;
			this.PlanID = 1;
			this.HasTaxReturn = false;
			this.Globals = new List<xGlobalValue>();
			this.Pages = new List<xPage>();
			this.Diags = new List<xCalcDiagnostic>();
			this.Buffers = new Dictionary<string, string>();
		}
		[SS.DataMember]
		public short ApplicantID { get; set; }
		[SS.DataMember]
		public short PlanID { get; set; }
		[SS.DataMember]
		public bool HasTaxReturn { get; set; }
		[SS.DataMember]
		public List<xGlobalValue> Globals { get; set; }
		[SS.DataMember]
		public List<xCalcDiagnostic> Diags { get; set; }
		[SS.DataMember]
		public List<xPage> Pages { get; set; }
		[SS.DataMember]
		public Dictionary<string, string> Buffers { get; set; }

		/// <summary>
		/// The interface views are kept out of the contract so each list is serialized only once.
		/// </summary>
		[SS.IgnoreDataMember]
		public IEnumerable<IGlobalValue> GetGlobals {
			get {
				return this.Globals;
			}
		}

		[SS.IgnoreDataMember]
		public IEnumerable<IPage> GetPages {
			get {
				return this.Pages;
			}
		}

		[SS.IgnoreDataMember]
		public IEnumerable<IDiagnostic> GetDiags {
			get {
				return this.Diags;
			}
		}
	}
}
