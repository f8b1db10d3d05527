/*
 * Lets an entity expose its single-column key as a read-only value of type T.
 */
namespace Belnedex.Seacd.Model
{
    public interface IEntityKey<T>
    {
        /// <summary>
        /// キーが単一カラムの場合そのプロパティ。
        /// </summary>
        T Key { get; }
    }
}
