/*
 * Builds and edits relevance values: lists of include and exclude parts, each a RelevanceType
 * (APP, JUR or STR) paired with an enum value. Every editing method copies the source's Includes
 * and Excludes into new lists, changes the copies and returns a new RLC, so the source passed in
 * is not modified by these methods. Parts are matched throughout by the pair of Type and
 * Value.Equals. The editors keep each value they touch from ending up in both lists.
 * SerializeIncludes and SerializeExcludes write the 'A:', 'J:', 'S:' text form that Deserialize
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public static class RelevanceBuilder
    {
        #region Context

        /// <summary>
        /// The applicant and jurisdictions go straight to the RelevanceContext constructor. Because
        /// of params, callers can list any number of jurisdictions or none.
        /// </summary>
        public static IRelevanceContext BuildContext(ApplicantType app, params object[] jurs)
        {
            return new RelevanceContext(app, jurs);
        }

        /// <summary>
        /// A relevance holding the one value as an include of its own kind: TaxJurisdiction or
        /// StructureType. A null value gives an empty (Null) relevance.
        /// </summary>
        public static IRelevance AddEnum(Enum value)
        {
            var includes = new List<IRelevancePart>();
            // An enum of any other type, such as ApplicantType, matches neither branch and leaves
            // the list empty, giving the same result as a null value.
            if (value is TaxJurisdiction)
                includes.Add(new RelevancePart(RelevanceType.JUR, value));
            else if (value is StructureType)
                includes.Add(new RelevancePart(RelevanceType.STR, value));
            return new RLC(includes);
        }

        #endregion

        #region Validate

        /// <summary>
        /// Compares the <param name="a">source</param> with <param name="b">comparer</param>.
        /// </summary>
        public static bool AreEqual(IRelevance a, IRelevance b)
        {
            // Two null arguments also give false, so null is never equal to anything, another null
            // included.
            if (a == null || b == null)
            {
                return false;
            }

            // The four loops check that each side's includes and excludes are all found on the
            // other side, which amounts to set equality. Order is ignored and duplicates count
            // once, so includes {J:X, J:X} equal {J:X}. Values are compared with Equals, so a
            // boxed enum matches only the same enum type and value.
            foreach (IRelevancePart includeA in a.Includes)
            {
                if (!b.Includes.Any(q => q.Type == includeA.Type && q.Value.Equals(includeA.Value)))
                {
                    return false;
                }
            }

            foreach (IRelevancePart excludeA in a.Excludes)
            {
                if (!b.Excludes.Any(q => q.Type == excludeA.Type && q.Value.Equals(excludeA.Value)))
                {
                    return false;
                }
            }
            foreach (IRelevancePart includeB in b.Includes)
            {
                if (!a.Includes.Any(q => q.Type == includeB.Type && q.Value.Equals(includeB.Value)))
                {
                    return false;
                }
            }

            foreach (IRelevancePart excludeB in b.Excludes)
            {
                if (!a.Excludes.Any(q => q.Type == excludeB.Type && q.Value.Equals(excludeB.Value)))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes RLC Includes as a comma delimited string.
        /// 'A:' prefixes an ApplicantType value,
        /// 'J:' a TaxJurisdiction value and 'S:' a StructureType value.
        /// </summary>
        public static string SerializeIncludes(IRelevance input)
        {
            // A null input, or one whose Null flag is set, gives an empty string, which
            // Deserialize treats as no part list.
            if (input == null || input.Null)
                return "";

            var sb = new System.Text.StringBuilder();


            foreach (var part in input.Includes)
            {
                // A comma goes only before the second and later parts, so parts APP X and JUR Y
                // give "A:X,J:Y" with no trailing comma. Each Value is written through its
                // ToString, which for an enum is its member name.
                if (sb.Length > 0)
                    sb.Append(",");

                switch (part.Type)
                {
                    case RelevanceType.APP:
                        sb.Append("A:" + part.Value);
                        break;
                    case RelevanceType.JUR:
                        sb.Append("J:" + part.Value);
                        break;
                    case RelevanceType.STR:
                        sb.Append("S:" + part.Value);
                        break;
                    // Any RelevanceType other than APP, JUR and STR throws, so a relevance holding
                    // another part type cannot be written.
                    default:
                        throw new NotImplementedException();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serializes RLC Excludes as a comma delimited string.
        /// 'A:' prefixes an ApplicantType value,
        /// 'J:' a TaxJurisdiction value and 'S:' a StructureType value.
        /// </summary>
        public static string SerializeExcludes(IRelevance input)
        {
            // Same format and rules as SerializeIncludes, applied to Excludes. The two strings
            // line up with Deserialize's input and not arguments.
            if (input == null || input.Null)
                return "";

            var sb = new System.Text.StringBuilder();

            foreach (var part in input.Excludes)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                switch (part.Type)
                {
                    case RelevanceType.APP:
                        sb.Append("A:" + part.Value);
                        break;
                    case RelevanceType.JUR:
                        sb.Append("J:" + part.Value);
                        break;
                    case RelevanceType.STR:
                        sb.Append("S:" + part.Value);
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            return sb.ToString();
        }

        public static IRelevance Deserialize(string input, string not = null)
        {

            // Only when both strings are null or empty is null returned instead of a relevance.
            // When just one is empty, that list goes to RLC as null.
            if (string.IsNullOrEmpty(input) && string.IsNullOrEmpty(not))
            {
                return null;
            }

            //Includes
            List<IRelevancePart> includesA = null;
            if (!string.IsNullOrEmpty(input))
            {
                includesA = new List<IRelevancePart>();
                // All whitespace is stripped first, so " A: X , J:Y " parses like "A:X,J:Y".
                var a = new string(input.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());
                foreach (var item in a.Split(','))
                {
                    // The first character picks the enum, and Substring(2) skips it and the next
                    // character, which is not checked to be a colon. An empty item, as a trailing
                    // comma in "A:X," produces, fails here with IndexOutOfRangeException. An
                    // unknown letter throws FormatException, and a name that is not a member makes
                    // Enum.Parse throw ArgumentException.
                    switch (item[0])
                    {
                        case 'A':
                            includesA.Add(new RelevancePart(
                                RelevanceType.APP, Enum.Parse(typeof(ApplicantType), item.Substring(2))));
                            break;
                        case 'J':
                            includesA.Add(new RelevancePart(
                                RelevanceType.JUR, Enum.Parse(typeof(TaxJurisdiction), item.Substring(2))));
                            break;
                        case 'S':
                            includesA.Add(new RelevancePart(
                                RelevanceType.STR, Enum.Parse(typeof(StructureType), item.Substring(2))));
                            break;
                        default:
                            throw new FormatException();
                    }
                }
            }

            //Excludes
            List<IRelevancePart> excludesA = null;
            if (!string.IsNullOrEmpty(not))
            {
                excludesA = new List<IRelevancePart>();
                // Excludes are parsed exactly like includes, with the same whitespace stripping
                // and the same exceptions.
                var b = new string(not.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());
                foreach (var item in b.Split(','))
                {
                    switch (item[0])
                    {
                        case 'A':
                            excludesA.Add(new RelevancePart(
                                RelevanceType.APP, Enum.Parse(typeof(ApplicantType), item.Substring(2))));
                            break;
                        case 'J':
                            excludesA.Add(new RelevancePart(
                                RelevanceType.JUR, Enum.Parse(typeof(TaxJurisdiction), item.Substring(2))));
                            break;
                        case 'S':
                            excludesA.Add(new RelevancePart(
                                RelevanceType.STR, Enum.Parse(typeof(StructureType), item.Substring(2))));
                            break;
                        default:
                            throw new FormatException();
                    }
                }
            }

            return new RLC(includesA, excludesA);
        }

        #endregion

        #region Extensions

        public static IRelevance Merge(IRelevance source, IRelevance update)
        {
            // Both arguments are dereferenced without a check, so neither may be null.
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            // An update include that matches an existing exclude only cancels that exclude and is
            // not added. For example, a source excluding J:X merged with an update including J:X
            // gives a result holding neither. Otherwise the part is added unless it is already
            // included.
            foreach (var part in update.Includes)
            {
                if (_excludes.RemoveAll(q => q.Type == part.Type && q.Value.Equals(part.Value)) == 0 &&
                    !_includes.Any(q => q.Type == part.Type && q.Value.Equals(part.Value)))
                {
                    _includes.Add(part);
                }
            }

            // Excludes are handled after includes and take precedence: each is added if absent,
            // and any matching include is removed. So an update that both includes and excludes
            // J:X, applied to an empty source, ends with J:X excluded only.
            foreach (var part in update.Excludes)
            {
                if (!_excludes.Any(q => q.Type == part.Type && q.Value.Equals(part.Value)))
                {
                    _excludes.Add(part);
                }

                _includes.RemoveAll(q => q.Type == part.Type && q.Value.Equals(part.Value));
            }

            return new RLC(_includes, _excludes);
        }

        #endregion

        #region Applicants

        /// <summary>
        /// Unlike Merge, an added applicant that was excluded moves to the includes: a source
        /// excluding A:X with applicants [X] gives A:X included and no A:X exclude. Applicants
        /// already included are not duplicated, and an empty sequence returns an unchanged copy.
        /// </summary>
        public static IRelevance AddApplicants(IRelevance source, IEnumerable<ApplicantType> applicants)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var app in applicants)
            {
                var r = new RelevancePart(RelevanceType.APP, app);

                if (!_includes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _includes.Add(r);
                }

                _excludes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// Mirror of AddApplicants: each applicant ends up excluded once and is no longer included.
        /// </summary>
        public static IRelevance NotApplicants(IRelevance source, IEnumerable<ApplicantType> applicants)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var app in applicants)
            {
                var r = new RelevancePart(RelevanceType.APP, app);

                if (!_excludes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _excludes.Add(r);
                }

                _includes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// Drops every APP part from both lists and leaves JUR and STR parts as they were.
        /// </summary>
        public static IRelevance ClearApplicants(IRelevance source)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            _includes.RemoveAll(q => q.Type == RelevanceType.APP);
            _excludes.RemoveAll(q => q.Type == RelevanceType.APP);
            return new RLC(_includes, _excludes);
        }

        #endregion

        #region Jurisdictions

        /// <summary>
        /// Same rules as AddApplicants, for JUR parts: each jurisdiction is included once and any
        /// matching exclude is removed.
        /// </summary>
        public static IRelevance AddJurisdictions(IRelevance source, IEnumerable<TaxJurisdiction> jurs)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var jur in jurs)
            {
                var r = new RelevancePart(RelevanceType.JUR, jur);

                if (!_includes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _includes.Add(r);
                }

                _excludes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// Same rules as NotApplicants, for JUR parts.
        /// </summary>
        public static IRelevance NotJurisdictions(IRelevance source, IEnumerable<TaxJurisdiction> jurs)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var jur in jurs)
            {
                var r = new RelevancePart(RelevanceType.JUR, jur);

                if (!_excludes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _excludes.Add(r);
                }

                _includes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// Removes all JUR parts from both lists and keeps everything else.
        /// </summary>
        public static IRelevance ClearJurisdictions(IRelevance source)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            _includes.RemoveAll(q => q.Type == RelevanceType.JUR);
            _excludes.RemoveAll(q => q.Type == RelevanceType.JUR);
            return new RLC(_includes, _excludes);
        }

        #endregion

        #region Types

        /// <summary>
        /// Same rules as AddApplicants, for STR parts. The loop variable jur holds a StructureType.
        /// </summary>
        public static IRelevance AddStructures(IRelevance source, IEnumerable<StructureType> types)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var jur in types)
            {
                var r = new RelevancePart(RelevanceType.STR, jur);

                if (!_includes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _includes.Add(r);
                }

                _excludes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// It is declared with this, so unlike the other methods in this class it can also be
        /// called as source.NotStructures(types). Otherwise it follows NotApplicants, for STR
        /// parts.
        /// </summary>
        public static IRelevance NotStructures(this IRelevance source, IEnumerable<StructureType> types)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            foreach (var jur in types)
            {
                var r = new RelevancePart(RelevanceType.STR, jur);

                if (!_excludes.Any(q => q.Type == r.Type && q.Value.Equals(r.Value)))
                {
                    _excludes.Add(r);
                }

                _includes.RemoveAll(q => q.Type == r.Type && q.Value.Equals(r.Value));
            }

            return new RLC(_includes, _excludes);
        }

        /// <summary>
        /// Removes all STR parts from both lists and keeps everything else.
        /// </summary>
        public static IRelevance ClearStructures(IRelevance source)
        {
            List<IRelevancePart> _includes = source.Includes.ToList();
            List<IRelevancePart> _excludes = source.Excludes.ToList();

            _includes.RemoveAll(q => q.Type == RelevanceType.STR);
            _excludes.RemoveAll(q => q.Type == RelevanceType.STR);
            return new RLC(_includes, _excludes);
        }

        #endregion
    }
}
