/*
 * Returns a collection of types, such as those found by scanning assemblies.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Supplies a collection of types found by some rule.
/// </summary>
public interface ITypeProvider
{
  ICollection<Type> Get();
}
