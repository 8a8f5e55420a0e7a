/*
 * Optional value that either holds a T or is empty, keeping the value in an object field beside a
 * HasValue flag. Implicit conversions work in both directions. The branching methods return an
 * IElse whose Else or ElseReturn runs only when the first branch did not.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lantenix.Common.Utilities
{
    public readonly struct Maybe<T> : IEquatable<Maybe<T>>
    {
        private readonly object _value;

        /// <summary>
        /// Only builds an empty Maybe, and passing true throws. default(Maybe&lt;T&gt;) is also
        /// empty, with a null field.
        /// </summary>
        public Maybe(bool hasValue = false)
        {
            if (hasValue)
            {
                throw new InvalidOperationException("Should use an other constructor to specify the value");
            }

            HasValue = hasValue;
            _value = new object();
        }

        /// <summary>
        /// HasValue is set whatever is passed, including null; Maybe.Create is the path that turns
        /// null into empty.
        /// </summary>
        public Maybe(T value)
        {
            HasValue = true;
            _value = value;
        }

        /// <summary>
        /// Reads Value, so converting an empty Maybe throws InvalidOperationException.
        /// </summary>
        public static implicit operator T(Maybe<T> maybe)
        {
            return maybe.Value;
        }

        public static implicit operator Maybe<T>(T value)
        {
            return new Maybe<T>(value);
        }

        /// <summary>
        /// Reuses the returning variant by wrapping the action in a function whose result is
        /// discarded.
        /// </summary>
        public IElse IfIsEmptyThen(Action actionToExecute) =>
            IfIsEmptyThenReturn(() =>
            {
                actionToExecute();
                return new object();
            });

        /// <summary>
        /// Example: Maybe&lt;string&gt;.Empty.IfIsEmptyThenReturn(() =&gt; 1).ElseReturn(() =&gt;
        /// 2) gives 1, while a Maybe holding a value gives 2.
        /// </summary>
        public IElse<TResult> IfIsEmptyThenReturn<TResult>(Func<TResult> funcToExecute)
        {
            if (HasValue)
            {
                return new ElseResult<TResult>();
            }

            return new EndResult<TResult>(funcToExecute());
        }

        /// <summary>
        /// The fallback runs only when the Maybe is empty.
        /// </summary>
        public T ReturnValueOr(Func<T> funcToExecute)
        {
            if (!HasValue)
            {
                return funcToExecute();
            }

            return Value;
        }

        public IElse IfHasValueThen(Action<T> actionToExecute) =>
            IfHasValueThenReturn(obj =>
            {
                actionToExecute(obj);
                return new object();
            });

        public IElse<TResult> IfHasValueThenReturn<TResult>(Func<T, TResult> funcToExecute)
        {
            if (!HasValue)
            {
                return new ElseResult<TResult>();
            }

            return new EndResult<TResult>(funcToExecute(Value));
        }

        public static bool operator ==(Maybe<T> x, Maybe<T> y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Maybe<T> x, Maybe<T> y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Returns false when empty, even if other is null.
        /// </summary>
        public bool Equals(T other)
        {
            return HasValue && object.Equals(Value, other);
        }

        /// <summary>
        /// Treats the argument as a T and compares it with the held value, not as another Maybe.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && typeof(T).IsInstanceOfType(obj) && Equals((T)obj);
        }

        /// <summary>
        /// An empty Maybe and one holding null both hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (!HasValue)
            {
                return 0;
            }

            return Value?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Two empty values are equal, and an empty value never equals a present one.
        /// </summary>
        public bool Equals(Maybe<T> other)
        {
            if (!HasValue)
            {
                return !other.HasValue;
            }

            return other.HasValue && object.Equals(Value, other.Value);
        }

        /// <summary>
        /// An empty Maybe and one holding null both print as an empty string.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
            {
                return string.Empty;
            }

            return Value?.ToString() ?? string.Empty;
        }

        public T Value
        {
            [return: NotNull]
            get
            {
                // Throws when empty; otherwise casts the stored object back to T.
                if (!HasValue)
                {
                    throw new InvalidOperationException();
                }

                return (T)_value;
            }
        }

        public bool HasValue { get; }

        public static Maybe<T> Empty
        {
            get { return new Maybe<T>(); }
        }

        /// <summary>
        /// Returned when the first branch was skipped, so the else branch runs.
        /// </summary>
        private class ElseResult<TResult> : IElse<TResult>
        {
            public TResult ElseReturn(Func<TResult> elseAction)
            {
                return elseAction();
            }

            public void Else(Action elseAction)
            {
                // Else reuses ElseReturn and discards a default result.
                ElseReturn(() =>
                {
                    elseAction();
                    return default(TResult);
                });
            }
        }

        /// <summary>
        /// Returned when the first branch ran; it keeps that result and ignores any else branch.
        /// </summary>
        private class EndResult<TResult> : IElse<TResult>
        {
            private readonly TResult _ifResult;

            public EndResult(TResult ifResult)
            {
                _ifResult = ifResult;
            }

            public TResult ElseReturn(Func<TResult> elseAction)
            {
                return _ifResult;
            }

            public void Else(Action elseAction)
            {
            }
        }

        public interface IElse
        {
            void Else(Action elseAction);
        }

        public interface IElse<TResult> : IElse
        {
            TResult ElseReturn(Func<TResult> elseAction);
        }
    }
}
