/*
 * Combinable structure-kind bit flags: 鉄骨造 | 木造 is 4 + 8 = 12, and None sets no bit.
 */
namespace Belnedex.Stabro.AcLoad7.Model.Entity
{
    /// <summary>構造種別（ビットの組合せ）</summary>
    [System.Flags]
    public enum BuildingStructureTypes
    {
        None = 0,
        鉄筋コンクリート造 = 1 << 0,
        鉄骨鉄筋コンクリート造 = 1 << 1,
        鉄骨造 = 1 << 2,
        木造 = 1 << 3,
        その他 = 1 << 4,
    }
}
