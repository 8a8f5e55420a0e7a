/*
 * Finds the types assignable to a given type by passing AssemblyProviderAllLoaded, filtered
 * through AssemblyProviderDecoratorExceptSystem, to TypeProviderLoadedTypesOfType.
 */
namespace Lantenix.Common.Utilities;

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
    var assemblyProvider = new AssemblyProviderDecoratorExceptSystem(new AssemblyProviderAllLoaded());
    _instance = new TypeProviderLoadedTypesOfType(typesToFind, assemblyProvider);
  }

  public ICollection<Type> Get()
  {
    return _instance.Get();
  }
}
