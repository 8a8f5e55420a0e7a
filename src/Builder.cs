/*
 * Wraps a value so that With can run a side-effecting action and hand the same value back, all in
 * one expression.
 */
using System;

namespace Lantenix.Common.Utilities
{
public static class Builder
{
    public static Builder<T> Create<T>(T builder)
    {
        return new Builder<T>(builder);
    }
}

public class Builder<TBuilder>
{
    private readonly TBuilder _builder;

    public Builder(TBuilder builder)
    {
        _builder = builder;
    }
    
    /// <summary>
    /// Runs action for its side effects and returns the wrapped object so a call can be
    /// chained.
    /// </summary>
    public TBuilder With(Action action)
    {
        action();
        return _builder;
    }
}
}
