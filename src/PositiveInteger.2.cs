using Conditions;

namespace Lantenix.Common.Utilities
{
    public class PositiveInteger
    {
        public PositiveInteger(int index)
        {
            // Zero passes; only negative values are rejected.
            Condition.Requires(index, nameof(index))
                .IsGreaterOrEqual(0);
            
            Value = index;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj)) 
            {
                return true;
            }

            // Exact type match: a subclass instance never equals a base instance holding the same
            // Value.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PositiveInteger) obj);
        }

        public override int GetHashCode() => 
            Value;

        public int Value { get; }

        protected bool Equals(PositiveInteger other) => 
            Value == other.Value;
        
        public override string ToString() => 
            Value.ToString();

        public static bool operator ==(PositiveInteger left, PositiveInteger right)
        {
            // object.Equals gives true for two nulls, false for one, otherwise the override above.
            return Equals(left, right);
        }

        public static bool operator !=(PositiveInteger left, PositiveInteger right)
        {
            return !Equals(left, right);
        }
    }
}
