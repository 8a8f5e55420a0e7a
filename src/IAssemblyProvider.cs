/*
 * Supplies the assemblies that TypeProviderLoadedTypesOfType scans for matching types.
 */
using System.Reflection;

namespace Lantenix.Common.Utilities;

/// <summary>
/// Supplies the assemblies that type searches look through.
/// </summary>
public interface IAssemblyProvider
{
  ICollection<Assembly> Get();
}
