namespace BelnedexFw.Common
{
    /// <summary>
    /// Message texts shared by the programs, read through StringUtilities.GetMessage ({0} etc.
    /// are filled from its arguments).
    /// </summary>
    public static class CommonParams
    {
        public const string オンラインサポート_表示エラー_タイトル = "オンラインサポート";
        public const string オンラインサポート_表示エラー_メッセージ = "オンラインサポートのページを表示できませんでした。";
        public const string ファイル_forRevit操作マニュアル_ファイル名 = "{0}_forRevit操作マニュアル.pdf";
        public const string ファイル_forRevitユーザーガイド_ファイル名 = "{0}_forRevitユーザーガイド.pdf";
        public const string マニュアル_インストールエラー_タイトル = "マニュアル";
        public const string マニュアル_インストールエラー_メッセージ = "マニュアルを開けませんでした。{0}のマニュアルがインストールされているか確認してください。";
    }
}
