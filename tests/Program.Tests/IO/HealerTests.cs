/*
 * Checks StructureDataHealer through its public chain: Create, AddRule, then Heal over records
 * built by Shared.Record, with a callback that receives each note. One test runs Heal twice to
 * show that a rule does not fire again on a record it has already healed. The other shows that a
 * rule which cancels leaves the record without notes.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.IO;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// StructureDataHealer as the importers use it: labelled rules, each applied once per record.
    /// </summary>
    public class HealerTests
    {
        [Fact]
        public void RuleHealsTheMatchingRecordOnce()
        {
            var healer = StructureDataHealer.Create().AddRule("upper", 30, null, null, x => { x.Values[0].Value = x.Values[0].Value.ToUpper(); });
            var notes = new List<xNote>();

            var healed = healer.Heal(new[] { Shared.Record("#G*30", "ab"), Shared.Record("#G*31", "cd") }, notes.Add);
            // The output of the first pass goes back in. The single note asserted below shows the
            // rule did not run again on AB.
            healed = healer.Heal(healed, notes.Add);

            Assert.Equal(new[] { "AB", "cd" }, healed.Select(x => x.Values[0].Value));
            Assert.Equal("upper", Assert.Single(notes).Note);
        }

        [Fact]
        public void CancelledRepairKeepsTheRecordForALaterHeal()
        {
            var healer = StructureDataHealer.Create().AddRule("cancel", 30, null, null, x => { throw new CancelDataHealException("cancel"); });

            var healed = Assert.Single(healer.Heal(new[] { Shared.Record("#G*30", "ab") }, null));

            Assert.Null(healed.Notes);
        }
    }
}
