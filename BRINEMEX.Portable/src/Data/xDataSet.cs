/*
 * Holds Globals, Toc and Structure lists for serialization and lets callers fill them through
 * chainable append methods. Each append method first creates whichever of the three lists is still
 * null, so after any append all three exist. It then adds its item to one list and returns the
 * same instance, so calls can be chained.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using sys = System.Diagnostics;

namespace BRINEMEX.Portable.Data {
    [DataContract]
    public class xDataSet {
        /// <summary>
        /// All three lists stay null until a setter or an append method assigns them.
        /// </summary>
        public xDataSet() { }

        [DataMember]
        public List<xGlobal> Globals { get; set; }

        [DataMember]
        public List<xToc> Toc { get; set; }

        [DataMember]
        public List<xStructure> Structure { get; set; }

        public xDataSet AppendGlobal(xGlobal x) {
            if (Globals == null)
                Globals = new List<xGlobal>();

            if (Toc == null)
                Toc = new List<xToc>();

            if (Structure == null)
                Structure = new List<xStructure>();

            Globals.Add(x);

            return this;
        }

        public xDataSet AppendToc(xToc x) {
            if (Globals == null)
                Globals = new List<xGlobal>();

            if (Toc == null)
                Toc = new List<xToc>();

            if (Structure == null)
                Structure = new List<xStructure>();

            Toc.Add(x);

            return this;
        }

        public xDataSet AppendStructure(xStructure x) {
            if (Globals == null)
                Globals = new List<xGlobal>();

            if (Toc == null)
                Toc = new List<xToc>();

            if (Structure == null)
                Structure = new List<xStructure>();

            Structure.Add(x);

            return this;
        }
    }
}
