/*
 * Converts tax data between three forms: an XML layout of nested S elements carrying V values, N
 * notes and Items children; in-memory structure data trees; and keyword and group records read
 * from binary data or from an ITaxDataItem tree. On the record path, StoreFactory supplies a store
 * for the tax type and year, and its keyword dictionary defines the records. The matcher then
 * walks the store's structure one level at a time, pairs group and keyword records with structure
 * items by their Group, Keyword and EnumVal parts, and recurses into each match. Matched fields
 * become typed values through CopyValueData. Within one level's walk, a reference-identity set
 * lets each keyword record be claimed at most once. The serializers write the trees back to XML
 * and skip removed items; the SerializeAllStruture overloads also drop leaves that hold nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Keywords.TXT;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Tax Data Handling
    /// </summary>
    public static class KeywordFactory
    {
        /// <summary>
        /// Both trace sources get the full exception text when a keyword record fails to convert.
        /// The IO source also gets a verbose line naming the discarded record's keyword and fields.
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource("KeywordFactory");
        private static readonly TraceSource _TraceSourceIO = new TraceSource("BRINEMEX.IO");
        /// <summary>
        /// Keyword ID whose first non-null Field1 among a group record's children becomes that
        /// group's Page during group conversion.
        /// </summary>
        private const int _PageHintKeywordID = ReservedKeywordID.CURSPOR_POSITION;
        private const string _ZeroString = "0";

		/// <summary>
		/// Reads the data xml.
		/// </summary>
		/// <param name="dataXml">The data XML.</param>
		/// <returns></returns>
        public static IEnumerable<IStructureData> ReadDataXml(XElement dataXml)
        {
            // Returns the concrete xData list as a sequence of IStructureData. A null element
            // yields an empty sequence.
            return DeSerializeData(dataXml);
        }

        #region xData

        /// <summary>
        /// DeSerializes the data.
        /// </summary>
        /// <param name="dataXml">The data XML.</param>
        /// <returns></returns>
        public static List<xData> DeSerializeData(XElement dataXml)
        {
            var items = new List<xData>();
            // A null element gives an empty list rather than null. This also ends the recursion
            // when an S element has no Items child, because Element returns null for a missing
            // child.
            if (dataXml == null) { return items; }

            // Only direct S children are read, so each call handles one level. Each S becomes
            // exactly one xData, in document order.
            foreach (var xS in dataXml.Elements("S"))
            {
                var item = new xData();
                var ibuilder = new IdentBuilder(IdentifierType.Keyword);

                // Attributes can come in any order, since the identifier is only completed after
                // all of them are read. k, g and e are parsed as int and i as short; int.Parse and
                // short.Parse throw on non-numeric text. id is kept as a string. Any other
                // attribute, including page, is ignored by this switch.
                foreach (var xA in xS.Attributes())
                {
                    switch (xA.Name.ToString())
                    {
                        case "k":
                            ibuilder.AddPart(PartKey.Keyword, int.Parse(xA.Value));
                            break;

                        case "g":
                            ibuilder.AddPart(PartKey.Group, int.Parse(xA.Value));
                            break;

                        case "e":
                            ibuilder.AddPart(PartKey.EnumVal, int.Parse(xA.Value));
                            break;

                        case "i":
                            ibuilder.AddInstance(short.Parse(xA.Value));
                            break;

                        case "id":
                            ibuilder.AddPart(PartKey.Ident, xA.Value);
                            break;
                    }
                }

                // The builder is completed only here, so a k attribute written after g or i still
                // ends up in the same identifier.
                item.ID = CommonPort.CopyIdentifier(ibuilder.Complete());

                if (xS.Attribute("page") != null)
                {
                    item.Page = xS.Attribute("page").Value;
                }

                // Recursion reads the nested Items element. Its absence gives an empty Children
                // list, so consumers can enumerate Children without a null check.
                item.Children = DeSerializeData(xS.Element("Items"));

                var values = new List<xVal>();
                foreach (var xV in xS.Elements("V"))
                {
                    // Each V element becomes one value in document order. A V missing its id or
                    // type attribute fails in CreateFromValue.
                    values.Add(CreateFromValue(xV));
                }

                item.Values = values;

                var notes = new List<xNote>();
                foreach (var xN in xS.Elements("N"))
                {
                    notes.Add(CreateFromNote(xN));
                }

                item.Notes = notes;

                items.Add(item);
            }

            return items;
        }

        #region XML Serialisation

        /// <summary>
        /// Sterializes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static XElement SerializeData(IEnumerable<IStructureData> data)
        {
            // Writes the layout that DeSerializeData reads: a Data root with one S element per
            // live item.
            var xData = new XElement("Data");
            serializeChildren(xData, data);

            return xData;
        }

        private static void serializeChildren(XElement parent, IEnumerable<IStructureData> collection)
        {
            foreach (var item in collection)
            {
                // A removed item is skipped together with its whole subtree, so its children are
                // never written even if they are live.
                if (item.GetIsRemoved) { continue; }

                var xItem = new XElement("S");

                // Only the Keyword, Group, EnumVal and Ident parts are written, as k, g, e and id.
                // Any other part key is dropped, and the reader rebuilds identifiers from these
                // four plus i.
                foreach (var part in item.GetID.GetParts)
                {
                    switch (part.Key)
                    {
                        case PartKey.Keyword:
                            xItem.Add(new XAttribute("k", part.Val));
                            break;

                        case PartKey.Group:
                            xItem.Add(new XAttribute("g", part.Val));
                            break;

                        case PartKey.EnumVal:
                            xItem.Add(new XAttribute("e", part.Val));
                            break;

                        case PartKey.Ident:
                            xItem.Add(new XAttribute("id", part.Val));
                            break;
                    }
                }

                // The i attribute is written only for instanced items, so a reader that finds no i
                // leaves the instance unset and the round trip keeps that distinction.
                if (item.GetID.Instance.HasValue)
                {
                    xItem.Add(new XAttribute("i", item.GetID.Instance));
                }

                if (item.GetPage != null)
                {
                    xItem.Add(new XAttribute("page", item.GetPage));
                }

                // Null entries in the value list are skipped. The keyword conversion can produce
                // such entries, because CopyValueData returns null for null input, for example
                // from alternative-jurisdiction records.
                if (item.GetValues != null)
                {
                    foreach (var xVal in item.GetValues)
                    {
                        if (xVal == null) { continue; }

                        xItem.Add(SerializeDataValue(xVal));
                    }
                }

                if (item.GetNotes != null)
                {
                    // Removed notes are filtered out before the null check, so they never reach
                    // SerializeNote. CreateFromNote therefore sets IsRemoved to false on every
                    // note it reads.
                    foreach (var xNote in item.GetNotes.Where(q => !q.IsRemoved))
                    {
                        if (xNote == null) { continue; }
                        xItem.Add(SerializeNote(xNote));
                    }
                }

                // An Items element is written whenever Children is non-null, even when it is
                // empty. The reader gives an empty list for an empty or missing Items element
                // alike.
                if (item.GetChildren != null)
                {
                    var eChildren = new XElement("Items");
                    serializeChildren(eChildren, item.GetChildren.AsEnumerable());

                    xItem.Add(eChildren);
                }

                parent.Add(xItem);
            }
        }

        private static XElement SerializeDataValue(IValueData value)
        {
            var xVal = new XElement("V");

            xVal.Add(new XAttribute("id", value.ID));
            // The type is stored as its numeric byte. Enum.Parse in CreateFromValue accepts that
            // numeric text, so the value type survives the round trip.
            xVal.Add(new XAttribute("type", (byte)value.Type));
            xVal.Value = value.Value;

            return xVal;
        }

        private static XElement SerializeNote(IStructureNote note)
        {
            var xNote = new XElement("N");

            // Flag, priority and modifier are written only when set, so CreateFromNote reads
            // absent attributes back as null. Both dates are always written because the reader
            // takes their Value unconditionally.
            if (note.Flag.HasValue) { xNote.Add(new XAttribute("flg", (byte)note.Flag.Value)); }
            if (note.Priority.HasValue) { xNote.Add(new XAttribute("pri", note.Priority)); }
            if (note.ModifiedBy.HasValue) { xNote.Add(new XAttribute("ident", note.ModifiedBy)); }
            xNote.Add(new XAttribute("crD", Conversion.DateStamp(note.DateCreated)));
            xNote.Add(new XAttribute("mfD", Conversion.DateStamp(note.DateModified)));

            xNote.Value = note.Note;

            return xNote;
        }

        private static void serializeChildren___(XElement mXml, IEnumerable<IStructureData> data)
        {
            if (data == null || !data.Any()) { return; }

            foreach (var item in data)
            {
                if (item.GetIsRemoved) { continue; }

                var xItem = new XElement("S");
                mXml.Add(xItem);
            }
        }

        #endregion

        #endregion

        #region TaxDataItem Serialisation

        ///<summary>
        /// Deserializes the binary data.
        ///</summary>
        ///<param name="taxType">Type of the tax.</param>
        ///<param name="year">The year.</param>
        ///<param name="bytes">The bytes.</param>
        ///<returns></returns>
        public static IEnumerable<IStructureData> DeSerializeBinaryData(TaxTypeEnum taxType, short year, byte[] bytes)
        {
            // This is an iterator, so nothing is read until the caller enumerates it. The memory
            // stream and reader stay open until enumeration finishes or is disposed. Null bytes or
            // an unknown tax type and year give an empty sequence.
            if (bytes != null)
            {
                var store = StoreFactory.GetStore(taxType, year);
                if (store != null)
                {
                    var dict = store.KeywordDictionary.DefaultDictionary;
                    using (var stream = new MemoryStream(bytes))
                    {
                        // The reader decodes text with BinaryHelper.LegacyDataEncoding, so string
                        // fields in the buffer must use that encoding.
                        using (var reader = new BinaryReader(stream, BinaryHelper.LegacyDataEncoding))
						{
							// When debugging is on, DebugDump reads the whole stream and then
							// seeks back to the start. ReadCF therefore still parses from the
							// first byte.
							DebugDump(dict, reader);
							var taxData = BinaryBaseReader.ReadCF(dict, reader);
							// Group and keyword definitions are merged into one sequence because
							// the matcher splits them again by type when it builds its lookups.
							var allDefinition = dict.Groups.OfType<IKeywordDictionaryItem>().Concat(dict.Keywords.OfType<IKeywordDictionaryItem>());
							// Only the root record's direct children go to the matcher. Deeper
							// records are reached when a matched group recurses into its own
							// children.
							foreach (var data in TaxDataItemToStructureData(store.AllStructure, allDefinition, taxData.Children))
							{
								yield return data;
							}
						}
                    }
                }
            }
        }

        ///<summary>
        /// Deserializes the tax data.
        ///</summary>
        ///<param name="taxType">Type of the tax.</param>
        ///<param name="year">The year.</param>
        ///<param name="taxData">The tax data.</param>
        ///<returns></returns>
        public static IEnumerable<IStructureData> DeSerializeTaxData(TaxTypeEnum taxType, short year, ITaxDataItem taxData)
        {
            // Same matching as the binary path, but the record tree is already parsed, so no
            // stream or debug dump is involved. A null tree or missing store yields nothing.
            if (taxData != null)
            {
                var store = StoreFactory.GetStore(taxType, year);
                if (store != null)
                {
                    var dict = store.KeywordDictionary.DefaultDictionary;
                    var allDefinition = dict.Groups.OfType<IKeywordDictionaryItem>().Concat(dict.Keywords.OfType<IKeywordDictionaryItem>());
                    foreach (var data in TaxDataItemToStructureData(store.AllStructure, allDefinition, taxData.Children))
                    {
                        yield return data;
                    }
                }
            }
        }

        ///<summary>
        /// Dictionary to StructureData
        ///</summary>
        ///<param name="allStructure">All structure.</param>
        ///<param name="allDefinition">The all definition.</param>
        ///<param name="allData">All data.</param>
        ///<returns></returns>
        private static IEnumerable<IStructureData> TaxDataItemToStructureData(IEnumerable<IStructureItem> allStructure, IEnumerable<IKeywordDictionaryItem> allDefinition, IEnumerable<ITaxDataItem> allData)
        {
            // If any input is null the iterator yields nothing. Each recursive call builds its own
            // lookups and its own matched set, so claiming a record is tracked per level only.
            if (allStructure != null && allDefinition != null && allData != null)
            {
                // ILookup returns an empty sequence for an absent key, so the indexers below need
                // no key-existence checks.
                var groupDefinitionsById = allDefinition.OfType<IGroupDefinition>().ToLookup(x => x.GroupID);
                var subGroupDefinitionsById = allDefinition.OfType<IKeywordDefinition>().Where(x => x.IsSubGroupBranch).Select(x => x.SubGroup).ToLookup(x => x.GroupID);
                var keywordDefinitionById = allDefinition.OfType<IKeywordDefinition>().ToLookup(x => x.KeywordID);

                var groupDataById = allData.OfType<IGroupData>().ToLookup(x => x.GroupID);
                var keywordDataById = allData.OfType<IKeywordData>().ToLookup(x => x.KeywordID);

                // Equality here is reference identity with RuntimeHelpers hash codes. Two records
                // with identical fields are still separate entries, and Add returning false means
                // this exact record was already claimed by an earlier structure item at this
                // level.
                var matched = new HashSet<IKeywordData>(new LambdaEqualityComparer<IKeywordData>((x, y) => { return x == y; }, x => RuntimeHelpers.GetHashCode(x)));

                foreach (var source in allStructure)
                {
                    // A structure item counts as repeating only when MaxOccurs is set and above
                    // one. This decides whether several matching group records stay separate or
                    // are merged.
                    var repeats = (source.MaxOccurs.HasValue && source.MaxOccurs.Value > 1);

                    // Structure items with a Group part are matched against group records. All
                    // others are matched against keyword records by their Keyword part, and items
                    // with neither are skipped.
                    var kxObj = source.ID.GetVal(PartKey.Group);
                    if (kxObj != null)
                    {
                        #region GROUP

                        //Impossible to match a null group number
                        var ID = (int)kxObj;
                        if (ID <= 0)
                        {
                            //Unable to match ID 0000 - this case seems to happen in 2007 and earlier data
                            continue;
                        }

                        // Several definitions can share a group ID. IsMatch keeps only the one
                        // whose header keyword ('G') or branch keyword ('S') equals the source's
                        // Keyword part.
                        foreach (var definition in groupDefinitionsById[ID])
                        {
                            //Check for match of Group Type
                            if (!IsMatch(source, definition)) { continue; }

                            //Group Header
                            var dGroups = groupDataById[ID].Where(x => IsMatch(source, definition, x)).ToArray();
                            // Group records must match the group ID and also the header or branch
                            // keyword record, including any EnumVal on the source.
                            if (dGroups.Any())
                            {
                                //Return all data when the source can repeat
                                if (repeats || dGroups.Count() <= 1)
                                {
                                    // One structure item is yielded per matching group record,
                                    // each carrying the record's instance when MaxOccurs is set.
                                    // The continue has no further effect, because nothing follows
                                    // inside this loop iteration.
                                    foreach (var dGroup in dGroups)
                                    {
                                        var data = TaxDataItemToStructureData(source, definition, dGroup);
                                        if (data != null) { yield return data; }
                                    }
                                    continue;
                                }
                                else
                                {
                                    // A non-repeating item with several matching records is merged
                                    // into one. For two records the merge yields a single xData
                                    // whose children come from both.
                                    var data = TaxDataItemsToStructureData(source, definition, dGroups);
                                    if (data != null) { yield return data; }
                                }
                            }
                            else if (definition.GroupType == 'S')
                            {
                                // When no group record matched, a subgroup can still be fed
                                // straight from its branch keyword records. Each record is claimed
                                // in the matched set, so a record that reaches an item here is not
                                // offered again at this level.
                                if (definition is ISubGroupDefinition sub)
                                {
                                    //Sequential subgroup with the same sub group as *Group Header* may contain unmatched data - this will over ride the matching - eg 2014 CA RardType 27
                                    foreach (var dSub in keywordDataById[sub.BranchKeyword.KeywordID])
                                    {
                                        //Check for the correct enum value and have we already matched it?
                                        if (!IsMatch(source, sub.BranchKeyword, dSub) || !matched.Add(dSub)) { continue; }

                                        var data = TaxDataItemToStructureData(source, sub, dSub);
                                        if (data != null) { yield return data; }
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        #region KEYWORD

                        // Only the first definition for the keyword is used. When none exists,
                        // IsMatch still accepts records for an item without an EnumVal part, but
                        // the conversion returns null, so the record is claimed and yields
                        // nothing.
                        var kxKeyword = source.ID.GetVal(PartKey.Keyword);
                        if (kxKeyword != null)
                        {
                            var keyword = (int)kxKeyword;
                            var definition = keywordDefinitionById[keyword].FirstOrDefault();
                            // The matched count before both loops is kept so the default-tick
                            // check below can tell whether either loop claimed any record for this
                            // item.
                            var matchedBefore = matched.Count;

                            //Matching values to keywords
                            foreach (var data in keywordDataById[keyword])
                            {
                                //Check for a matching enum value and have we already matched it? - Bug fix - supress 12056 (wage type) EnumVal 2 from both Cert and W&S
                                if (!IsMatch(source, definition, data) || !matched.Add(data)) { continue; }

                                //Matching for keywords without enum value
                                var item = TaxDataItemToStructureData(source, definition, data);
                                if (item != null) { yield return item; }
                            }

                            //Matching manually coded values within the same group (e.g. 3962 Journey Desc. for 3961)
                            var group = definition?.Group?.GroupID;
                            // Records coded inside groups are found by scanning the keyword
                            // children of every group record whose ID is the definition's group
                            // ID. Records already claimed above are skipped by the matched set.
                            if (group.HasValue)
                            {
                                foreach (var data in groupDataById[group.Value].SelectMany(g => g.Children.OfType<IKeywordData>()))
                                {
                                    //Check for the correct enum value and have we already matched it?
                                    if (!IsMatch(source, definition, data) || !matched.Add(data)) { continue; }

                                    var item = TaxDataItemToStructureData(source, definition, data);
                                    if (item != null) { yield return item; }
                                }
                            }

                            //Matching Default True Tick boxes
                            if (matched.Count == matchedBefore && IsMatchDefaultTrueTick(source, definition))
                            {
                                var item = CreateFalseTick(source, definition);
                                if (item != null) { yield return item; }
                            }
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a subgroup branch keyword record as a structure item. Its children are matched
        /// from the subgroup's items plus the branch keyword, against that single record only, so
        /// only this record can fill them.
        /// </summary>
        private static IStructureData TaxDataItemToStructureData(IStructureItem source, ISubGroupDefinition definition, IKeywordData data)
        {
            xData xdata = null;
            if (source != null && definition != null && data != null)
            {
                // With MaxOccurs set, the identifier takes the record's instance. Without it, the
                // source identifier is used unchanged.
                xdata = new xData()
                {
                    ID = CommonPort.CopyIdentifier((source.MaxOccurs == null) ? source.ID : source.ID.FromCombineInstance((short?)data.Instance)),
                    Children = TaxDataItemToStructureData(source.Children, definition.Items.Concat(definition.BranchKeyword), new[] { data }).OfType<xData>().ToList(),
                    Values = new List<xVal>()
                };
            }
            return xdata;
        }

        /// <summary>
        /// Converts one group record. A null definition gives null before anything is built.
        /// </summary>
        private static IStructureData TaxDataItemToStructureData(IStructureItem source, IGroupDefinition definition, IGroupData data)
        {
            xData xdata = null;

            if (source != null && data != null)
            {
                if (definition == null) { return xdata; }

                var children = source.Children;
                var items = definition.Items;
                var definitions = data.Children;

                // For a subgroup, the branch keyword is added to both the definitions and the
                // data, so the child structure item for the branch keyword can match its own
                // record.
                if (definition.GroupType == 'S')
                {
                    if (definition is ISubGroupDefinition sub && data is ISubGroupData sdat)
                    {
                        items = items.Concat(sub.BranchKeyword);
                        definitions = definitions.Concat(sdat.BranchKeyword);
                    }
                }

                // Children come from a recursive match of the source's child structure against the
                // group's record children. Values start empty because groups carry their data in
                // children.
                xdata = new xData()
                {
                    ID = CommonPort.CopyIdentifier((source.MaxOccurs == null) ? source.ID : source.ID.FromCombineInstance((short?)data.Instance)),
                    Children = TaxDataItemToStructureData(children, items, definitions).OfType<xData>().ToList(),
                    Values = new List<xVal>()
                };

                //Pages
                var dPageHint = data.Children.OfType<IKeywordData>().FirstOrDefault(x => x.KeywordID == _PageHintKeywordID && x.Field1 != null);
                // Only direct keyword children are searched for the page hint. The first one with
                // a non-null Field1 wins, and a group without one keeps a null Page.
                if (dPageHint != null)
                {
                    xdata.Page = dPageHint.Field1;
                }
            }
            return xdata;
        }

        /// <summary>
        /// Converts a set of TaxData items to a single StructureData
        /// </summary>
        /// <param name="source"></param>
        /// <param name="definition"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static IStructureData TaxDataItemsToStructureData(IStructureItem source, IGroupDefinition definition, IEnumerable<IGroupData> data)
        {
            // Merges several records of a non-repeating group into the first one's xData. A null
            // or empty result from every record gives null.
            xData xdata = null;
            if (source != null && data != null)
            {
                // streams is a deferred query, so First and Skip(1) each run the conversion again.
                // The children added below therefore come from a later run than the xdata object
                // kept here.
                var streams = data.Select(x => TaxDataItemToStructureData(source, definition, x)).Where(x => x != null).OfType<xData>();
                if (streams.Any())
                {
                    xdata = streams.First();
                    if (streams.MoreThan(1))
                    {
                        // Instanced children from later records are renumbered after the first
                        // record's highest instance. For example, if the first record holds
                        // instances 1 and 2, later ones become 3, 4 and so on. With no instanced
                        // children, Max gives null and numbering starts at 1.
                        short seq = (short)((xdata.Children.Select(x => x.ID.Instance).Where(x => x.HasValue).Max() ?? 0) + 1);
                        foreach (var stream in streams.Skip(1))
                        {
                            foreach (var child in stream.Children)
                            {
                                if (child.ID.Instance != null) { child.ID.Instance = seq++; }
                                xdata.Children.Add(child);
                            }
                        }

                        var toSum = new List<xData>();
                        var toReturn = new List<xData>();
                        foreach (var child in xdata.Children)
                        {
                            // Children with no Group part that are either uninstanced or keyword
                            // 13406 are collected for summing. Grouped children and other
                            // instanced children are kept as they are.
                            if (!child.ID.HasPart(PartKey.Group) && 
                                (child.ID.Instance == null || child.ID.CompareIdentPart(PartKey.Keyword, 13406)))
                            {
                                toSum.Add(child);
                            }
                            else
                            {
                                toReturn.Add(child);
                            }
                        }

                        // The summed children are appended after the kept ones, so child order
                        // changes whenever a merge takes place.
                        toReturn.AddRange(SumNonRepeatables(toSum, PartKey.Keyword, PartKey.EnumVal));

                        xdata.Children = toReturn;
                    }
                }
            }
            return xdata;
        }

        /// <summary>
        /// Partitions items by each part key in turn, then sums within each final partition. With
        /// one or zero items, or a null set, the input passes straight through unchanged.
        /// </summary>
        private static IEnumerable<xData> SumNonRepeatables(IEnumerable<xData> items, params PartKey[] parts)
        {
            var toReturn = new List<xData>();
            if (items != null)
            {
                if (items.MoreThan(1))
                {
                    if (parts.Length > 0)
                    {
                        var next = parts.Skip(1).ToArray();
                        // Items are grouped by the first part's value converted to an integer.
                        // Each group recurses with the remaining keys, so all items in a group
                        // share the Keyword value, then the EnumVal value.
                        foreach (var set in items.ToLookup(x => Conversion.ConvertToInteger(x.ID.GetVal(parts[0]))))
                        {
                            toReturn.AddRange(SumNonRepeatables(set, next));
                        }
                    }
                    else
                    {
                        // Once the keys are used up, items are grouped by their Index value, where
                        // items with no Index share a null key. The first Decimal value is kept
                        // for summing, along with its parsed number.
                        foreach (var set in items.Select(x => new { x, eval = x.Values.FirstOrDefault(y => y.Type == ValType.Index) }).Select(x => new { x, cval = x.x.Values.FirstOrDefault(y => y.Type == ValType.Decimal) }).Select(x => new { E = (x.x.eval == null) ? null : Conversion.ConvertToUShort(x.x.eval.Value), Cvalue = x.cval, C = (x.cval == null) ? null : Conversion.ConvertToDecimal(x.cval.Value), Item = x.x.x }).ToLookup(x => x.E))
                        {
                            if (set.MoreThan(1))
                            {
                                var first = set.First();
                                // The nullable sum skips items whose Decimal value is missing or
                                // unparsable. For example, 10.50 and 4.25 under the same Index
                                // leave 14.75 on the first item.
                                var sum = set.Sum(x => x.C);
                                if (first.Cvalue != null) { first.Cvalue.Value = Conversion.ConvertToString(sum); }
                                // The merged items are flagged IsRemoved and left out of the
                                // result. The first item's Decimal value is overwritten only if it
                                // has one; otherwise the sum is discarded.
                                foreach (var other in set.Skip(1)) { other.Item.IsRemoved = true; }
                                toReturn.Add(first.Item);
                            }
                            else
                            {
                                toReturn.AddRange(set.Select(x => x.Item));
                            }
                        }
                    }
                }
                else
                {
                    toReturn.AddRange(items);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Turns one keyword record into one structure item. Field1 goes to value ID 1, Field2 to
        /// ID 2 and other text to ID 0, with fallbacks when the fields do not fit. An item that
        /// ends with no values is returned as null.
        /// </summary>
        private static IStructureData TaxDataItemToStructureData(IStructureItem source, IKeywordDefinition definition, IKeywordData data)
        {
            xData xdata = null;
            try
            {
                if (source != null && data != null)
                {
                    if (definition == null)
                    {
                        return xdata; //Not parsing data we don't have a document description for
                    }

                    xdata = new xData()
                    {
                        ID = CommonPort.CopyIdentifier((source.MaxOccurs == null) ? source.ID : source.ID.FromCombineInstance((short?)data.Instance)),
                        Children = new List<xData>(0) //Note: This will always be empty
                    };

                    var values = new List<xVal>();
                    // Values are keyed by ID, so a source with duplicate value IDs makes
                    // ToDictionary throw. That exception is caught below and the record is
                    // discarded.
                    var items = source.Values.ToDictionary(x => x.ID);

                    var field1 = data.Field1;
                    // For hierarchy fields, a leading or trailing 00 segment is rewritten to 01.
                    // For example, "00-123-00" becomes "01-123-01". Other Field1 data is used
                    // unchanged.
                    if (definition.TypeField1 == KeywordDataType.BRINEMEXHierarchy && data.Field1 != null)
                    {
                        //Special case for the first flower box on the 2013 Fit4BAS company scope (FIN/ [QLD] [Industry Code])
                        field1 = Regex.Replace(data.Field1, "^00-", "01-");
                        field1 = Regex.Replace(field1, "-00$", "-01");
                    }
                    var field2 = data.Field2;

                    // Each field is placed only when the source has a value with that ID and the
                    // value's type accepts the text under the field's declared data type.
                    if (field1 != null && items.TryGetValue(1, out var val1) && val1.IsValueTypeCompatible(definition.TypeField1, field1))
                    {
                        values.Add(CopyValueData(val1, field1));
                    }

                    if (field2 != null && items.TryGetValue(2, out var val2) && val2.IsValueTypeCompatible(definition.TypeField2, field2))
                    {
                        values.Add(CopyValueData(val2, field2));
                    }

                    // Other text is placed only when the keyword definition has an other-text enum
                    // and the record has text for it, and it goes to value ID 0.
                    if (definition.OtherTextEnum != null)
                    {
                        if (data.OtherText != null)
                        {
                            if (items.TryGetValue(0, out val1)) { values.Add(CopyValueData(val1, data.OtherText)); }
                        }
                    }

                    //Where Field1 and Field2 are held the other way round, match each against the other value
                    if (!values.Any() && (data.Field1 != null || data.Field2 != null))
                    {
                        // Runs only when nothing was placed above. It tries Field1 as value 2 and
                        // Field2 as value 1, each still checked against its own field type.
                        if (data.Field1 != null && items.TryGetValue(2, out val2) && val2.IsValueTypeCompatible(definition.TypeField1, data.Field1))
                        {
                            values.Add(CopyValueData(val2, data.Field1));
                        }

                        if (data.Field2 != null && items.TryGetValue(1, out val1) && val1.IsValueTypeCompatible(definition.TypeField2, data.Field2))
                        {
                            values.Add(CopyValueData(val1, data.Field2));
                        }
                    }

                    //Where Field1 and Field2 are not identifiable, but Field1 is multiple keywords, use where Field1 is equivalent Data Enum<->ValType
                    if (!values.Any() && data.Field1 != null)
                    {
                        // This last fallback applies only to keywords with no second field type.
                        // It puts Field1 into value 1 if the text converts to that value's type,
                        // without the declared-type check used above.
                        if (!definition.TypeField2.HasValue && items.TryGetValue(1, out val1) && Conversion.IsConvertible(data.Field1, val1.Type))
                        {
                            values.Add(CopyValueData(val1, data.Field1));
                        }
                    }

                    //Add extra JTx data - values[].p[kjs 0-49] 
                    values.AddRange(CopyAltJData(source.Values, data.Children.OfType<IAltJData>()));

                    // Alternative-jurisdiction values are added after the field values, so they
                    // alone can keep an item from being dropped below.
                    xdata.Values = values;
                }
                // An item with no values is dropped. The record is still claimed in the caller's
                // matched set, so it does not count as unmatched for the default-tick check.
                if (xdata != null && !xdata.Values.Any()) { xdata = null; } //Remove group items that cannot be serialised further down the data pipeline

            }
            catch (Exception ex)
            {
                // Any failure is traced to both sources and the record is discarded: xdata returns
                // as built so far, or null, depending on when the exception occurred.
                _TraceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                _TraceSourceIO.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                _TraceSourceIO.TraceEvent(TraceEventType.Verbose, 0, $"Discarded {data.KeywordID} {data.Field1} {data.Field2}");
            }
            return xdata;
        }

        /// <summary>
        /// Builds the explicit false for a Boolean that defaults to true. "0" goes through
        /// CopyValueData and becomes False. If the source has no Boolean value, Values is left
        /// unassigned.
        /// </summary>
        private static IStructureData CreateFalseTick(IStructureItem source, IKeywordDefinition definition)
        {
            xData xdata = null;
            if (source != null && definition != null)
            {
                xdata = new xData()
                {
                    ID = CommonPort.CopyIdentifier(source.ID),
                    Children = new List<xData>(0) //Note: This will always be empty
                };
                if (source.Values.FirstOrDefault(x => x.Type == ValType.Boolean) is IValueBoolean val)
                {
                    xdata.Values = new List<xVal>() { CopyValueData(val, "0") };
                }
            }
            return xdata;
        }

        /// <summary>
        /// Matches a structure item to a group definition. The group IDs must agree, and the item's
        /// Keyword must be the header keyword for 'G' or the branch keyword for 'S'. Any other
        /// group type never matches.
        /// </summary>
        private static bool IsMatch(IStructureItem source, IGroupDefinition definition)
        {
            if (source != null && definition != null)
            {
                if (source.ID.CompareIdentPart(PartKey.Group, definition.GroupID))
                {
                    switch (definition.GroupType)
                    {
                        case 'G':
                            return source.ID.CompareIdentPart(PartKey.Keyword, definition.GroupHeader.KeywordID);
                        case 'S':
                            return source.ID.CompareIdentPart(PartKey.Keyword, (definition as ISubGroupDefinition).BranchKeyword.KeywordID);
                    }
				}
            }

            return false;
        }

        /// <summary>
        /// Matches a group record. 'G' records need a header whose keyword and enum fit the source,
        /// and 'S' records defer to the subgroup check. Any other record type returns false.
        /// </summary>
        private static bool IsMatch(IStructureItem source, IGroupDefinition definition, IGroupData data)
        {
            if (source != null && definition != null && data != null)
            {
                switch (data.Type)
                {
                    case 'G':
                        if (data.GroupHeader != null && source.ID.CompareIdentPart(PartKey.Group, data.GroupID))
                        {
                            return IsMatch(source, definition.GroupHeader, data.GroupHeader);
                        }
                        break;
                    case 'S':
                        return IsMatchSub(source, definition as ISubGroupDefinition, data as ISubGroupData);
                }
            }

            return false;

        }

        /// <summary>
        /// A subgroup record matches when its group ID equals the source's Group part and its
        /// branch keyword record passes the keyword and enum check.
        /// </summary>
        private static bool IsMatchSub(IStructureItem source, ISubGroupDefinition definition, ISubGroupData data)
        {
            return (source != null && definition != null && data != null)
                && source.ID.CompareIdentPart(PartKey.Group, data.GroupID)
                && IsMatch(source, definition.BranchKeyword, data.BranchKeyword);
        }

        /// <summary>
        /// The keyword IDs must agree. If the source also carries an EnumVal, the record's enum
        /// must equal it. With no definition, or no readable enum, such a source never matches,
        /// while a source without EnumVal matches on keyword alone.
        /// </summary>
        private static bool IsMatch(IStructureItem source, IKeywordDefinition definition, IKeywordData data)
        {
            if (source != null && data != null)
            {
                if (source.ID.CompareIdentPart(PartKey.Keyword, data.KeywordID))
                {
                    if (source.ID.HasPart(PartKey.EnumVal))
                    {
                        var dataEnum = (definition == null) ? null : GetEnumValue(definition, data);
                        return (dataEnum != null) && source.ID.CompareIdentPart(PartKey.EnumVal, dataEnum.Value);
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the keywords agree and the source's first Boolean value has a Default
        /// that converts to true. A missing or unparsable Default counts as false.
        /// </summary>
        private static bool IsMatchDefaultTrueTick(IStructureItem source, IKeywordDefinition definition)
        {
            if (source != null && definition != null)
            {
                if (source.ID.CompareIdentPart(PartKey.Keyword, definition.KeywordID))
                {
                    //Check if Default is true
                    var boolean = source.Values.FirstOrDefault(x => x.Type == ValType.Boolean) as IValueBoolean;
                    if (boolean != null)
                    {
                        var boolval = Conversion.ConvertToBooleanNull(boolean.Default);
                        if (boolval.HasValue && boolval.Value) { return true; }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for a null source or data. Otherwise the xVal always gets the source's ID
        /// and type, but Value stays unset when the text cannot be converted.
        /// </summary>
        private static xVal CopyValueData(IValueItem source, string data)
        {
            xVal xValue = null;
            if (source != null && data != null)
            {
                xValue = new BRINEMEX.Portable.Data.xVal()
                {
                    ID = source.ID,
                    Type = source.Type
                };

                switch (source.Type)
                {
                    case ValType.Boolean:
                        // Any integer text maps to a Boolean: "0" gives False and "1" or "5" give
                        // True. Text that is not an integer leaves Value unset.
                        var v = Conversion.ConvertToInteger(data);
                        if (v == null) { break; }
                        xValue.Value = (v.Value == 0) ? bool.FalseString : bool.TrueString;
                        break;
                    case ValType.Index:
                        // An index of 0 becomes a null value, so "0" reads as no selection. "7"
                        // stays "7", and unparsable text leaves Value unset.
                        var i = Conversion.ConvertToUShort(data);
                        if (i == null) { break; }
                        xValue.Value = (i.Value == 0) ? null : i.Value.ToString();
                        break;
                    case ValType.Ident:
                    case ValType.String:
                        // Only trailing spaces are trimmed, so "ABC  " becomes "ABC" while leading
                        // spaces are kept.
                        xValue.Value = data?.TrimEnd(' '); //Text data in Keyword dictionary is sometime padded with spaces
                        break;
                    default:
                        // Other types keep the text verbatim when it converts to the value's type.
                        // Otherwise only a trace line is written and Value stays unset.
                        if (Conversion.IsConvertible(data, source.Type))
                        {
                            xValue.Value = data;
                        }
                        else
                        {
                            Trace.WriteLine($"Incompatible data '{data}' for type '{source.Type}'");
                        }
                        break;
                }
            }

            return xValue;
        }

        /// <summary>
        /// Copy JReturn Database Data from ITaxDataItem
        /// </summary>
        /// <param name="allValues"></param>
        /// <param name="allData"></param>
        /// <returns></returns>
        private static IEnumerable<xVal> CopyAltJData(IEnumerable<IValueItem> allValues, IEnumerable<IAltJData> allData)
        {
            if (allValues != null && allData != null)
            {
                foreach (var value in allValues)
                {
                    //Check for possible AltJ type
                    var jurisdiction = default(TaxJurisdiction);
                    // Only value IDs that map to a jurisdiction receive these extra values, each
                    // from the records of its own jurisdiction.
                    if (!DataUtility.TryAltIntToEnum(value.ID, out jurisdiction)) { continue; }

                    // One value is produced per matching record, all sharing the source value's
                    // ID, so an ID can appear several times. A record with null Value gives a null
                    // entry, which serializeChildren skips.
                    foreach (var data in allData.Where(x => x.Jurisdiction == jurisdiction))
                    {
                        yield return CopyValueData(value, data.Value);
                    }
                }
            }
        }

        private static xVal CreatePageHintValueData(string pageHint)
        {
            xVal xValue = null;
            if (!string.IsNullOrEmpty(pageHint))
            {
                xValue = new xVal()
                {
                    Type = ValType.String,
                    Value = pageHint,
                    ID = 0x00
                };
            }
            return xValue;
        }

        private static int? GetEnumValue(IKeywordDefinition definition, IKeywordData data)
        {
            string input = null;

            // The enum comes from Field1 when the first field is a positive integer or the keyword
            // is 10003. Otherwise it comes from Field2 when that field is a positive integer. If
            // neither applies, input stays null.
            if (definition.TypeField1 == KeywordDataType.PositiveInteger || data.KeywordID == 10003)
            {
                input = data.Field1;
            }
            else if (definition.TypeField2.HasValue)
            {
                if (definition.TypeField2.Value == KeywordDataType.PositiveInteger)
                {
                    input = data.Field2;
                }
            }

            int? output = null;
            try
            {
                // Conversion errors are swallowed, so unreadable text gives null, and the EnumVal
                // comparison in IsMatch then fails.
                output = Conversion.ConvertToInteger(input);
            }
            catch (Exception) { }

            return output;
        }

        private static void DebugDump(IKeywordDictionary keywordDictionary, BinaryReader reader)
        {
            // Runs only when ConfigValues reports debug mode. It does not depend on a DEBUG build.
            if (keywordDictionary != null && reader != null && ConfigValues.Instance.IsDebug)
            {
                var sb = new StringBuilder();
                sb.AppendLine();
                using (var writer = new StringWriter(sb))
                {
                    TXTWriter.WriteRecords(writer, BinaryBaseReader.GetRecords(keywordDictionary, reader));
                    // GetRecords has consumed the stream, so the position is reset to the start
                    // before the caller parses the same reader.
                    reader.BaseStream.Seek(0, SeekOrigin.Begin);
                }
                _TraceSource.TraceInformation(sb.ToString());
            }
        }

        [Conditional("DEBUG")]
        private static void DebugDump(IKeywordDictionary keywordDictionary, ITaxDataItem data)
        {
            if (keywordDictionary != null && data != null)
            {
                var sb = new StringBuilder();
                sb.AppendLine();
                using (var writer = new StringWriter(sb))
                {
                    TXTWriter.Write(writer, data, keywordDictionary, new TXTWriterSettings()
                    {
                        ShowKeywordName = true
                    });
                }
                _TraceSource.TraceInformation(sb.ToString());
            }
        }
        #endregion

        #region Whole of Structure

        #region xData - To be consolidated?!

        /// <summary>
        /// Converts register data to XML.
        /// </summary>
        /// <param name="collection">The register values.</param>
        /// <returns></returns>
        public static XElement SerializeAllStruture(IEnumerable<IStructureItem> collection)
        {
            // Writes live structure items as a Data root, in the same S layout that
            // DeSerializeData reads.
            var xBase = new XElement("Data");
            recurseSerialize(xBase, collection);
            return xBase;
        }

        /// <summary>
        /// Recursive serializer for register.
        /// </summary>
        /// <param name="parent">The parent XML node.</param>
        /// <param name="collection">The register values.</param>
        private static void recurseSerialize(XElement parent, IEnumerable<IStructureItem> collection)
        {
            // Template items are skipped. Every remaining item is cast to IStructureLive by the
            // foreach, so an item that does not implement it throws InvalidCastException.
            foreach (IStructureLive item in collection.Where(q => !q.Template))
            {
                if (item.IsRemoved) { continue; }

                //If there are no child items and no data contained set the element to placeholder
                if (!item.Children.Any())
                {
                    // A leaf is written only if it has a set value or a live note. This check is
                    // not applied to parents, so a parent whose children are all pruned still
                    // writes an empty Items element.
                    if (!item.Values.Any(q => q.Object != null))
                    {
                        //the element contains no child elements and no child values so set the element value
                        if (item.Notes == null || !item.Notes.Any(q => !q.IsRemoved))
                        {
                            continue;
                        }
                    }
                }

                var xItem = new XElement("S");

                // Unlike serializeChildren, this writes only the k, g and e parts. An Ident part
                // is not stored in this output.
                foreach (var part in item.ID.GetParts)
                {
                    switch (part.Key)
                    {
                        case PartKey.Keyword:
                            xItem.Add(new XAttribute("k", part.Val));
                            break;

                        case PartKey.Group:
                            xItem.Add(new XAttribute("g", part.Val));
                            break;

                        case PartKey.EnumVal:
                            xItem.Add(new XAttribute("e", part.Val));
                            break;
                    }
                }

                if (item.ID.Instance.HasValue)
                {
                    xItem.Add(new XAttribute("i", item.ID.Instance));
                }

                if (item.Page != null)
                {
                    xItem.Add(new XAttribute("page", item.Page));
                }

                // Values whose Object is null are left out. A leaf that passed the check above
                // therefore still has at least one V element or note.
                foreach (var value in item.Values)
                {
                    if (value.Object == null) { continue; } //Ignore Unset Values

                    xItem.Add(SerializeValue(value));
                }

                if (item.Notes != null)
                {
                    foreach (var note in item.Notes.Where(q => !q.IsRemoved))
                    {
                        if (note == null) { continue; }
                        xItem.Add(SerializeNote(note));
                    }
                }

                if (item.Children.Any())
                {
                    //Serialize the lower structure
                    var eChildren = new XElement("Items");
                    recurseSerialize(eChildren, item.Children);

                    xItem.Add(eChildren);
                }

                parent.Add(xItem);
            }
        }

        #endregion

        #region xDataDB - To be consolidated?!

        /// <summary>
        /// Converts register data to XML.
        /// </summary>
        /// <param name="collection">The register values.</param>
        /// <returns></returns>
        public static XElement SerializeAllStruture(IEnumerable<IStructureData> collection)
        {
            // Same output as the IStructureItem overload, but built from structure data, where a
            // value counts as set when its text is non-empty.
            var xBase = new XElement("Data");
            recurseSerialize(xBase, collection);
            return xBase;
        }

        /// <summary>
        /// Recursive serializer for register.
        /// </summary>
        /// <param name="parent">The parent XML node.</param>
        /// <param name="collection">The register values.</param>
        private static void recurseSerialize(XElement parent, IEnumerable<IStructureData> collection)
        {
            foreach (var item in collection)
            {
                // A removed item drops its subtree. Unlike the other overload there is no template
                // filter, and GetChildren and GetValues must be non-null because they are
                // enumerated directly.
                if (item.GetIsRemoved) { continue; }

                //If there are no child items and no data contained set the element to placeholder
                if (!item.GetChildren.Any())
                {
                    // A leaf with only empty or null value text and no live note is skipped, so
                    // empty strings are treated the same as unset values.
                    if (!item.GetValues.Any(q => !string.IsNullOrEmpty(q.Value)))
                    {
                        //the element contains no child elements and no child values so set the element value
                        if (item.GetNotes == null || !item.GetNotes.Any(q => !q.IsRemoved))
                        {
                            continue;
                        }
                    }
                }

                var xItem = new XElement("S");

                foreach (var part in item.GetID.GetParts)
                {
                    switch (part.Key)
                    {
                        case PartKey.Keyword:
                            xItem.Add(new XAttribute("k", part.Val));
                            break;

                        case PartKey.Group:
                            xItem.Add(new XAttribute("g", part.Val));
                            break;

                        case PartKey.EnumVal:
                            xItem.Add(new XAttribute("e", part.Val));
                            break;
                    }
                }

                if (item.GetID.Instance.HasValue)
                {
                    xItem.Add(new XAttribute("i", item.GetID.Instance));
                }

                if (item.GetPage != null)
                {
                    xItem.Add(new XAttribute("page", item.GetPage));
                }

                foreach (var value in item.GetValues)
                {
                    // Null values and empty text are both skipped, which keeps V elements from
                    // being written empty.
                    if (string.IsNullOrEmpty(value?.Value)) { continue; } //Ignore Unset Values

                    xItem.Add(SerializeValue(value));
                }

                if (item.GetNotes != null)
                {
                    foreach (var note in item.GetNotes.Where(q => !q.IsRemoved))
                    {
                        if (note == null) { continue; }
                        xItem.Add(SerializeNote(note));
                    }
                }

                if (item.GetChildren.Any())
                {
                    //Serialize the lower structure
                    var eChildren = new XElement("Items");
                    recurseSerialize(eChildren, item.GetChildren);

                    xItem.Add(eChildren);
                }

                parent.Add(xItem);
            }
        }

        #endregion

        #region Common

        /// <summary>
        /// The value text comes from ObjectString, and the type is written as its numeric byte, as
        /// in SerializeDataValue.
        /// </summary>
        private static XElement SerializeValue(IValueItem value)
        {
            var xVal = new XElement("V");

            xVal.Add(new XAttribute("id", value.ID));
            xVal.Add(new XAttribute("type", (byte)value.Type));
            xVal.Value = value.ObjectString;

            return xVal;
        }

        private static XElement SerializeValue(IValueData value)
        {
            var xVal = new XElement("V");

            xVal.Add(new XAttribute("id", value.ID));
            xVal.Add(new XAttribute("type", (byte)value.Type));
            // A null Value leaves the element empty instead of assigning null to it.
            if (value.Value != null) { xVal.Value = value.Value; }

            return xVal;
        }

        #endregion

        private static xVal CreateFromValue(XElement xField)
        {
            return new xVal()
            {
                ID = byte.Parse(xField.Attribute("id").Value),
                Value = xField.Value,
                Type = (ValType)Enum.Parse(typeof(ValType), xField.Attribute("type").Value)
            };
        }

        private static xNote CreateFromNote(XElement x)
        {
            // Optional attributes read back as null when absent. Both date attributes are taken
            // through Value, so each N element must carry crD and mfD as SerializeNote writes
            // them.
            return new xNote
            {
                Flag = (NoteFlag?)XmlFormatter.ByteValue(x.Attribute("flg")),
                Priority = XmlFormatter.ByteValue(x.Attribute("pri")),
                ModifiedBy = XmlFormatter.GuidValue(x.Attribute("ident")),
                DateCreated = XmlFormatter.DateValue(x.Attribute("crD")).Value,
                DateModified = XmlFormatter.DateValue(x.Attribute("mfD")).Value,
                Note = x.Value,
                IsRemoved = false
            };
        }

        ///<summary>
        /// Searches all structure data for the highest occurance number
        ///</summary>
        ///<returns>Maximum instance</returns>
        private static int GetInstance(IEnumerable<IStructureData> collection, int k, int? g, int? e)
        {
            var ibuilder = new IdentBuilder(IdentifierType.Keyword);
            ibuilder.AddPart(PartKey.Keyword, k);
            ibuilder.AddPart(PartKey.Group, g);
            ibuilder.AddPart(PartKey.EnumVal, e);
            var search = ibuilder.Complete();

            var i = 0;
            foreach (var match in collection.Where(q => q.GetID.Compare(search)))
            {
                var inst = match.GetID.Instance;
                if (inst.HasValue && inst > i)
                {
                    i = inst.Value;
                }
            }

            i++;
            return i;
        }

        #endregion
    }
}
