/*
 * Serializable box geometry exposed through IPosition. All six dimensions and edges are nullable,
 * so a missing coordinate can be told apart from a real zero.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Runtime.Serialization;
    using Infrastructure.Interfaces;

    [DataContract]
    public class xPosition : IPosition
    {
        [DataMember]
        public double? Width { get; set; }

        [DataMember]
        public double? Height { get; set; }

        [DataMember]
        public double? Left { get; set; }

        [DataMember]
        public double? Top { get; set; }

        [DataMember]
        public double? Right { get; set; }

        [DataMember]
        public double? Bottom { get; set; }
    }
}
