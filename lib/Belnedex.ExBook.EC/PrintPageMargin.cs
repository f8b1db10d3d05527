/*
 * Six integer margin values with public setters and no range checks or unit conversion.
 */
namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// 印刷の余白[mm]。
    /// </summary>
    public class PrintPageMargin
    {
        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }

        public int Bottom { get; set; }

        public int Header { get; set; }

        public int Footer { get; set; }
    }
}
