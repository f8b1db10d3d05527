using Belnedex.CommonEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// ツリーの型クラスです。
    /// </summary>
    public abstract class TreeNodeBase
    {
        // まとめ用変数

        #region コンストラクター

		/// <summary>
		/// コンストラクターです。
		/// </summary>
		/// <param name="name">名前が渡されます。</param>
		public TreeNodeBase(string name)
		{
			// Full-width spaces are turned into half-width ones so names compare and display the
			// same way; a null name stays null.
			name = name?.Replace("　", " ");
			this.Name = name;
			this.Children = new List<TreeNodeBase>();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 親ノードを取得または設定します。
		/// </summary>
		public TreeNodeBase Parent { get; set; }

		/// <summary>
		/// 子ノードリストを取得または設定します。
		/// </summary>
		public IList<TreeNodeBase> Children { get; set; }

		/// <summary>
		/// 名前を取得または設定します。
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 展開されているかどうか
		/// </summary>
		public virtual bool IsExpanded { get; set; }

		/// <summary>
		/// ルートからの階層を取得または設定します。
		/// </summary>
		public int Level { get; set; }

		/// <summary>
		/// 選択されているかどうか
		/// </summary>
		public virtual bool IsSelected { get; set; }

		/// <summary>
		/// 子ノードを持っているか。
		/// </summary>
		public bool HaveChildren {
			get { return this.Children.Any(); }
		}
		/// <summary>
		/// 上層系統であるか
		/// </summary>
		public bool IsUpperLevel {
			// Levels 0 and 1 both count as upper levels, and level 2 is the outdoor-unit level, so
			// Level must be kept consistent with tree depth.
			get { return this.Level <= 1; }
		}
		/// <summary>
		/// 室外機系統であるか
		/// </summary>
		public bool IsOutdoorLevel {
			get { return this.Level == 2; }
		}
		#endregion
		/// <summary>
		/// 子に追加
		/// </summary>
		/// <param name="child">子ノードを渡します。</param>
		public void AddChild(TreeNodeBase child)
		{
			if (child == null)
			{
				// A null child would break Parent links and HaveChildren, so it is rejected.
				throw new ArgumentNullException();
			}
			// The parent link is set before adding, so code walking up the tree through Parent
			// sees the new child attached. Level is not set here.
			child.Parent = this;
			this.Children.Add(child);
		}

		/// <summary>
		/// 複数の要素を子に追加
		/// </summary>
		/// <param name="children">子ノードを渡します</param>
		public void AddChildren(IEnumerable<TreeNodeBase> children)
		{
			// Throws if children is null; a null element throws part-way, after the earlier
			// elements have been added.
			foreach (var child in children)
			{
				AddChild(child);
			}
		}

		/// <summary>
		/// 文字列化処理です。
		/// </summary>
		/// <returns>テキストを返します。</returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// IsExpandedをtrueにする
		/// </summary>
		/// <param name="treeNode">親方向へ展開するノードを渡します。</param>
		public static void SetIsExpanded(TreeNodeBase treeNode)
		{
			treeNode.IsExpanded = true;
			// Expands every ancestor up to the root, so the node becomes visible in the tree view.
			if (treeNode.Parent != null) SetIsExpanded(treeNode.Parent);
		}
	}
}
