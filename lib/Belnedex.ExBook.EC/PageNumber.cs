namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// シートをまたいだページ番号の引き継ぎ。
    /// </summary>
    public class PageNumber
    {
    }
}
