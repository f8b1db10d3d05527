using System;

namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>室の負荷計算結果</summary>
    public class RoomLoad : Entity
    {
        public int RoomID { get; set; }

        public LoadTotal LoadTotal { get; set; }
    }
}
