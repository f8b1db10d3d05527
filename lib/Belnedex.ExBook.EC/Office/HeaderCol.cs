namespace Belnedex.ExBook.EC.Office
{
    /// <summary>
    /// 表形式の帳票テンプレートで使うマーカー番号（ExSheet.GetRow / GetCol のキー）。
    /// </summary>
    public enum HeaderCol
    {
        /// <summary>見出しの先頭行</summary>
        NAME_COL = 1,

        /// <summary>明細の先頭行</summary>
        ST_ROW = 2,

        /// <summary>明細の先頭列</summary>
        ST_COL = 2,

        /// <summary>明細の最終行</summary>
        EN_ROW = 3,

        /// <summary>フッターの先頭行</summary>
        END_ROW_1 = 4,
    }
}
