/*
 * Plain value holders: a nullable X/Y point and a nullable cooling/heating capacity pair.
 */
namespace Belnedex.Seacd.Model
{
	public class PlanePoint
	{
		public decimal? X { get; set; }
		public decimal? Y { get; set; }
	}

	public struct AcCapacity
	{
		public decimal? Cooling { get; set; }
		public decimal? Heating { get; set; }
	}
}
