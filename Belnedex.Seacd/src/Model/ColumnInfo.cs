/*
 * Display column with a header and width set once at construction, plus a settable property name;
 * ToString shows the header.
 */
namespace Belnedex.Seacd.Model
{
	public class ColumnInfo
	{
		public ColumnInfo(string header, int width)
		{
			this.Header = header;
			this.Width = width;
		}

		public string Header { get; private set; }

		public int Width { get; private set; }

		public string PropName { get; set; }

		public override string ToString()
		{
			return this.Header;
		}
	}
}
