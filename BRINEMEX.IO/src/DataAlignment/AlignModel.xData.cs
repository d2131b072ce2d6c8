/*
 * Aligns a list of data nodes with a structure tree, so that each data node takes on the instance
 * and enum layout of the structure node it is paired with, and then does the same for the
 * children. Align turns both inputs into arrays. AlignImpl then scores every structure-data pair
 * with CalculateRunScores, keeps the pairs that could align in a sorted set, and walks that set,
 * updating each data node at most once. CalculateScore builds a pair's score from its identifier
 * parts plus a promoted score for pairing the two child lists, so scoring goes down the whole
 * subtree before any node is changed. Data nodes are updated in place, and AlignImpl returns the
 * same array.
 */
namespace BRINEMEX.IO.DataAlignment
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading;

  using BRINEMEX.Infrastructure;
  using BRINEMEX.Infrastructure.Enums;
  using BRINEMEX.Infrastructure.Interfaces;
  using BRINEMEX.IO.Tools;
  using BRINEMEX.Portable;
  using BRINEMEX.Portable.Data;

  using AlignSet = System.Collections.Generic.SortedSet<AlignData.RunScore>;





  public static class AlignModel
  {
    /// <summary>
    /// Update target data to align with <seealso cref="IStructureItem"/> data
    /// </summary>
    /// <param name="lhs">Structure source that <paramref name="rhs"/> must align with to </param>
    /// <param name="rhs">Data object to be updated to align with <paramref name="lhs"/> structure</param>
    /// <param name="instanceGenerator">Instance value generator that acts as a proxy between different implementations of Instance Generators</param>
    /// <returns>Aligned data object</returns>
    public static IEnumerable<IStructureData> Align(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, InstanceGenerator instanceGenerator)
    {
      if (object.ReferenceEquals(lhs, null))
        throw new ArgumentNullException(nameof(lhs));

      if (object.ReferenceEquals(rhs, null))
        throw new ArgumentNullException(nameof(rhs));

      var sw        = Stopwatch.StartNew();
      var thread_id = Thread.CurrentThread.ManagedThreadId;

      IEnumerable<IStructureData> retValue = null;

      // Any exception from copying or aligning is written to Trace and swallowed; retValue stays
      // null and the caller gets rhs back as it was passed in.
      try
      {
        var lSet = lhs.ToArray();
        var rSet = SetupForAlignment(rhs).ToArray();

        retValue = AlignImpl(lSet, rSet, instanceGenerator);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
      finally
      {
        sw.Stop();
      }

      return retValue ?? rhs;
    }

    /// <summary>
    /// Returns the input array unchanged when either side is empty or no pair could align.
    /// </summary>
    static xData[] AlignImpl(IStructureItem[] alhs, xData[] arhs, InstanceGenerator instanceGenerator)
    {
      var l_size = alhs.Length;
      var r_size = arhs.Length;

      if (l_size > 0 && r_size > 0)
      {
        // Yields l_size × r_size scores, each scoring whole subtrees; for example, 3 structure
        // nodes and 4 data nodes give 12.
        var alignData = CalculateRunScores(alhs, arhs).Where(s => s.Score.CouldAlign).ToList();
        var aligned   = new AlignSet(alignData);

        if (aligned.Any())
        {
          // Holds the data indexes already aligned, so the first pair reached for a data node wins
          // and later pairs for it are skipped; a structure node may still be paired with several
          // data nodes.
          var evaluated = new HashSet<int>();

          foreach (var sr in aligned)
          {
            var xl = alhs[sr.LIndex];
            var xr = arhs[sr.RIndex];

            if (!CanBeAligned(xl, xr))
              continue;

            if (!evaluated.Add(sr.RIndex))
              continue;

            AlignImpl(xl, xr, instanceGenerator);
          }
        }
      }

      return arhs;
    }

    /// <summary>
    /// Instances and enums of this node are fixed before the children are aligned, so a child that
    /// AlignEnums adds is included in the recursive call.
    /// </summary>
    static void AlignImpl(IStructureItem l, xData r, InstanceGenerator instanceGenerator)
    {
      // Update the instances
      AlignInstances(l, r, instanceGenerator);

      // Update the Enums
      AlignEnums(l, r);

      // recurse the children
      AlignImpl(l.Children.ToArray(), r.Children.ToArray(), instanceGenerator);
    }

    static void AlignInstances(IStructureItem l, xData r, InstanceGenerator instanceGenerator)
    {
      // Align instances
      if (l.ID.Instance != null)
      {
        // A positive instance is kept, while null, zero or negative gets the generator's next
        // value; for example, structure instance 3 with data instance 0 gives the data node
        // NextInstance cast to short.
        if (r.ID.Instance == null || r.ID.Instance <= 0)
          r.ID.Instance = (short)instanceGenerator.NextInstance;
      }
      else if (r.ID.Instance != null)
      {
        r.ID.Instance = null;
      }
    }

    /// <summary>
    /// Makes the data node keep its enum where the structure node does: either in its identifier,
    /// or in a value of the child whose Key part matches.
    /// </summary>
    static void AlignEnums(IStructureItem l, xData r)
    {
      // Update the Enums
      if (l.ID.HasPart(PartKey.Enum))
      {
        if (!r.ID.HasPart(PartKey.Enum))
        {
          // Only a missing enum part is copied; an existing data enum part is left as it is.
          r.ID.Parts.Add(CommonPort.CopyIdentifierPart(l.ID.GetPart(PartKey.Enum)));
        }
      }
      else if (r.ID.HasPart(PartKey.Enum))
      {
        // The structure has no enum part but the data does, so the enum is moved out of the data
        // identifier into an Enum value of the keyed child, matching the structure's layout.
        var key = IDT.GetVal(l.ID, PartKey.Key).ConvertToInteger();
        if (key.HasValue)
        {
          var lchildren = l.Children.FirstOrDefault(x => x.ID.CompareIdentPart(PartKey.Key, key.Value));
          if (lchildren != null)
          {
            var lenum_val = lchildren.Values.FirstOrDefault(x => x.Type == ValType.Enum);
            var renum = r.ID.GetPart(PartKey.Enum);

            if (renum != null)
            {
              var enumVal = renum.Val.ConvertToInteger();
              // Removes every part with the enum part's key; its value was read on the line above.
              r.ID.Parts.RemoveAll(x => x.Key == renum.Key);

              var rchildren = r.Children.FirstOrDefault(x => x.ID.CompareIdentPart(PartKey.Key, key.Value));
              if (rchildren == null)
              {
                // A missing keyed child is created with a copy of the structure child's identifier
                // and empty lists.
                rchildren = new xData()
                {
                  ID       = CommonPort.CopyIdentifier(lchildren.ID),
                  Children = new List<xData>(),
                  Values   = new List<xVal>()
                };

                r.Children.Add(rchildren);
              }

              var rval = rchildren.Values.FirstOrDefault(x => x.Type == ValType.Enum);
              if (rval == null)
              {
                rval = new xVal()
                {
                  ID   = lenum_val.ID,
                  Type = lenum_val.Type
                };

                rchildren.Values.Add(rval);
              }

              // The enum integer taken from the removed part is stored as a string.
              rval.Value = enumVal.ConvertToString();
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true for every pair, so the CanBeAligned checks in the loops never skip a pair.
    /// </summary>
    static bool CanBeAligned(IStructureItem l, xData r)
    {
      return true;
    }

    /// <summary>
    /// A List&lt;xData&gt; is used as is, so its nodes are changed by alignment; any other sequence
    /// goes through CopyDatas.
    /// </summary>
    static List<xData> SetupForAlignment(IEnumerable<IStructureData> source)
    {
      return (source as List<xData>) ?? source.CopyDatas();
    }

    [Conditional("DEBUG")]
    static void _TraceAlignmentStart(int id, int lcount, int rcount)
    {
    }

    [Conditional("DEBUG")]
    static void _TraceAlignmentEnd(int id, Stopwatch sw)
    {
    }

    [Conditional("DEBUG")]
    static void _TraceAlignmentStart(IStructureItem l, xData r, IMatchScore score)
    {
    }

    [Conditional("DEBUG")]
    static void _TraceAlignmentEnd()
    {
    }

    /// <summary>
    /// Returns Failure for a null or removed node, or for any mismatch in Name, Key, EnumName or
    /// the enum value; otherwise returns a composite of matched part counts, raised by squaring,
    /// plus the promoted child score.
    /// </summary>
    internal static IMatchScore CalculateScore(IStructureItem l, xData r)
    {
      IMatchScore retValue    = null;
      var         CouldAlign  = (l != null && r != null && !r.IsRemoved);

      if (CouldAlign)
      {
        var composite         = new CompositeMatchScore();

        // Each part must be absent on both sides or equal on both; each one adds one attempt and
        // one match.
        foreach (var key in new[] { PartKey.Name, PartKey.Key, PartKey.EnumName })
        {
          if (!MatchPart(l, r, key))
            return MatchScore.Failure;

          composite += true;
        }

        var lenum = IDT.GetVal(l.ID, PartKey.Enum).ConvertToInteger();
        if (lenum != null)
        {
          if (r.ID.HasPart(PartKey.Enum))
          {
            if (!MatchPart(l, r, PartKey.Enum))
              return MatchScore.Failure;

            // An enum part on both sides counts double: two attempts and two matches.
            composite += 2;
          }
          else
          {
            // The data keeps its enum in a keyed child value instead; if present it must equal the
            // structure's enum, and if absent it costs one attempt with no match.
            var renum = GetEnumValue(r);
            if (renum != null)
            {
              if (lenum != renum)
                return MatchScore.Failure;

              composite += true;
            }
            else
            {
              // r.ID does not have enum, and the child node does not have enum in it's .ID or Vals collection
              composite += false;
            }
          }
        }
        else if (r.ID.HasPart(PartKey.Enum))
        {
          // The data has an enum but the structure does not; this is accepted only when the
          // structure's keyed child holds an Enum value, which is where AlignEnums would move it.
          if (!CanHoldEnumValue(l))
            return MatchScore.Failure;

          composite += true;
        }

        if (composite.Score == 0)
          return MatchScore.Failure;

        #region Squared extra degrees of freedom

        // Adds MatchCount² − MatchCount to both counts. Three matched parts with a missing data
        // enum give 3 of 4, so df = 6 and the result is 9 of 10, Score 900. All parts matched with
        // both enum parts give 5 of 5, so df = 20 and the result is 25 of 25.
        var df = Math.Max(IntPow2(composite.MatchCount) - composite.MatchCount, 0);

        composite.IncrementBy(df);

        #endregion

        var children     = l.Children.ToArray();
        var rchildren    = r.Children.ToArray();
        // If either side is childless, the child composite has no attempts, and both Promote and
        // the += below ignore it.
        var children_ms  = CalculateScore(children, rchildren);

        composite += children_ms.Promote();

        retValue = composite;
      }

      return retValue ?? MatchScore.Failure;
    }

    /// <summary>
    /// Sums the scores of a one-to-one pairing taken in sorted-set order, skipping pairs that
    /// cannot align. Each data node left unpaired adds an attempt with no match, while unpaired
    /// structure nodes cost nothing; for example, 2 structure nodes, 3 data nodes and two accepted
    /// pairs give the two scores plus one failed attempt.
    /// </summary>
    internal static IMatchScore CalculateScore(IEnumerable<IStructureItem> lhs, IEnumerable<xData> rhs)
    {
      var retValue      = new CompositeMatchScore();
      var lSet          = lhs.ToArray();
      var rSet          = SetupForAlignment(rhs).ToArray();
      var l_size        = lSet.Length;
      var r_size        = rSet.Length;

      if (l_size > 0 && r_size > 0)
      {
        var alignData       = CalculateRunScores(lSet, rSet).ToList();
        var aligned         = new AlignSet(alignData);
        var evaluated       = new HashSet<int>();

        foreach (var sr in aligned)
        {
          var xl = lSet[sr.LIndex];
          var xr = rSet[sr.RIndex];

          if (!sr.Score.CouldAlign)
            continue;

          if (!CanBeAligned(xl, xr))
            continue;

          if (!evaluated.Add(sr.RIndex))
            continue;

          retValue += sr.Score;
        }

        for (var rx = 0; rx < r_size; rx++)
        {
          if (evaluated.Add(rx))
            retValue += false;
        }
      }

      return retValue;
    }

    /// <summary>
    /// Lazily yields a RunScore for every pair, with the structure index as the outer loop;
    /// CalculateScore runs only when the caller enumerates.
    /// </summary>
    internal static IEnumerable<AlignData.RunScore> CalculateRunScores(IStructureItem[] lhs, xData[] rhs)
    {
      var l_size = lhs.Length;
      var r_size = rhs.Length;

      if (l_size > 0 && r_size > 0)
      {
        for (var lx = 0; lx < l_size; lx++)
          for (var rx = 0; rx < r_size; rx++)
          {
            var ms = CalculateScore(lhs[lx], rhs[rx]);

            yield return AlignData.RunScore.Create(lx, rx, ms);
          }
      }
    }

    /// <summary>
    /// When both parts are present, their types must be equal, and then Integer parts compare as
    /// integers and other parts compare as ordinal strings. Both absent counts as a match; one
    /// absent counts as a mismatch.
    /// </summary>
    static bool MatchPart(IStructureItem l, xData r, PartKey key)
    {
      var lpart = l.ID.GetPart(key);
      var rpart = r.ID.GetPart(key);

      if (lpart != null && rpart != null)
      {
        if (lpart.Type == rpart.Type)
        {
          if (lpart.Type == PartType.Integer)
          {
            var lval = lpart.Val.ConvertToInteger();
            var rval = rpart.Val.ConvertToInteger();

            return lval == rval;
          }
          else
          {
            var lval = lpart.Val.ConvertToString();
            var rval = rpart.Val.ConvertToString();
            var x = string.CompareOrdinal(lval, rval);

            return x == 0;
          }
        }

        return false;
      }
      else if (lpart == null && rpart == null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// True only when the item has an integer Key part and a child with that same Key holds an
    /// Enum-typed value.
    /// </summary>
    static bool CanHoldEnumValue(IStructureItem item)
    {
      var key = IDT.GetVal(item.ID, PartKey.Key).ConvertToInteger();
      if (key != null)
      {
        var data = item.Children.FirstOrDefault(x => x.ID.CompareIdentPart(PartKey.Key, key.Value));
        if (data == null)
          return false;

        return data.Values.Any(v => v.Type == ValType.Enum);
      }

      return false;
    }

    /// <summary>
    /// Reads the enum from the identifier first, then falls back to the first Enum value of the
    /// child whose Key matches. Returns null when there is no Key or neither source gives a value;
    /// an empty child value counts as none.
    /// </summary>
    static int? GetEnumValue(xData item)
    {
      var key = IDT.GetVal(item.ID, PartKey.Key).ConvertToInteger();
      if (key != null)
      {
        var enumValue = IDT.GetVal(item.ID, PartKey.Enum).ConvertToInteger();

        if (enumValue == null)
        {
          var data = item.Children?.FirstOrDefault(x => x.ID.CompareIdentPart(PartKey.Key, key.Value));

          if (data != null)
          {
            var val = data.Values.FirstOrDefault(v => v.Type == ValType.Enum)?.Value;

            if (!string.IsNullOrEmpty(val))
              enumValue = val.ConvertToInteger();
          }
        }

        return enumValue;
      }

      return (null);
    }

    /// <summary>
    /// Squares x through Math.Pow and truncates the result to int; for example, 3 gives 9.
    /// </summary>
    private static int IntPow2(int x) => Convert.ToInt32(Math.Truncate(Math.Pow(x, 2)));
  } // end class -- AlignModel
} // end ns
