namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Turns any value into text meant for people to read.
    /// </summary>
    public interface ISerializeToHumanReadable
    {
        string Serialize<T>(T value);
    }
}
