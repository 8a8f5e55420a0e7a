using System;
using System.Collections.Generic;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Supplies a collection of types found by some rule.
    /// </summary>
    public interface ITypeProvider
    {
        ICollection<Type> Get();
    }
}
