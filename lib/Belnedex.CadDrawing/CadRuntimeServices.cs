using System;

namespace Belnedex.CadRuntime
{
    /// <summary>
    /// The CAD runtime a CAD output holds while it runs. CadPageData writes DXF by itself, so
    /// there is no runtime to start or stop.
    /// </summary>
    public class CadRuntimeServices : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
