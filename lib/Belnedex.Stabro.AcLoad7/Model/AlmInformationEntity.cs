using System;

namespace Belnedex.Stabro.AcLoad7.Model
{
    /// <summary>ファイルのデータIDと形式のバージョン</summary>
    public class AlmInformationEntity
    {
        public string DataID { get; set; }

        public Version FormatVersion { get; set; }
    }
}
