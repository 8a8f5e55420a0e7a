using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Finds every exported type in the provided assemblies that can be assigned to the given type.
    /// Abstract classes and interfaces that derive from it are included.
    /// </summary>
    public class TypeProviderLoadedTypesOfType : ITypeProvider
    {
        private readonly IAssemblyProvider _assemblyProvider;
        private readonly Type _typesToFind;

        public TypeProviderLoadedTypesOfType(Type typesToFind, IAssemblyProvider assemblyProvider)
        {
            _typesToFind = typesToFind;
            _assemblyProvider = assemblyProvider;
        }

        public ICollection<Type> Get()
        {
            // IsAssignableFrom also accepts the searched type itself, so the later filter is what
            // removes it.
            return GetAssemblies()
                .SelectMany(GetExportedTypes)
                .Where(IsOfCorrectType)
                .Where(IsNotTheSameAsSpecifiedType)
                .ToList();
        }

        private IEnumerable<Assembly> GetAssemblies()
        {
            return _assemblyProvider.Get()
                .Where(assembly => !IsDynamic(assembly));
        }

        private IEnumerable<Type> GetExportedTypes(Assembly assembly)
        {
            var returnValue = new List<Type>();

            // An assembly whose types cannot be read contributes an empty list and does not stop
            // the whole search.
            try
            {
                returnValue = assembly
                    .GetExportedTypes()
                    .Where(type => type != null)
                    .Select(type => type)
                    .ToList();
            }
            catch (NotSupportedException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (FileNotFoundException)
            {
            }

            return returnValue;
        }

        private bool IsDynamic(Assembly assembly)
        {
            // Dynamic assemblies have a manifest module whose runtime type comes from
            // System.Reflection.Emit.
            return assembly.ManifestModule.GetType().Namespace == "System.Reflection.Emit";
        }

        private bool IsNotTheSameAsSpecifiedType(Type type)
        {
            return _typesToFind != type;
        }

        private bool IsOfCorrectType(Type type)
        {
            return _typesToFind.IsAssignableFrom(type);
        }
    }
}
