using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>実効温度差</summary>
    public class Etd : Entity
    {
        public int DistrictID { get; set; }

        public ETDRoomTempType RoomTemp { get; set; }
    }
}
