using System;

namespace Belnedex.Stabro.AcLoad6.Model
{
    /// <summary>ファイルのデータIDと形式のバージョン</summary>
    public class AlmInformationEntity
    {
        public string DataID { get; set; }

        public Version FormatVersion { get; set; }
    }
}
