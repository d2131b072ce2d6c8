/*
 * Points at a place in the data with an applicant number, a plan number, one identifier path into
 * the table of contents and one to a field; the getters return both paths as IdentifierPath.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xLocation : ILocation
    {
        [DataMember]
        public short ApplicantID { get; set; }
        [DataMember]
        public short PlanID { get; set; }
        [DataMember]
        public xIdentifierPath TocPath { get; set; }
        [DataMember]
        public xIdentifierPath FieldPath { get; set; }


        [IgnoreDataMember]
        public IdentifierPath GetTocPath { get { return TocPath; } }
        [IgnoreDataMember]
        public IdentifierPath GetFieldPath { get { return FieldPath; } }
    }
}
