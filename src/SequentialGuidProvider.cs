/*
 * Builds Guids whose first six bytes record how far a timestamp lies through a fixed time window,
 * followed by ten random bytes, so later timestamps give larger leading bytes.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Builds GUIDs whose first six bytes grow with the date, so later dates sort after earlier
/// ones.
/// </summary>
public class SequentialGuidProvider
{
  private const int _numberOfSequenceBytes = 6;

  private const int _permutationsOfAByte = 256;

  private static readonly long _maximumPermutations = (long)Math.Pow(_permutationsOfAByte, _numberOfSequenceBytes);

  private static readonly DateTimeOffset _sequencePeriodStart = new(2011, 11, 15, 0, 0, 0, TimeSpan.Zero);

  private static readonly DateTimeOffset _sequencePeriodEnd = new(2100, 1, 1, 0, 0, 0, TimeSpan.Zero);

  public Guid GetGuidValue(DateTimeOffset value)
  {
    // Dates outside the window get a fully random GUID, with no time ordering.
    // A timestamp outside the window gets a fully random Guid and is not ordered.
    if (value < _sequencePeriodStart || value >= _sequencePeriodEnd)
    {
      return Guid.NewGuid();
    }

    return GetGuid(GetCurrentSequence(value));
  }

  private long GetCurrentSequence(DateTimeOffset now)
  {
    // Decimal keeps tick precision here; double would lose it above 2^53.
    // The fraction is always below 1, so the result fits in six bytes. For example, the
    // midpoint of the period gives 0.5 × 256^6 = 140737488355328.
    // This maps the elapsed fraction of the window onto 0 to 256^6. For example, a timestamp
    // halfway through gives 140737488355328. The decimal division keeps the fraction from
    // truncating to zero.
    return (long)((now.Ticks - _sequencePeriodStart.Ticks) / (decimal)(_sequencePeriodEnd - _sequencePeriodStart).Ticks
      * _maximumPermutations);
  }

  private static Guid GetGuid(long sequence)
  {
    var bytes = GetSequenceBytes(sequence).Concat(GetGuidBytes()).ToArray();

    return new Guid(bytes);
  }

  private static IEnumerable<byte> GetGuidBytes()
  {
    // The last ten bytes come from a random GUID to make results unique within the same
    // tick.
    return Guid.NewGuid().ToByteArray().Take(10);
  }

  private static IEnumerable<byte> GetSequenceBytes(long sequence)
  {
    // Takes the six low-order bytes of the little-endian long and reverses them, so the
    // most significant byte comes first.
    // On a little-endian machine this takes the six low-order bytes and reverses them, so the most
    // significant byte comes first.
    return BitConverter.GetBytes(sequence).Concat(new byte[_numberOfSequenceBytes]).Take(_numberOfSequenceBytes)
      .Reverse();
  }
}
