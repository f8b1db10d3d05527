/*
 * Pairs a list of AcLayoutRoomAppInfo items with a Floor, as two plain settable properties holding
 * no logic.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;

using Belnedex.Seacd.Model;

namespace Belnedex.Soldavik.Model
{
    public class AcLayoutRoomAppInfoContainer
    {
        public List<AcLayoutRoomAppInfo> Items { get; set; }
        public Floor Floor { get; set; }
    }
}
