namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Turns any value into text for trace output.
    /// </summary>
    public interface ISerializeToTraceString
    {
        string Serialize<T>(T value);
    }
}
