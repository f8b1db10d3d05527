using System;

namespace Belnedex.CadDrawing
{
    /// <summary>
    /// The page services a CAD output holds while it runs. CadPageData writes DXF by itself,
    /// so there is nothing to open or release.
    /// </summary>
    public class CadPageServices : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
