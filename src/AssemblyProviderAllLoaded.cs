/*
 * Supplies every assembly loaded into the current application domain as a new list, leaving out
 * null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantenix.Common.Utilities
{
    public class AssemblyProviderAllLoaded : IAssemblyProvider
    {
        public ICollection<Assembly> Get() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => assembly != null)
            .ToList();
    }
}
