/*
 * Returns a fixed set of assemblies chosen at construction, and every call to Get hands back that
 * same collection instance.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Lantenix.Common.Utilities
{
    public class AssemblyProviderSpecifiedAssemblies : IAssemblyProvider
    {
        private readonly ICollection<Assembly> _assemblies;

        public AssemblyProviderSpecifiedAssemblies(ICollection<Assembly> assemblies)
        {
            _assemblies = assemblies;
        }

        public ICollection<Assembly> Get() => _assemblies;
    }
}
