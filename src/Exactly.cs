/*
 * Holds the counts one and two as named integers.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Readable names for small counts.
/// </summary>
public static class Exactly
{
  public static int Once = 1;

  public static int Twice = 2;
}
