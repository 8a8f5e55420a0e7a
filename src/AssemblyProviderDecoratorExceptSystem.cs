/*
 * Wraps another assembly provider and returns a new list of its assemblies, minus those whose
 * simple name begins with "System".
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantenix.Common.Utilities
{
    public class AssemblyProviderDecoratorExceptSystem : IAssemblyProvider
    {
        private readonly IAssemblyProvider _toDecorate;

        public AssemblyProviderDecoratorExceptSystem(IAssemblyProvider toDecorate)
        {
            _toDecorate = toDecorate;
        }

        public ICollection<Assembly> Get() => _toDecorate.Get()
            .Where(assembly => IsSystemAssembly(assembly) == false)
            .ToList();

        /// <summary>
        /// This is a plain prefix test, so any name starting with these letters is excluded, even
        /// one with no dot after the prefix.
        /// </summary>
        private bool IsSystemAssembly(Assembly assembly) => assembly.GetName().Name.StartsWith("System");
    }
}
