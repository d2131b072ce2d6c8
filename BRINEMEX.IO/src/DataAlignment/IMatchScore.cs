namespace BRINEMEX.IO.DataAlignment
{
  /// <summary>
  /// How well one item aligns with another: matches out of attempts, a score from 0 to 1000, and
  /// the key level of the parts that must match for the item to align at all.
  /// </summary>
  public interface IMatchScore
  {
    int MatchCount { get; }

    int AttemptCount { get; }

    int KeyLevel { get; }

    bool CouldAlign { get; }

    int Score { get; }

    /// <summary>
    /// The same counts one key level lower (the score as seen by the parent item).
    /// </summary>
    IMatchScore Promote();
  }
}
