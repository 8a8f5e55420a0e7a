using System;
using System.Collections.Generic;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Searches all loaded assemblies after the except-system decorator has filtered them.
    /// </summary>
    public class TypeProviderTypesFromAllAssemblies : ITypeProvider
    {
        private readonly ITypeProvider _instance;

        public TypeProviderTypesFromAllAssemblies(Type typesToFind)
        {
            // The provider chain is built once per instance, and every call to Get queries it
            // again.
            IAssemblyProvider assemblyProvider = new AssemblyProviderDecoratorExceptSystem(new AssemblyProviderAllLoaded());
            _instance = new TypeProviderLoadedTypesOfType(typesToFind, assemblyProvider);
        }

        public ICollection<Type> Get()
        {
            return _instance.Get();
        }
    }
}
