/*
 * Assigns instance numbers from a tree of template structure items to a tree of data records. It
 * scores every template/record pair and pairs the best scores first. Align copies the records and
 * negates their positive instances so that CanBeAligned can tell unclaimed records apart.
 * AlignImpl then walks the sorted RunScores, copies each chosen item's instance onto its record
 * and recurses into the children. A pair's score combines its value matches with a promoted score
 * for the best pairing of its children. Exceptions are written to the trace, and the input
 * sequence is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Utilities.Tools.StringMatching;
using BRINEMEX.Utilities.Validation;
using static BRINEMEX.Infrastructure.Conversion;
using static BRINEMEX.Infrastructure.IDT;
using static BRINEMEX.Utilities.Validation.ValidateProperties;

namespace BRINEMEX.IO.DataAlignment {
   public static class AlignData {

      /// <summary>
      /// Returns the aligned copy, or rhs itself when copying, scoring or assignment throws.
      /// </summary>
      public static IEnumerable<IStructureData> Align(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs) {
         if( lhs == null )
            throw new ArgumentNullException(nameof(lhs));

         if( rhs == null )
            throw new ArgumentNullException(nameof(rhs));

         var MySW = Stopwatch.StartNew();
         IEnumerable<IStructureData> retVal = null;

         var CurrentID = Thread.CurrentThread.ManagedThreadId;

         try {
            var alhs = lhs.ToArray();
            // Working on a copy leaves the caller's records unchanged, and negating the instances
            // first is what CanBeAligned relies on.
            var arhs = SetupForAlignment(DataPort.CopyDatas(rhs)).ToArray();

            retVal = AlignImpl(alhs, arhs);
         }
         catch( Exception ex ) {
            Trace.WriteLine(ex);
         }
         finally {
            MySW.Stop();
         }

         // The instances are written to a copy, so the caller must use the returned sequence.
         return retVal ?? rhs;
      }

      /// <summary>
      /// Only pairs whose score could align are considered, and each template item is used at most
      /// once. Records are not tracked as used here, so reuse is limited only by CanBeAligned's
      /// check on the record's instance.
      /// </summary>
      private static xData[] AlignImpl(IStructureItem[] alhs, xData[] arhs) {
         var lhsLength = alhs.Length;
         var rhsLength = arhs.Length;
         if( 0 < lhsLength && 0 < rhsLength ) {
            var Scores = new SortedSet<RunScore>(CalculateRunScores(alhs, arhs).Where(s => s.Score.CouldAlign));

            if( Scores.Any() ) {
               var lDone = new HashSet<int>();

               // The SortedSet enumerates the best scores first, so each template item meets its
               // highest-scoring record before any weaker pair.
               foreach( var Score in Scores ) {
                  var lData = alhs[Score.LIndex];
                  var rData = arhs[Score.RIndex];

                  if( CanBeAligned(lData, rData) && lDone.Add(Score.LIndex) ) {
                     AlignImpl(lData, rData);
                  }
               }
            }
         }

         return arhs;
      }

      private static void AlignImpl(IStructureItem l, xData r) {
         // Copies the template's instance, which may be null, and then aligns this pair's children
         // the same way, so nested records get instances only under a matched parent.
         r.ID.Instance = l.ID.Instance;
         AlignImpl(l.Children.ToArray(), r.Children.ToArray());
      }

      private static Boolean CanBeAligned(IStructureItem l, xData r) {
         // A template item with no instance can align with any record. One with an instance needs
         // the record's instance to be negative, meaning it has not been claimed yet; a null
         // record instance is not.
         if( l.ID.Instance.HasValue )
            return (r.ID.Instance < 0);
         return true;
      }

      private static List<xData> SetupForAlignment(IEnumerable<IStructureData> source)
         => SetupForAlignment(source as List<xData> ?? DataPort.CopyDatas(source));

      /// <summary>
      /// Recursively negates positive instances, so 3 becomes -3. Zero and null stay as they are
      /// and negative values are left alone, so a second run does not flip values back.
      /// </summary>
      private static List<xData> SetupForAlignment(List<xData> source) {
         foreach( var Data in source ) {
            if( Data.ID.Instance != null && 0 < Data.ID.Instance )
               Data.ID.Instance = (Int16)(-Data.ID.Instance.Value);

            SetupForAlignment(Data.Children);
         }

         return source;
      }

      [Conditional("DEBUG")]
      private static void _TraceAlignmentStart(Int32 id, Int32 lcount, Int32 rcount) {
      }

      [Conditional("DEBUG")]
      private static void _TraceAlignmentEnd(Int32 id, Stopwatch sw) {
      }

      [Conditional("DEBUG")]
      private static void _TraceAlignmentStart(IStructureItem l, xData r, IMatchScore score) {
      }
      [Conditional("DEBUG")]
      private static void _TraceAlignmentEnd() { }

      internal static IMatchScore CalculateScore(IStructureItem lhs, xData rhs) {
         IMatchScore retVal = null;

         // Template items and removed records never score, and IDT.CompareParts must accept the
         // two IDs. If any check fails, the result is MatchScore.Failure.
         if( lhs != null
          && rhs != null
          && !lhs.Template
          && !rhs.IsRemoved
          && IDT.CompareParts(lhs.ID, rhs.ID) ) {
            var result = new CompositeMatchScore();
            retVal = result;
            // Seeds the composite with one successful match, so a pair with no values or children
            // still counts as alignable.
            result += true;
            {
               var score = CalculateScore(lhs.Values, rhs.Values);
               result += score;
            }
            // Children are scored only when the values have not ruled the pair out, and their
            // score is promoted before it is added.
            if( result.CouldAlign ) {
               var score = CalculateScore(lhs.Children, rhs.Children);
               result += score.Promote();
            }
         }

         return retVal ?? MatchScore.Failure;
      }

      internal static IMatchScore CalculateScore(IEnumerable<IValueItem> lhs, IEnumerable<xVal> rhs) {
         var retVal = new CompositeMatchScore();

         if( lhs != null
          && lhs.Any()
          && rhs != null
          && rhs.Any() ) {
            // The join pairs each record value with the template values that share its ID. Values
            // present on only one side add nothing, and empty inputs yield an empty composite.
            foreach( var score in rhs.Join(
               lhs,
               r => r.ID,
               l => l.ID,
               (r, l) => CalculateScore(l, r)) ) {
               retVal += score;
            }
         }
         return retVal;
      }

      internal static IMatchScore CalculateScore(IValueItem lhs, xVal rhs) {
         var result = false;
         // The key level comes from the KeyLevel validation property. String types add 1 for a
         // non-blank template value, so key level 2 with the text "abc" scores at level 3.
         var level = _GetKeyLevel(lhs);

         if( lhs.ID == rhs.ID ) {
            switch( lhs.Type ) {
               case ValType.String:
                  result = _StrictStringComparer.Equals(lhs.ObjectString, rhs.Value);
                  level += string.IsNullOrWhiteSpace(lhs.ObjectString) ? 0 : 1;
                  break;
               case ValType.FuzzyString:
                  // Fuzzy comparison trims and reduces whitespace, removes special characters and
                  // uses a Levenshtein distance. The default case compares the template's
                  // ObjectString text case-insensitively.
                  result = _FuzzyStringComparer.Equals(lhs.ObjectString, rhs.Value);
                  level += string.IsNullOrWhiteSpace(lhs.ObjectString) ? 0 : 1;
                  break;
               default:
                  result = _StrictStringComparer.Equals(lhs.ObjectString, rhs.Value);
                  break;
            }
         }

         return SingleMatchScore.Create(result, level);
      }

      internal static IMatchScore CalculateScore(IEnumerable<IStructureItem> lhs, IEnumerable<xData> rhs) {
         var result = new CompositeMatchScore();
         var alhs = lhs.ToArray();
         // When rhs is already a List<xData> its records are negated in place; otherwise a copy is
         // scored.
         var arhs = SetupForAlignment(rhs).ToArray();
         var lhsLength = alhs.Length;
         var rhsLength = arhs.Length;
         if( 0 < lhsLength && 0 < rhsLength ) {

            // Unlike AlignImpl, this keeps every pair, so that the key levels of pairs that cannot
            // align are still recorded below.
            var Scores = new SortedSet<RunScore>(CalculateRunScores(alhs, arhs));

            var lDone = new HashSet<int>();
            var rDone = new HashSet<int>();
            var keyIndexes = new HashSet<int>();

            foreach( var Score in Scores ) {
               // A template child counts as a key child if any of its pairs has a positive key
               // level.
               if( 0 < Score.Score.KeyLevel )
                  keyIndexes.Add(Score.LIndex);
               var lData = alhs[Score.LIndex];
               var rData = arhs[Score.RIndex];

               if( Score.Score.CouldAlign
                && CanBeAligned(lData, rData)
                && lDone.Add(Score.LIndex) ) {
                  // Each record may be used once. If this record is already taken, the template
                  // child is released so that a later, lower pair can still claim it.
                  if( rDone.Add(Score.RIndex) )
                     result += Score.Score;
                  else
                     lDone.Remove(Score.LIndex);
               }
            }

            // Unmatched key children fail the whole score, while unmatched non-key children are
            // ignored. Each unmatched record adds one failed match.
            for( var i = 0; i < lhsLength; i++ )
               if( lDone.Add(i) && keyIndexes.Contains(i) )
                  result += MatchScore.Failure;

            for( var i = 0; i < rhsLength; i++ )
               if( rDone.Add(i) )
                  result += false;
         }
         return result;
      }

      /// <summary>
      /// Lazily yields every lhs×rhs pair in row order, so 3 items and 4 records give 12 scores,
      /// each computed by the recursive CalculateScore.
      /// </summary>
      internal static IEnumerable<RunScore> CalculateRunScores(IStructureItem[] lhs, xData[] rhs) {
         var lhsLength = lhs.Length;
         var rhsLength = rhs.Length;
         if( 0 < lhsLength && 0 < rhsLength ) {

            for( var i = 0; i < lhsLength; i++ ) {
               for( var j = 0; j < rhsLength; j++ ) {
                  var score = CalculateScore(lhs[i], rhs[j]);

                  yield return RunScore.Create(i, j, score);
               }
            }
         }
      }

      [DebuggerDisplay("{_DebuggerDisplay,nq}")]
      public struct RunScore : IComparable<RunScore> {

         private static readonly IComparer<IMatchScore> _ScoreComparer = new MatchScoreComparer();

         public RunScore(Int32 lindex, Int32 rindex, IMatchScore score) {
            Score = score;
            LIndex = lindex;
            RIndex = rindex;
         }

         public static RunScore Create(Int32 lindex, Int32 rindex, IMatchScore score) {
            return new RunScore(lindex, rindex, score);
         }

         public IMatchScore Score { get; }
         public Int32 LIndex { get; }
         public Int32 RIndex { get; }

         /// <summary>
         /// Orders higher scores first by negating the comparer result, then by ascending LIndex
         /// and RIndex. Indices from CalculateRunScores are array positions, so distinct pairs
         /// never compare equal and the SortedSet keeps every pair.
         /// </summary>
         public Int32 CompareTo(RunScore other) {
            var result = _ScoreComparer.Compare(Score, other.Score);
            if( result != 0 )
               return -result;

            result = LIndex - other.LIndex;
            if( result != 0 )
               return result;

            result = RIndex - other.RIndex;
            return result;
         }

         [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private String _DebuggerDisplay {
            // Shows the score followed by the template and record positions.
            get { return $"{Score.Score} ({LIndex},{RIndex})"; }
         }
      }

      /// <summary>
      /// A null item, a missing property or a null conversion result gives 0.
      /// </summary>
      private static Int32 _GetKeyLevel(IValueItem item) => Conversion.ConvertToInteger(item?.GetValidationProperty(ValueValidationType.KeyLevel)?.Value) ?? 0;

      private const StringMatchingOptions _FuzzyStringMatchingOptions = StringMatchingOptions.TrimAndReduceWhiteSpace | StringMatchingOptions.RemoveSpecialCharacters | StringMatchingOptions.FuzzyMatch;
      private static IEqualityComparer<String> _FuzzyStringComparer = new LevenshteinDistanceEqualityComparer(_FuzzyStringMatchingOptions);
      /// <summary>
      /// Compares ordinally, ignoring case, and is used for plain strings and every non-string
      /// value type.
      /// </summary>
      private static IEqualityComparer<String> _StrictStringComparer = StringComparer.OrdinalIgnoreCase;
   }
}
