/*
 * Immutable pair of a MetaEnum key and a string value, implementing IMeta for the meta lists held
 * by layout areas.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    public class Meta : IMeta
    {
        private readonly MetaEnum data;
        private readonly string value;

        public Meta(MetaEnum d, string v)
        {
            this.data = d;
            this.value = v;
        }

        public MetaEnum Data => this.data;

        public string Value => this.value;
    }
}
