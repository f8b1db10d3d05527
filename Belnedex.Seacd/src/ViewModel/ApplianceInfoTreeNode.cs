/*
 * Builds a display tree from a flat list of ApplianceGroup records, where each record has one
 * group name per level. CreateApplianceGroupNodeList buckets the records by their name at the
 * current level index. A bucket becomes a group node and recurses to the next index when several
 * records share the name or a non-blank name follows at the next level; otherwise it becomes a
 * leaf ApplianceInfoTreeNode whose SelectionInfo is built from the catalog and the record's key.
 * Each leaf keeps an image width and height that FigureImageSource hands to SelectionInfo.
 * GetSimplifiedTreeNodeList then skips down chains of lone nodes.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Belnedex.Seacd.ViewModel
{
  /// <summary>
  /// 機器グループツリーノード
  /// </summary>
  /// <note>2021.04.12：新規作成</note>
  public class ApplianceGroupTreeNode : TreeNodeBase
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ApplianceGroupTreeNode(string name) : base(name)
    {
    }
  }

  /// <summary>
  /// 機器情報ツリーノード
  /// </summary>
  /// <note>2021.04.09：新規作成</note>
  /// <note>2021.11.03：選択機器形状画像のサイズを取得する機能を追加</note>
  public class ApplianceInfoTreeNode : TreeNodeBase
  {
    /// <summary>
    /// 選択機器形状画像のサイズ
    /// </summary>
    public struct ImageSize
    {
      /// <summary>
      /// Width and height are stored as given, with no range check, and reach GetFigureImageSource
      /// unchanged through the node's ImageWidth and ImageHeight.
      /// </summary>
      public ImageSize(double width, double height)
      {
        Width = width;
        Height = height;
      }

      /// <summary>
      /// 選択機器形状画像の幅
      /// </summary>
      public double Width { get; private set; }

      /// <summary>
      /// 選択機器形状画像の高さ
      /// </summary>
      public double Height { get; private set; }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ApplianceInfoTreeNode(string name, ImageSize imageSize) : base(name)
    {
      // Field initializers run before this body, so these assignments replace the 16.0 defaults
      // with the caller's size.
      this.ImageWidth = imageSize.Width;
      this.ImageHeight = imageSize.Height;
    }

    /// <summary>
    /// 機器選択情報
    /// </summary>
    public ApplianceSelectionInfo SelectionInfo { get; set; }

    /// <summary>
    /// 機器形状画像
    /// </summary>
    public ImageSource FigureImageSource
    {
      get
      {
        // SelectionInfo must be assigned before this getter is read; CreateApplianceGroupNodeList
        // sets it in the object initializer right after construction.
        return this.SelectionInfo.GetFigureImageSource(ImageWidth, ImageHeight);
      }
    }
    /// <summary>
    /// Default 16 by 16 size, used only until a constructor assigns the ImageSize values.
    /// </summary>
    public double ImageWidth = 16.0;
    public double ImageHeight = 16.0;

    /// <summary>
    /// 機器グループ情報ツリーノードリストを作成する。
    /// </summary>
    /// <param name="catalog">機器メーカーカタログ</param>
    /// <param name="applianceGroupList">機器グループ情報リスト</param>
    /// <param name="groupNameIndex">機器グループの列番号</param>
    /// <param name="imageSize">選択機器形状画像のサイズ</param>
    /// <returns>機器情報ツリーノードリスト</returns>
    /// <note>2021.04.09 新規作成(機器情報ツリーノードの作成処理を変更)</note>
    /// <note>2021.11.03 引数にimageSizeを追加し、メソッド内で利用するよう変更</note>
    public static IList<TreeNodeBase> CreateApplianceGroupNodeList(ApplianceMakerCatalog catalog, IEnumerable<ApplianceGroup> applianceGroupList, int groupNameIndex, ImageSize imageSize)
    {
      IList<TreeNodeBase> applianceInfoTreeNodeList = null;
      // The level count comes from the first record alone, so every record is expected to have a
      // GroupNames array of the same length.
      var groupNameCount = applianceGroupList.FirstOrDefault().GroupNames.Length;
      // Recursion ends here: once the index reaches the level count, the method returns null, and
      // the caller then adds no children.
      if (groupNameIndex < groupNameCount)
      {
        applianceInfoTreeNodeList = new List<TreeNodeBase>();
        // GroupBy keeps the order in which each name first appears, so sibling nodes follow the
        // input order.
        var groupListByName = applianceGroupList.GroupBy(group => group.GroupNames[groupNameIndex]);
        foreach (var groupListSameName in groupListByName)
        {
          // A blank name at this level drops the whole bucket, together with everything beneath
          // it.
          if (!string.IsNullOrWhiteSpace(groupListSameName.Key))
          {
            var firstGroup = groupListSameName.FirstOrDefault();
            TreeNodeBase applianceInfoTreeNode = null;
            // The next-level name is read from the first record only, and it is null at the last
            // level.
            var nextGroupName = (groupNameIndex + 1) < groupNameCount ? firstGroup.GroupNames[groupNameIndex + 1] : null;
            // Example: records [A, X] and [A, Y] at index 0 form bucket A with two members, giving
            // group node A with leaves X and Y from index 1. A single record [B, ""] has a blank
            // next name, so it becomes leaf B directly.
            if (groupListSameName.Count() > 1 || !string.IsNullOrWhiteSpace(nextGroupName))
            {
              applianceInfoTreeNode = new ApplianceGroupTreeNode(groupListSameName.Key);
              var children = CreateApplianceGroupNodeList(catalog, groupListSameName, groupNameIndex + 1, imageSize);
              if (children != null)
              {
                applianceInfoTreeNode.AddChildren(children);
              }
            }
            else
            {
              // The bucket has exactly one record here, so its Key identifies the selection to
              // build.
              var selectionInfo = ApplianceSelectionInfo.CreateItem(catalog, firstGroup.Key);
              applianceInfoTreeNode = new ApplianceInfoTreeNode(groupListSameName.Key, imageSize) { SelectionInfo = selectionInfo };
            }
            if (applianceInfoTreeNode != null)
            {
              applianceInfoTreeNodeList.Add(applianceInfoTreeNode);
            }
          }
        }
      }
      return applianceInfoTreeNodeList;
    }

    /// <summary>
    /// 簡製化した機器情報ツリーノードリストを取得する。
    /// (1)機器情報ツリーノードリストのツリーノードが１つでなければ処理を終了する。
    /// (2)子供を持たない場合、処理を終了する。
    /// (3)子供のリストで(1)～(2)を繰り返す。
    /// </summary>
    /// <param name="applianceTreeNodeList">機器情報ツリーノードリスト</param>
    /// <returns>機器情報ツリーノードリスト</returns>
    /// <note>2021.04.29：新規作成</note>
    public static IList<TreeNodeBase> GetSimplifiedTreeNodeList(IList<TreeNodeBase> applianceTreeNodeList)
    {
      var tmpList = applianceTreeNodeList;
      // Example: given [Root], where Root has the single child Sub and Sub has children [P, Q],
      // the loop returns [P, Q]. A lone childless node is returned in its own list, and an empty
      // list is returned as is.
      while (tmpList.Count == 1)
      {
        var node = tmpList.FirstOrDefault();
        if (!node.HaveChildren) break;
        tmpList = node.Children;
      }
      return tmpList;
    }
  }
}
