namespace Lantenix.Common.Utilities
{
    public class SerializeToTraceStringNullObject : ISerializeToTraceString
    {
        /// <summary>
        /// Always returns an empty string, whatever the value.
        /// </summary>
        public string Serialize<T>(T value) => string.Empty;
    }
}
