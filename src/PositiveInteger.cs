/*
 * Wraps an int that the constructor requires to be zero or more: 0 passes and -1 throws. Two
 * instances holding the same number compare equal.
 */
using Conditions;

namespace Lantenix.Common.Utilities;

public class PositiveInteger
{
  public PositiveInteger(int index)
  {
    // Zero passes; only negative values are rejected.
    Condition.Requires(index, nameof(index)).IsGreaterOrEqual(0);
    Value = index;
  }

  public int Value { get; }

  public override bool Equals(object? obj)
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
    // The runtime types must match exactly, so a subclass instance never equals a base instance
    // with the same Value.
    return obj.GetType() == GetType() && Equals((PositiveInteger)obj);
  }

  protected bool Equals(PositiveInteger other)
  {
    return Value == other.Value;
  }

  public override int GetHashCode()
  {
    // Equal instances share Value, so it serves directly as the hash.
    return Value;
  }

  public override string ToString()
  {
    return Value.ToString();
  }

  public static bool operator ==(PositiveInteger left, PositiveInteger right)
  {
    // object.Equals gives true for two nulls, false for one, otherwise the override above.
    // The static Equals handles nulls: two nulls are equal, and one null is unequal.
    return Equals(left, right);
  }

  public static bool operator !=(PositiveInteger left, PositiveInteger right)
  {
    return !Equals(left, right);
  }
}
