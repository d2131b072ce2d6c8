/*
 * Measures how well a structure node matches a data node as match and attempt counts, with Score
 * equal to matches × 1000 / attempts. MatchScore and SingleMatchScore hold plain counts.
 * FailedMatchScore wraps a score and reports that it cannot align. CompositeMatchScore gathers
 * scores, merging those with key level 0 into one accumulator and keeping higher-level ones as
 * separate entries. Promote lowers key levels by one as a child score is lifted into its parent,
 * and MatchScoreComparer orders scores the same way MatchScore.CompareTo does.
 */
namespace BRINEMEX.IO.DataAlignment
{
  using System;
  using System.Diagnostics;
  using System.Linq;


  [DebuggerDisplay("{_DebuggerDisplay}")]
  public class CompositeMatchScore : IMatchScore, System.Collections.Generic.IEnumerable<IMatchScore>
  {
    /// <summary>
    /// Scores[0] is always the accumulator MatchScore behind _SpecialCounts; Increment, IncrementBy
    /// and every add at key level 0 land there.
    /// </summary>
    readonly System.Collections.Generic.List<IMatchScore> Scores  = new System.Collections.Generic.List<IMatchScore>
    {
      new MatchScore()
    };

    public CompositeMatchScore()
    { }

    public CompositeMatchScore(System.Collections.Generic.IEnumerable<IMatchScore> scores)
    {
      // Appends the scores directly, bypassing Add's dropping of zero-attempt scores and its
      // merging of key-level-0 scores.
      Scores.AddRange(scores);
    }

    #region Promote() logic

    /// <summary>
    /// Matches from scores that cannot align are left out while their attempts still count, so a
    /// failing entry lowers Score; for example, 9 of 10 plus a failed 2 of 3 gives 9 of 13, Score
    /// 692.
    /// </summary>
    public int MatchCount => Scores.Where(s => s.CouldAlign).Sum(s => s.MatchCount);

    public int AttemptCount => Scores.Sum(s => s.AttemptCount);

    /// <summary>
    /// Max is never called on an empty list, because Scores always holds the accumulator.
    /// </summary>
    public int KeyLevel => Scores.Max(s => s.KeyLevel);

    /// <summary>
    /// True when every score with at least one attempt can align; zero-attempt scores are ignored,
    /// and the loop stops at the first failure.
    /// </summary>
    public bool CouldAlign
    {
      get
      {
        var could_align = true;

        using (var enm = Scores.GetEnumerator())
          while (could_align && enm.MoveNext())
          {
            var score = enm.Current;

            if (score.AttemptCount > 0)
              could_align &= score.CouldAlign;
          }

        return could_align;
      }
    }

    public int Score
    {
      get
      {
        var score       = 0;
        var match_count = MatchCount;

        if (match_count > 0)
        {
          // Uses integer division; zero matches give 0 without dividing.
          score = (match_count * MatchScore.TopScore) / AttemptCount;
        }

        return score;
      }
    }

    /// <summary>
    /// Each entry is promoted and re-added through Add, so entries whose key level drops to 0 fold
    /// into the new accumulator and entries with no attempts are dropped.
    /// </summary>
    public IMatchScore Promote()
    {
      var promoted  = new CompositeMatchScore();

      Scores.ForEach(score => promoted += score.Promote());

      return promoted;
    }

    #endregion

    #region Operators

    /// <summary>
    /// Unlike MatchScore's operators, these change x itself and return it, so composite += s
    /// mutates the composite.
    /// </summary>
    public static CompositeMatchScore operator+(CompositeMatchScore x, IMatchScore other) => x.Add(other);

    public static CompositeMatchScore operator+(CompositeMatchScore x, int matches) => x.IncrementBy(matches);

    public static CompositeMatchScore operator+(CompositeMatchScore x, bool condition) => x.Increment(condition);

    #endregion

    #region "Mutators"

    /// <summary>
    /// Null and zero-attempt scores are ignored. A score with key level above 0 stays a separate
    /// entry so its own CouldAlign is checked; any other score has its counts summed into the
    /// accumulator and its CouldAlign ANDed in.
    /// </summary>
    public CompositeMatchScore Add(IMatchScore other)
    {
      if (other != null && other.AttemptCount > 0)
      {
        if (other.KeyLevel > 0)
          Scores.Add(other);
        else
          _SpecialCounts.Add(other);
      }

      return this;
    }

    public CompositeMatchScore AddRange(System.Collections.Generic.IEnumerable<IMatchScore> collection)
    {
      if (collection != null)
        foreach (var score in collection)
          Add(score);

      return (this);
    }

    public CompositeMatchScore Increment(bool condition)
    {
      _SpecialCounts.Increment(condition);

      return this;
    }

    /// <summary>
    /// Adds to both counts, which moves the ratio toward 1; for example, 3 of 4 plus 6 gives 9 of
    /// 10.
    /// </summary>
    public CompositeMatchScore IncrementBy(int matches)
    {
      _SpecialCounts.IncrementBy(matches);

      return this;
    }

    /// <summary>
    /// The cast holds because the field initializer puts a MatchScore first and only appends
    /// follow.
    /// </summary>
    MatchScore _SpecialCounts => Scores[0] as MatchScore;

    #endregion

    #region Enumerator<IMatchScore>

    /// <summary>
    /// Enumerates every entry, with the accumulator first.
    /// </summary>
    public System.Collections.Generic.IEnumerator<IMatchScore> GetEnumerator()
    {
      return Scores.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return Scores.GetEnumerator();
    }

    #endregion Enumerator

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _DebuggerDisplay
    {
      get
      {
        // Shows, for example, "OK Score: 900 (9 / 10)".
        var status = this.CouldAlign ? "OK" : "FAIL";

        return string.Format("{0} Score: {1} ({2} / {3})", status, Score, MatchCount, AttemptCount);
      }
    }
  }


  [DebuggerDisplay("{_DebuggerDisplay}")]
  public class FailedMatchScore : IMatchScore
  {
    /// <summary>
    /// By default wraps one failed attempt at key level 0: 0 of 1.
    /// </summary>
    public FailedMatchScore()
      : this(new SingleMatchScore(BRINEMEX.IO.DataAlignment.MatchScore.FailedAttempt))
    { }

    public FailedMatchScore(IMatchScore other)
    {
      if (object.ReferenceEquals(other, null))
        throw new ArgumentNullException(nameof(other));

      InnerScore = other;
    }

    public int MatchCount => InnerScore.MatchCount;

    public int AttemptCount => InnerScore.AttemptCount;

    public int KeyLevel => InnerScore.KeyLevel;

    public bool CouldAlign => BRINEMEX.IO.DataAlignment.MatchScore.FailedAttempt;

    public int Score => InnerScore.Score;

    /// <summary>
    /// The failure lasts only while the promoted key level stays above 0; at 0 the bare inner score
    /// is returned, and a SingleMatchScore at level 0 can align.
    /// </summary>
    public IMatchScore Promote()
    {
      var promoted = InnerScore.Promote();

      if (promoted.KeyLevel <= 0)
        return promoted;

      return new FailedMatchScore(promoted);
    }

    protected IMatchScore InnerScore { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _DebuggerDisplay => string.Format("FAIL Score: {0} ({1} / {2})", Score, MatchCount, AttemptCount);
  }


  [DebuggerDisplay("{_DebuggerDisplay}")]
  public class MatchScore : IComparable<MatchScore>, IEquatable<MatchScore>, IMatchScore
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int _AttemptCount = MatchScore.Zero;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int _MatchCount = MatchScore.Zero;

    /// <summary>
    /// Score for an all-match ratio; 9 of 10 gives 900.
    /// </summary>
    public const  int TopScore       = 1000;
    public const  int Zero           = 0;

    public const  bool OK            = true;
    public const  bool FailedAttempt = false;

    /// <summary>
    /// Starts OK and is ANDed with each added score's CouldAlign, so once false it stays false.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool                 _AlignStatus = OK;

    public MatchScore()
    { }

    /// <summary>
    /// Copies counts, status and key level through Add.
    /// </summary>
    public MatchScore(IMatchScore other)
    {
      Add(other);
    }

    public int Score { get
      {
        var score       = 0;

        if (_MatchCount > 0)
        {
          score = (_MatchCount * MatchScore.TopScore) / _AttemptCount;
        }

        return (score);
      }
    }

    public int AttemptCount => _AttemptCount;

    public int MatchCount => _MatchCount;

    public bool CouldAlign => _AlignStatus;

    public int KeyLevel {get; protected set; }

    #region Promote() logic

    /// <summary>
    /// Makes a copy with the key level one lower, floored at 0; the initializer runs after Add, so
    /// it overrides the copied level.
    /// </summary>
    public IMatchScore Promote() => (new MatchScore(this) { KeyLevel = Math.Max(this.KeyLevel - 1, 0) });

    #endregion

    #region Operators

    /// <summary>
    /// These build a new MatchScore and leave x unchanged, unlike Increment, IncrementBy and Add,
    /// which change this instance.
    /// </summary>
    public static MatchScore operator+(MatchScore x, MatchScore y) => new MatchScore(x).Add(y);

    public static MatchScore operator+(MatchScore x, int value) => new MatchScore(x).IncrementBy(value);

    public MatchScore Increment(bool condition)
    {
      _AttemptCount += 1;

      if (condition)
        _MatchCount += 1;

      return this;
    }

    public MatchScore IncrementBy(int matches)
    {
      _AttemptCount += matches;
      _MatchCount += matches;

      return this;
    }

    public MatchScore Add(IMatchScore other)
    {
      _AttemptCount += other.AttemptCount;
      _MatchCount   += other.MatchCount;
      _AlignStatus  &= other.CouldAlign;

      KeyLevel = Math.Max(KeyLevel, other.KeyLevel);

      return this;
    }

    /// <summary>
    /// Each read gives a new failed score, 0 of 1, that never aligns.
    /// </summary>
    public static IMatchScore Failure => new FailedMatchScore();

    #endregion

    #region IComparable

    /// <summary>
    /// Null sorts lowest, then non-aligning scores; among scores with the same CouldAlign, a higher
    /// Score and then more attempts sort higher.
    /// </summary>
    public int CompareTo(MatchScore other)
    {
      if (other == null)
        return 1;

      if (CouldAlign == other.CouldAlign)
      {
        var res = Score.CompareTo(other.Score);

        if (res != 0)
          return (res);

        res = AttemptCount.CompareTo(other.AttemptCount);

        return (res);
      }
      else
      {
        if (!CouldAlign)
          return -1;
        else
          return +1;
      }
    }

    /// <summary>
    /// Two scores are equal when their CouldAlign, Score and AttemptCount match.
    /// </summary>
    public bool Equals(MatchScore other)
    {
      return CompareTo(other) == 0;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as MatchScore);
    }

    /// <summary>
    /// Consistent with Equals, since equal scores share CouldAlign and Score.
    /// </summary>
    public override int GetHashCode()
    {
      return CouldAlign ? Score : -1;
    }

    #endregion

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _DebuggerDisplay
    {
      get
      {
        var status = this.CouldAlign ? "OK" : "FAIL";

        return string.Format("{0} Score: {1} ({2} / {3})", status, Score, _MatchCount, _AttemptCount);
      }
    }
  }


  /// <summary>
  /// Applies MatchScore's ordering to any IMatchScore, with null sorting first.
  /// </summary>
  public class MatchScoreComparer : System.Collections.Generic.IComparer<IMatchScore>, System.Collections.Generic.IEqualityComparer<IMatchScore>
  {
    public int Compare(IMatchScore x, IMatchScore y)
    {
      if (x == null)
      {
        if (y != null)
          return -1;

        return 0;
      }

      if (y == null)
        return 1;

      if (x.CouldAlign == y.CouldAlign)
      {
        // Only the sign of each difference matters to callers.
        var res = x.Score - y.Score;

        if (res != 0)
          return (res);

        res = x.AttemptCount - y.AttemptCount;

        return (res);
      }
      else
      {
        if (!x.CouldAlign)
          return -1;
        else
          return +1;
      }
    }

    public bool Equals(IMatchScore x, IMatchScore y)
    {
      if (ReferenceEquals(x, y))
        return true;

      return (Compare(x, y) == 0);
    }

    /// <summary>
    /// Returning -1 for null and non-aligning scores keeps hashes consistent with Equals.
    /// </summary>
    public int GetHashCode(IMatchScore obj)
    {
      if (obj == null || !obj.CouldAlign)
        return -1;

      return obj.Score;
    }
  } // end class -- MatchScoreComparer


  [DebuggerDisplay("{_DebuggerDisplay}")]
  public class SingleMatchScore : IMatchScore
  {
    /// <summary>
    /// One attempt, counted as a match when condition equals OK.
    /// </summary>
    public SingleMatchScore(bool condition, int keyLevel = 0)
    {
      this.MatchCount = condition == BRINEMEX.IO.DataAlignment.MatchScore.OK ? 1 : 0;
      this.KeyLevel   = keyLevel;
    }

    public static SingleMatchScore Create(bool condition, int keyLevel = 0)
    {
      return new SingleMatchScore(condition, keyLevel);
    }

    #region "IMatchScore" interface

    public int MatchCount { get; }

    public int AttemptCount => 1;

    public int KeyLevel { get; }

    /// <summary>
    /// A miss blocks alignment only while the key level is above 0; a miss at level 2 fails, still
    /// fails after one Promote, and aligns after two.
    /// </summary>
    public bool CouldAlign => (0 == KeyLevel || MatchCount == AttemptCount);

    /// <summary>
    /// Gives 1000 for a match and 0 for a miss.
    /// </summary>
    public int Score => MatchCount == 1 ? MatchScore.TopScore : 0;

    public IMatchScore Promote() => Create(MatchCount == 1, Math.Max(0, this.KeyLevel - 1));

    #endregion

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _DebuggerDisplay
    {
      get
      {
        var status = this.CouldAlign ? "OK" : "FAIL";

        return string.Format("{0} Score: {1} ({2} / {3})", status, Score, MatchCount, AttemptCount);
      }
    }
  }
} // end ns
