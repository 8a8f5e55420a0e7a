using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Callers await Throttle and dispose the returned handle when finished.
    /// </summary>
    public interface IThrottler
    {
        void Close();

        Task<IDisposable> Throttle();
    }
}
