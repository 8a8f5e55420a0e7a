/*
 * Collects the public types, from every non-dynamic assembly the provider returns, that can be
 * assigned to the requested type, leaving out that type itself. Get chains the private filters in
 * order: it drops dynamic assemblies, reads each assembly's exported types, and then applies the
 * two type checks.
 */
using System.Reflection;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities;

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
    return GetAssemblies().SelectMany(GetExportedTypes).Where(IsOfCorrectType).Where(IsNotTheSameAsSpecifiedType)
      .ToList();
  }

  private IEnumerable<Assembly> GetAssemblies()
  {
    return _assemblyProvider.Get().Where(assembly => !IsDynamic(assembly));
  }

  private IEnumerable<Type> GetExportedTypes(Assembly assembly)
  {
    var types = new List<Type>();

    // An assembly whose types cannot be read contributes an empty list and does not stop
    // the whole search.
    // An assembly whose exported types cannot be read adds an empty list, so the rest of the scan
    // still completes.
    try
    {
      types = assembly.GetExportedTypes().Where(type => type != null).ToList();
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

    return types;
  }

  private bool IsDynamic(Assembly assembly)
  {
    // Dynamic assemblies have a manifest module whose runtime type comes from
    // System.Reflection.Emit.
    // Emitted assemblies have a manifest module whose runtime type is in System.Reflection.Emit,
    // and GetExportedTypes would fail on them.
    return assembly.ManifestModule.GetType().Namespace == "System.Reflection.Emit";
  }

  private bool IsNotTheSameAsSpecifiedType(Type type)
  {
    return _typesToFind != type;
  }

  private bool IsOfCorrectType(Type type)
  {
    // This keeps derived classes, implementers and abstract types alike.
    return _typesToFind.IsAssignableFrom(type);
  }
}
