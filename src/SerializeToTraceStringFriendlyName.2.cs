using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities
{
    public class SerializeToTraceStringFriendlyName : ISerializeToTraceString
    {
        /// <summary>
        /// Uses the runtime type, not T. A null value gives an empty string.
        /// </summary>
        public string Serialize<T>(T value) => value?.GetType().GetFriendlyName() ?? string.Empty;
    }
}
