namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// ツリーの型クラスです。
    /// </summary>
    public class TreeNode : TreeNodeBase
    {// まとめ用変数

        #region コンストラクター

		/// <summary>
		/// コンストラクターです。
		/// </summary>
		/// <param name="name">名前が渡されます。</param>
		public TreeNode(string name) : base(name)
		{
		}

		#endregion
		#region プロパティ

		#endregion
	}
}
