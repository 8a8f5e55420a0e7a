using System;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Clock abstraction, so that time can be replaced.
    /// </summary>
    public interface ITimeProvider
    {
        DateTimeOffset Get();
    }
}
