/*
 * UserTreeNode extends the appliance tree node with data for user-defined figure groups: current
 * and previous keys, catalog and entity ids, a spec list, category codes and an image file name.
 * Its constructors fill SelectionInfo in one of three ways. It can start empty, be copied from an
 * existing selection with DXF paths found by matching Base64 image data in EqData's figure list,
 * or be looked up by group key among a catalog's appliance figures. UserTreeNodeTools walks these
 * trees recursively through Children and Parent, and its foreach loops cast every child to
 * UserTreeNode<T>.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{

  /// <summary>
  /// ユーザーツリーノード
  /// </summary>
  public class UserTreeNode<T> : ApplianceInfoTreeNode where T : class
  {

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">ユーザーツリーノードの名称</param>
    /// <param name="imageSize">機器選択情報の画像サイズ</param>
    /// <note>2021.04.12：引数にimageSizeを追加</note>
    public UserTreeNode(string name, ImageSize imageSize) : base(name, imageSize)
    {
      this.ImageWidth = imageSize.Width;
      this.ImageHeight = imageSize.Height;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">ユーザーツリーノードの名称</param>
    /// <param name="eqData">機器選択データ</param>
    /// <param name="selectionInfo">機器選択情報</param>
    /// <note>2021.04.12：引数にimageSizeを追加</note>
    public UserTreeNode(string name, ImageSize imageSize, EqData eqData, ApplianceSelectionInfo selectionInfo) : base(name, imageSize)
    {
      this.ImageWidth = imageSize.Width;
      this.ImageHeight = imageSize.Height;

      // A fresh ApplianceSelectionInfo is made instead of reusing the one passed in. Only
      // FigureImage is copied; the DXF paths come from the figure lookup below.
      SelectionInfo = new ApplianceSelectionInfo();
      SelectionInfo.FigureImage = selectionInfo.FigureImage;

      // 形状画像リストから画像ファイル名を検索
      var applianceFigureEntity = eqData.FigureEntityContainer.Items.FirstOrDefault(item => item.ImageBase64 == selectionInfo.FigureImageBase64 || item.ImageBase64 == this.SelectionInfo.FigureImageBase64);
      if (applianceFigureEntity == null)
      {
        // With no match, the DXF paths stay unset and the node shows the no-figure image resource.
        this.ImageFileName = "/Resource/Image/NoneFigure_64x.png";
      }
      else
      {
        this.SelectionInfo.DxfFilePathV = applianceFigureEntity.DxfFilePathV;
        this.SelectionInfo.DxfFilePathAC = applianceFigureEntity.DxfFilePathAC;
        this.ImageFileName = applianceFigureEntity.ImageFileName;
      }
    }

    public UserTreeNode(string name, ImageSize imageSize, ApplianceMakerCatalog catalog, string groupKey) : base(name, imageSize)
    {

      this.ImageWidth = imageSize.Width;
      this.ImageHeight = imageSize.Height;

      // If catalog or its Entity is null, or TryItem finds nothing (which the null check below
      // treats as null), the node gets an empty selection and ImageFileName stays null.
      var applianceFigure = catalog?.Entity?.ApplianceFigures.TryItem(groupKey);
      if (applianceFigure == null)
      {
        this.SelectionInfo = new ApplianceSelectionInfo();
      }
      else
      {
        this.SelectionInfo = new ApplianceSelectionInfo() { DxfFilePathV = applianceFigure.GetDxfFilePathV(), DxfFilePathAC = applianceFigure.GetDxfFilePathAC(), FigureImage = applianceFigure.FigureBitmap };
        this.ImageFileName = applianceFigure.ImageFileName;
      }

      // GroupKey is set on both branches; GetUserTreeNode later locates this node by it.
      this.GroupKey = groupKey;

    }

    #endregion

    #region プロパティ
    /// <summary>
    /// カタログのUID
    /// </summary>
    public Guid CatalogUid { get; set; } = Guid.Empty;

    /// <summary>
    /// エンティティのUID
    /// </summary>
    public Guid EntityUid { get; set; } = Guid.Empty;

    /// <summary>
    /// 機器仕様リスト
    /// </summary>
    public List<T> ApplianceSpecs { get; set; } = new List<T>();

    /// <summary>
    /// 機器選択情報のキー
    /// </summary>
    public string GroupKey { get; set; }

    /// <summary>
    /// 一つ前の機器選択情報のキー
    /// </summary>
    /// <note>2021.04.16 新規作成</note>
    public string PreGroupKey { get; set; }

    /// <summary>
    /// 形状画像の画像ファイル名
    /// </summary>
    public string ImageFileName { get; set; }

    /// <summary>
    /// 機器分類コード
    /// </summary>
    public Belnedex.EqDataModel.EqDataConstants.ApplianceCategoryCodes CategoryCode { get; set; }

    /// <summary>
    /// 照明分類コード
    /// </summary>
    /// <note>2021.09.02：新規作成</note>
    public Belnedex.EqDataModel.EqDataConstants.EqCategoryCodes EqCategoryCode { get; set; }

    /// <summary>
    /// 機器容量タイプ
    /// </summary>
    /// <note>2021.10.28：新規作成</note>
    public Belnedex.EqDataModel.EqDataConstants.AcCapacityTypes AcCapacityType { get; set; }

    /// <summary>
    /// 機器室内設置タイプ
    /// </summary>
    /// <note>2021.11.22：新規作成</note>
    public Belnedex.EqDataModel.EqDataConstants.AcIndoorLocationTypes AcIndoorLocationType { get; set; }

    /// <note>2021.04.30 新規作成(ユーザー図形ツリービュー仕様対応)</note>
    public bool IsAddedUserTreeNode { get; set; }

    #endregion
  }

  /// <summary>
  /// ユーザーツリーノードユーティリティ
  /// </summary>
  public class UserTreeNodeTools<T> where T : class
  {
    /// <summary>
    /// 機器選択情報のキーからユーザーツリーノードを取得する。
    /// (機器選択情報マルチキーは2つまで)
    /// </summary>
    /// <param name="userTreeNode">ユーザーツリーノード</param>
    /// <param name="groupKey">機器選択情報のキー</param>
    /// <returns>ユーザーツリーノード</returns>
    /// <note>2021.04.12：新規作成</note>
    public static UserTreeNode<T> GetUserTreeNode(UserTreeNode<T> userTreeNode, string groupKey)
    {
      // Pre-order depth-first search. A node matches on either GroupKey or PreGroupKey, so a node
      // is still found by its previous key. The first match in child order wins, and null means no
      // node in the subtree carries the key.
      if (userTreeNode.GroupKey == groupKey || userTreeNode.PreGroupKey == groupKey)
      {
        return userTreeNode;
      }
      else
      {
        foreach (UserTreeNode<T> child in userTreeNode.Children)
        {
          var result = GetUserTreeNode(child, groupKey);
          if (result != null) return result;
        }
      }
      return null;
    }

    /// <summary>
    /// ユーザーグループ名に付与する終端のインデックス名を含めた表示名を取得する。
    /// </summary>
    /// <param name="userTreeNode">次のユーザーツリーノードを追加したいユーザーツリーノードの管理用コレクションを持つノード</param>
    /// <param name="groupName">グループ名</param>
    /// <returns>ユーザーグループ名</returns>
    /// <note>2021.04.12：新規作成</note>
    public static string GetNewGroupName(UserTreeNode<T> userTreeNode, string groupName)
    {
      // Numbering starts at 2 and moves up past names already taken. Example: for "Group" with
      // children "Group2" and "Group3", the result is "Group4". With only "Group3" present, the
      // gap is filled and "Group2" is returned.
      var number = 2;
      while (userTreeNode.Children.Any(item => item.Name == groupName + number.ToString()))
      {
        number++;
      }
      return groupName + number.ToString();
    }

    /// <summary>
    /// IsExpandedプロパティを親ノードを含め更新する。
    /// </summary>
    /// <param name="userTreeNode">ユーザーツリーノード</param>
    /// <param name="isExpanded">ユーザーグループのIsExpandedプロパティ</param>
    /// <note>2021.04.12：新規作成</note>
    public static void SetIsExpanded(UserTreeNode<T> userTreeNode, bool isExpanded)
    {
      // ユーザーツリーノードのルートノードまでは全量更新処理を継続する。
      if (!userTreeNode.IsUpperLevel)
      {
        // The flag is set here and then on each ancestor in turn. The walk stops at the first node
        // reporting IsUpperLevel, and that node and the ones above it are left unchanged.
        userTreeNode.IsExpanded = isExpanded;
        SetIsExpanded(userTreeNode.Parent as UserTreeNode<T>, isExpanded);
      }
    }

    /// <summary>
    /// 終端のユーザーツリーノードを取得する。
    /// </summary>
    /// <param name="userTreeNode">ユーザーツリーノード</param>
    /// <returns>終端のユーザーツリーノード</returns>
    /// <note>2021.04.13：新規作成</note>
    public static UserTreeNode<T> GetFirstEndUserTreeNode(UserTreeNode<T> userTreeNode)
    {
      // Depth-first: a node with children returns the first non-null result found among its
      // children in order, so the leftmost leaf is found.
      if (userTreeNode.HaveChildren)
      {
        foreach (UserTreeNode<T> child in userTreeNode.Children)
        {
          var tmpNode = GetFirstEndUserTreeNode(child);
          if (tmpNode != null) return tmpNode;
        }
      }
      else
      {
        return userTreeNode;
      }
      return null;
    }

    /// <summary>
    /// 選択したユーザーグループのパスを取得する。
    /// </summary>
    /// <param name="userTreeNode">指定ユーザーツリーノード</param>
    /// <returns>パス</returns>
    /// <note>2021.04.14：追加</note>
    public static List<string> GetGroupNameList(UserTreeNode<T> userTreeNode)
    {
      // The path is built root-first. Recursion climbs until a node's parent reports IsUpperLevel,
      // then names are appended while unwinding. Example: for the chain Top (upper) > A > B > C,
      // calling on C yields [A, B, C].
      var result = new List<string>();
      // ユーザー図形追加ボタンを配置したユーザーグループのパスを作るロジックなので追加ボタンを配置したユーザーグループの親のカラム情報から処理を開始する。
      if (!userTreeNode.Parent.IsUpperLevel)
      {
        result = GetGroupNameList(userTreeNode.Parent as UserTreeNode<T>);
      }
      // ユーザー図形追加ボタンを配置したユーザーグループの名称を処理に加えて返す。
      result.Add(userTreeNode.Name);
      return result;
    }

    /// <summary>
    /// パッケージユーニットの機器選択機器リストのパスを取得する。
    /// </summary>
    /// <param name="userTreeNode">指定パッケージユーザーツリーノード</param>
    /// <returns>パス</returns>
    /// <note>2021.11.19：追加</note>
    public static List<string> GetPackageGroupNameList(UserTreeNode<T> userTreeNode)
    {
      // This uses the same climb, but it stops at the node whose parent reports IsOutdoorLevel.
      // Example: Outdoor > G1 > G2, called on G2, gives [G1, G2].
      var result = new List<string>();
      // パッケージユーニット追加ボタンを配置したパッケージユーザーグループのパスを作るロジックなので追加ボタンを配置したパッケージユーザーグループの親のカラム情報から処理を開始する。
      if (!userTreeNode.Parent.IsOutdoorLevel)
      {
        result = GetPackageGroupNameList(userTreeNode.Parent as UserTreeNode<T>);
      }
      // パッケージユニット追加ボタンを配置したパッケージユーザーグループの名称を処理に加えて返す。
      result.Add(userTreeNode.Name);
      return result;
    }

  }

}
