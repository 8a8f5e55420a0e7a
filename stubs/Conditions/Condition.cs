/*
 * Stand-in for the NuGet package "Conditions", which no registry here serves. It holds only what
 * PositiveInteger calls: Condition.Requires(value, name).IsGreaterOrEqual(min).
 */
using System;

namespace Conditions
{
    public static class Condition
    {
        public static Requirement<T> Requires<T>(T value, string name) where T : IComparable<T> =>
            new Requirement<T>(value, name);
    }

    public class Requirement<T> where T : IComparable<T>
    {
        private readonly T _value;
        private readonly string _name;

        public Requirement(T value, string name)
        {
            _value = value;
            _name = name;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException naming the argument when the value is below min.
        /// </summary>
        public Requirement<T> IsGreaterOrEqual(T min)
        {
            if (_value.CompareTo(min) < 0)
            {
                throw new ArgumentOutOfRangeException(_name, _value, $"{_name} should be greater or equal to {min}.");
            }

            return this;
        }
    }
}
