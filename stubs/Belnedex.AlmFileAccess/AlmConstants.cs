// Stand-in for the H27 load-calculation file access's table names (Belnedex.AlmFileAccess.AlmConstants).
namespace Belnedex.AlmFileAccess
{
    public static class AlmConstants
    {
        /// <summary>Names of the tables of the H27 load-calculation database.</summary>
        public static class Alm_TableNames
        {
            public const string PropertyTable = "PropertyTable";
            public const string 設計地区 = "設計地区";
            public const string 設計用屋外条件 = "設計用屋外条件";
            public const string 設計用屋外条件_時刻別 = "設計用屋外条件_時刻別";
            public const string ガラス面標準日射熱取得 = "ガラス面標準日射熱取得";
            public const string ガラス面標準日射熱取得地区 = "ガラス面標準日射熱取得地区";
            public const string 太陽角度 = "太陽角度";
            public const string 太陽角度地区 = "太陽角度地区";
            public const string 見掛けの太陽角度 = "見掛けの太陽角度";
            public const string 見掛けの太陽角度地区 = "見掛けの太陽角度地区";
            public const string 実効温度差ETD = "実効温度差ETD";
            public const string 実効温度差ETD地区 = "実効温度差ETD地区";
            public const string 暖房設計用地中温度 = "暖房設計用地中温度";
            public const string 室 = "室";
        }
    }
}
