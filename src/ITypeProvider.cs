/*
 * Returns a collection of types, such as those found by scanning assemblies.
 */
namespace Lantenix.Common.Utilities;

public interface ITypeProvider
{
  ICollection<Type> Get();
}
