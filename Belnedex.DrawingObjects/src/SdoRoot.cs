using System;
using System.Collections.Generic;

namespace Belnedex.DrawingObjects
{
	/// <summary>Settings shared by the pages made on it: colours and how mouse actions snap.</summary>
	public class SdoRoot : IDisposable
	{
		public SdoRoot()
		{
		EnvironmentColors = new SdoEnvironmentColors();
		}

		public SdoEnvironmentColors EnvironmentColors { get; private set; }

		/// <summary>The snap types mouse actions may use; null allows every type.</summary>
		public HashSet<SdoSnapTypes> AllowSnaps { get; set; }

		/// <summary>Mouse actions move only horizontally or vertically.</summary>
		public bool RightAngleActionMode { get; set; }

		public void Dispose()
		{
		}
	}
}
