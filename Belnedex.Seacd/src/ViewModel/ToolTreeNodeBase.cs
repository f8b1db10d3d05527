using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
  /// <summary>
  /// ツールボックスのツリーノード基底クラス
  /// </summary>
  public abstract class ToolTreeNodeBase
  {
    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称(全角スペースは半角スペースに置き換える)</param>
    public ToolTreeNodeBase(string name)
    {
      // Full-width spaces (U+3000) become ASCII spaces. A null name stays null.
      name = name?.Replace("\u3000", " ");
      this.Name = name;
      // Children starts non-null so HaveChildren and AddChild can use it right away.
      this.Children = new List<ToolTreeNodeBase>();
    }
    #endregion

    #region プロパティ
    /// <summary>
    /// 親ノード
    /// </summary>
    public ToolTreeNodeBase Parent { get; set; }

    /// <summary>
    /// 子ノードリスト
    /// </summary>
    public IList<ToolTreeNodeBase> Children { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// ディレクトリ展開
    /// </summary>
    public virtual bool IsExpanded { get; set; }

    /// <summary>
    /// 階層
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// ディレクトリ選択
    /// </summary>
    public virtual bool IsSelected { get; set; }

    /// <summary>
    /// 子ノードを持つか
    /// </summary>
    public bool HaveChildren
    {
      get
      {
        return this.Children.Any();
      }
    }

    /// <summary>
    /// 上位階層(階層1以下)か
    /// </summary>
    public bool IsUpperLevel
    {
      get
      {
        // Levels 0 and 1 both count as upper. Level defaults to 0 until a caller sets it.
        return this.Level <= 1;
      }
    }

    /// <summary>
    /// 室外機階層(階層2)か
    /// </summary>
    public bool IsOutdoorLevel
    {
      get
      {
        return this.Level == 2;
      }
    }

    /// <summary>
    /// 任意のデータ
    /// </summary>
    public object Tag { get; set; }
    #endregion

    #region メソッド
    /// <summary>
    /// 子ノードを追加する。
    /// </summary>
    /// <param name="child">子ノード</param>
    public void AddChild(ToolTreeNodeBase child)
    {
      if (child == null)
      {
        // A null child throws. In AddChildren, the children added before it stay attached.
        throw new ArgumentNullException();
      }
      // Parent is set before adding, because UserTreeNodeTools walks upward through Parent.
      child.Parent = this;
      this.Children.Add(child);
    }

    /// <summary>
    /// 子ノードをまとめて追加する。
    /// </summary>
    /// <param name="children">子ノードリスト</param>
    public void AddChildren(IEnumerable<ToolTreeNodeBase> children)
    {
      foreach (var child in children)
      {
        this.AddChild(child);
      }
    }

    /// <summary>
    /// 名称を返す。
    /// </summary>
    public override string ToString()
    {
      return this.Name;
    }
    #endregion
  }
}
