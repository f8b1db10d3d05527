namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Json定義書に個別に登録する列挙型 (TestCommands の ProjectJsonDefinitionGenerator)。
    /// 値を使うコードも値の名前を示すものも無いので、値は持たない。
    /// </summary>
    public enum AppState
    {
    }
}
