using System;
using System.Collections.Generic;

namespace Belnedex.DrawingObjects
{
	/// <summary>
	/// A point in world units (millimetres on paper). Y grows upwards.
	/// </summary>
	public struct SdoPoint
	{
		/// <summary>Two coordinates closer than this count as the same.</summary>
		public const double IdenticalTolerance = 1.0e-6;

		public double X;
		public double Y;

		public SdoPoint(double x, double y)
		{
		X = x;
		Y = y;
		}

		public static bool IdenticalPointValue(double v1, double v2)
		{
		return Math.Abs(v1 - v2) < IdenticalTolerance;
		}

		/// <summary>Rounds a coordinate to the tolerance grid, so values that are identical compare equal.</summary>
		public static double GetRoundPointValue(double v)
		{
		return Math.Round(v, 6);
		}

		public bool Identical(ref SdoPoint p)
		{
		return IdenticalPointValue(X, p.X) && IdenticalPointValue(Y, p.Y);
		}

		public bool IdenticalX(double x)
		{
		return IdenticalPointValue(X, x);
		}

		public bool IdenticalY(double y)
		{
		return IdenticalPointValue(Y, y);
		}

		public void Offset(double dx, double dy)
		{
		X += dx;
		Y += dy;
		}

		public void Offset(SdoPoint d)
		{
		X += d.X;
		Y += d.Y;
		}

		/// <summary>Returns this point minus p.</summary>
		public SdoPoint ToSubtract(SdoPoint p)
		{
		return new SdoPoint(X - p.X, Y - p.Y);
		}

		/// <summary>Turns this point about center by radian (counter-clockwise).</summary>
		public void Rotation(SdoPoint center, double radian)
		{
		double cos = Math.Cos(radian);
		double sin = Math.Sin(radian);
		double x = X - center.X;
		double y = Y - center.Y;
		X = center.X + x * cos - y * sin;
		Y = center.Y + x * sin + y * cos;
		}

		public override string ToString()
		{
		return "(" + X + ", " + Y + ")";
		}
	}

	public struct SdoSize
	{
		public double Width;
		public double Height;

		public SdoSize(double width, double height)
		{
		Width = width;
		Height = height;
		}
	}

	/// <summary>
	/// An axis-aligned rectangle in world units. The constructor normalises the corners, so
	/// X1 &lt;= X2 and Y1 &lt;= Y2.
	/// </summary>
	public struct SdoRectRegion
	{
		public double X1;
		public double Y1;
		public double X2;
		public double Y2;

		public SdoRectRegion(double x1, double y1, double x2, double y2)
		{
		X1 = Math.Min(x1, x2);
		X2 = Math.Max(x1, x2);
		Y1 = Math.Min(y1, y2);
		Y2 = Math.Max(y1, y2);
		}

		public SdoRectRegion(SdoPoint p1, SdoPoint p2)
			: this(p1.X, p1.Y, p2.X, p2.Y)
		{
		}

		public SdoRectRegion(SdoRectRegion r)
			: this(r.X1, r.Y1, r.X2, r.Y2)
		{
		}

		public double Width { get { return X2 - X1; } }
		public double Height { get { return Y2 - Y1; } }
		public SdoPoint Center { get { return new SdoPoint((X1 + X2) / 2, (Y1 + Y2) / 2); } }
		public bool IsEmpty { get { return SdoPoint.IdenticalPointValue(Width, 0) && SdoPoint.IdenticalPointValue(Height, 0); } }

		public SdoPoint ToPoint1() { return new SdoPoint(X1, Y1); }
		public SdoPoint ToPoint2() { return new SdoPoint(X2, Y2); }

		// The fields may be set in any order, so the tests take the smaller and larger of each pair.
		public bool InPointX(double x)
		{
		return x >= Math.Min(X1, X2) - SdoPoint.IdenticalTolerance && x <= Math.Max(X1, X2) + SdoPoint.IdenticalTolerance;
		}

		public bool InPointY(double y)
		{
		return y >= Math.Min(Y1, Y2) - SdoPoint.IdenticalTolerance && y <= Math.Max(Y1, Y2) + SdoPoint.IdenticalTolerance;
		}

		public bool InPoint(SdoPoint p)
		{
		return InPointX(p.X) && InPointY(p.Y);
		}

		/// <summary>True when the two rectangles overlap or touch.</summary>
		public bool IsContact(SdoRectRegion r)
		{
		SdoRectRegion a = new SdoRectRegion(this);
		SdoRectRegion b = new SdoRectRegion(r);
		return b.X1 <= a.X2 + SdoPoint.IdenticalTolerance && b.X2 >= a.X1 - SdoPoint.IdenticalTolerance &&
			b.Y1 <= a.Y2 + SdoPoint.IdenticalTolerance && b.Y2 >= a.Y1 - SdoPoint.IdenticalTolerance;
		}

		public void Offset(double dx, double dy)
		{
		X1 += dx;
		X2 += dx;
		Y1 += dy;
		Y2 += dy;
		}

		/// <summary>Grows this rectangle to take in r.</summary>
		public void AddMaxMin(SdoRectRegion r)
		{
		X1 = Math.Min(X1, r.X1);
		Y1 = Math.Min(Y1, r.Y1);
		X2 = Math.Max(X2, r.X2);
		Y2 = Math.Max(Y2, r.Y2);
		}
	}

	/// <summary>A line segment from P1 to P2.</summary>
	public class SdoLine
	{
		public SdoPoint P1;
		public SdoPoint P2;

		public SdoLine(SdoPoint p1, SdoPoint p2)
		{
		P1 = p1;
		P2 = p2;
		}

		/// <summary>
		/// Intersects the two segments. Returns false for parallel segments or when the crossing
		/// lies outside either of them.
		/// </summary>
		public bool IntersectLine(SdoLine line, ref SdoPoint intersectPoint)
		{
		double ax = P2.X - P1.X;
		double ay = P2.Y - P1.Y;
		double bx = line.P2.X - line.P1.X;
		double by = line.P2.Y - line.P1.Y;
		double denominator = ax * by - ay * bx;

		if (Math.Abs(denominator) < 1.0e-12)
			return false;

		double cx = line.P1.X - P1.X;
		double cy = line.P1.Y - P1.Y;
		double t = (cx * by - cy * bx) / denominator;
		double u = (cx * ay - cy * ax) / denominator;
		const double e = 1.0e-9;

		if (t < -e || t > 1 + e || u < -e || u > 1 + e)
			return false;

		intersectPoint = new SdoPoint(P1.X + ax * t, P1.Y + ay * t);
		return true;
		}
	}

	public class SdoPointCollection : List<SdoPoint>
	{
		public SdoPointCollection()
		{
		}

		public SdoPointCollection(IEnumerable<SdoPoint> points)
			: base(points)
		{
		}

		public void Add(ref SdoPoint p)
		{
		base.Add(p);
		}

		/// <summary>Bounding rectangle of the points; an empty collection gives an empty rectangle at the origin.</summary>
		public SdoRectRegion GetRectRegion()
		{
		if (Count == 0)
			return new SdoRectRegion();

		SdoRectRegion r = new SdoRectRegion(this[0], this[0]);
		foreach (SdoPoint p in this)
			r.AddMaxMin(new SdoRectRegion(p, p));
		return r;
		}

		/// <summary>Segments between neighbouring points; closed adds the segment from the last point back to the first.</summary>
		public List<SdoLine> ToLineList(bool closed)
		{
		List<SdoLine> lines = new List<SdoLine>();
		for (int i = 1; i < Count; i++)
			lines.Add(new SdoLine(this[i - 1], this[i]));
		if (closed && Count > 2)
			lines.Add(new SdoLine(this[Count - 1], this[0]));
		return lines;
		}

		public void Offset(double dx, double dy)
		{
		for (int i = 0; i < Count; i++)
			{
			SdoPoint p = this[i];
			p.Offset(dx, dy);
			this[i] = p;
			}
		}
	}

	public static class SdoMath
	{
		public static double Radians(double degrees)
		{
		return degrees * Math.PI / 180.0;
		}

		public static double Degrees(double radians)
		{
		return radians * 180.0 / Math.PI;
		}
	}

	public static class SdoTools
	{
		public static SdoPoint GetMiddlePoint(ref SdoPoint p1, ref SdoPoint p2)
		{
		return new SdoPoint((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
		}

		public static double GetPointDistance(ref SdoPoint p1, ref SdoPoint p2)
		{
		double dx = p2.X - p1.X;
		double dy = p2.Y - p1.Y;
		return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>Angle in radians of the line from p1 to p2, in [0, 2π).</summary>
		public static double GetLineAngle(SdoPoint p1, SdoPoint p2)
		{
		double a = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
		if (a < 0)
			a += Math.PI * 2;
		return a;
		}
	}
}
