using System;
using System.Linq;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Builds GUIDs whose first six bytes grow with the date, so later dates sort after earlier
    /// ones.
    /// </summary>
    public class SequentialGuidProvider
    {
        private static readonly DateTimeOffset _sequencePeriodeEnd = new DateTimeOffset(2100, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private static readonly DateTimeOffset _sequencePeriodStart = new DateTimeOffset(2011, 11, 15, 0, 0, 0, TimeSpan.Zero);
        private static readonly long _maximumPermutations = (long)Math.Pow(256.0, 6.0);
        private const int _numberOfSequenceBytes = 6;
        private const int _permutationsOfAByte = 256;

        public Guid GetGuidValue(DateTimeOffset value)
        {
            // Dates outside the window get a fully random GUID, with no time ordering.
            if (value < _sequencePeriodStart || value >= _sequencePeriodeEnd)
            {
                return Guid.NewGuid();
            }
            return GetGuid(GetCurrentSequence(value));
        }

        private long GetCurrentSequence(DateTimeOffset now)
        {
            // Decimal keeps tick precision here; double would lose it above 2^53.
            decimal numberOfTicksTillNow = now.Ticks - _sequencePeriodStart.Ticks;
            decimal numberOfTicksInPeriod = (_sequencePeriodeEnd - _sequencePeriodStart).Ticks;

            decimal percentageOfCurrentPeriod = numberOfTicksTillNow / numberOfTicksInPeriod;

            // The fraction is always below 1, so the result fits in six bytes. For example, the
            // midpoint of the period gives 0.5 × 256^6 = 140737488355328.
            return (long)(percentageOfCurrentPeriod * _maximumPermutations);
        }

        private static Guid GetGuid(long sequence)
        {
            byte[] bytes = GetSequenceBytes(sequence)
                .Concat(GetGuidBytes())
                .ToArray();

            return new Guid(bytes);
        }

        private static System.Collections.Generic.IEnumerable<byte> GetGuidBytes()
        {
            // The last ten bytes come from a random GUID to make results unique within the same
            // tick.
            return Guid.NewGuid().ToByteArray().Take(10);
        }

        private static System.Collections.Generic.IEnumerable<byte> GetSequenceBytes(long sequence)
        {
            // Takes the six low-order bytes of the little-endian long and reverses them, so the
            // most significant byte comes first.
            return BitConverter.GetBytes(sequence)
                .Concat(new byte[_numberOfSequenceBytes])
                .Take(_numberOfSequenceBytes)
                .Reverse();
        }
    }
}
