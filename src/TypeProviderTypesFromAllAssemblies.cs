/*
 * Finds the types assignable to a given type by passing AssemblyProviderAllLoaded, filtered
 * through AssemblyProviderDecoratorExceptSystem, to TypeProviderLoadedTypesOfType.
 */
namespace Lantenix.Common.Utilities;

public class TypeProviderTypesFromAllAssemblies : ITypeProvider
{
  private readonly ITypeProvider _instance;

  public TypeProviderTypesFromAllAssemblies(Type typesToFind)
  {
    var assemblyProvider = new AssemblyProviderDecoratorExceptSystem(new AssemblyProviderAllLoaded());
    _instance = new TypeProviderLoadedTypesOfType(typesToFind, assemblyProvider);
  }

  public ICollection<Type> Get()
  {
    return _instance.Get();
  }
}
