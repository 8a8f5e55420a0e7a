/*
 * Supplies the assemblies that TypeProviderLoadedTypesOfType scans for matching types.
 */
using System.Reflection;

namespace Lantenix.Common.Utilities;

public interface IAssemblyProvider
{
  ICollection<Assembly> Get();
}
