/*
 * Holds two public string constants that service code can share.
 */
using SR = System.Runtime;
using SS = System.Runtime.Serialization;

using BRINEMEX.Infrastructure.Interfaces.Modules;


namespace BRINEMEX.Portable.Service {
	public static class CustomHelper {

		public const string svcAuth = "auth";
		public const string svcNS = "ns";

	}

}
