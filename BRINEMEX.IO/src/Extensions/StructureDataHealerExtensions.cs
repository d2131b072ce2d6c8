/*
 * Heals a sequence of structure data with a StructureDataHealer. A source that is already
 * IEnumerable<xData> is passed as is, and any other source is copied through CopyDatas. A null
 * tracker becomes a no-op, and a null healer, source or result gives an empty list instead of
 * null.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.IO.Extensions
{
    public static class StructureDataHealerExtensions
    {
        public static List<xData> Heal(this StructureDataHealer healer, IEnumerable<IStructureData> source, Action<xNote> trackHeal = null)
        {
            List<xData> retVal = null;
            if (healer != null && source != null)
            {
                var datas = source as IEnumerable<xData> ?? source.CopyDatas();
                retVal = healer.Heal(datas, trackHeal ?? (note => { }));
            }
            return retVal?? new List<xData>();
        }
    }
}
