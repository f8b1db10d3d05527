namespace BelnedexFw.Revit.Model
{
    /// <summary>
    /// Message texts of the Revit add-ons, read through StringUtilities.GetMessage.
    /// </summary>
    public static class RevitMessage
    {
        /// <summary>The family folder set in the options is missing or is not the equipment folder.</summary>
        public const string RUGフォルダ_エラー = "RUGファミリフォルダが正しく設定されていません。" + "\r\n" + "オプションで「4_機械設備\\機械設備」フォルダを指定してください。";

        /// <summary>The title of the ribbon's update-history button.</summary>
        public const string Revitリボン_更新履歴_タイトル = "更新履歴";
    }
}
