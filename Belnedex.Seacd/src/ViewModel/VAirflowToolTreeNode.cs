/*
 * Toolbox tree nodes for the ventilation airflow sheet. The base class adds change notification
 * for expansion, selection and the figure image, and it loads a resource image when a file name is
 * given. Subclasses cover folder groups, the flow line, GarariTypes entries, systems and rooms.
 * The last three draw their icons with VAirflowDrawing.GetNodeBitmap and convert the bitmap to an
 * image source. A folder node can never become selected, because the IsSelected setter forces
 * false for it.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.Garari;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;

namespace Belnedex.Seacd.ViewModel
{
  /// <summary>
  /// 換気風量調書：ツールボックスのツリーノード基底クラス
  /// </summary>
  public class VAirflowToolTreeNodeBase : ToolTreeNodeBase, INotifyPropertyChanged
  {
    #region PropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The base constructor reads these when it loads a resource image, so changing them afterwards
    /// does not resize an image that is already loaded.
    /// </summary>
    public int ImageWidth = 16;
    public int ImageHeight = 16;

    /// <summary>
    /// ビュー通知
    /// </summary>
    /// <param name="name">更新したいプロパティ名</param>
    /// <note>2020.09.14 各派生クラスのRasePropertyChangedEventメソッドを削除し、ここにまとめる。</note>
    public virtual bool RaisePropertyChangedEvent(string name)
    {
      // The method returns true only when at least one handler was attached and invoked, and false
      // when there was no subscriber.
      bool bEvent = false;

      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        bEvent = true;
      }

      return bEvent;
    }

    /// <summary>
    /// This forwards to the virtual RaisePropertyChangedEvent, so an override of that method
    /// changes both notification paths.
    /// </summary>
    protected virtual void OnPropertyChanged(string name)
    {
      this.RaisePropertyChangedEvent(name);
    }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="imageSource">画像ファイル名※拡張子も含む</param>
    /// <note>2020.09.14 各コンストラクタに記述していた画像パス取得処理を集約。</note>
    public VAirflowToolTreeNodeBase(string name, string imageSource = "", bool isFolder = false) : base(name)
    {
      this.IsFolder = isFolder;
      // An empty or whitespace imageSource leaves FigureImageSource null. Folder groups pass none,
      // so they have no image.
      if (!String.IsNullOrWhiteSpace(imageSource))
      {
        // Example: "VAirflowLine.png" resolves to the absolute URI of
        // /Resource/Image/VAirflowLine.png and is rendered at the 16 by 16 field size.
        var imageUri = ResourceTools.GetResourceAbsoluteUri($"/Resource/Image/{imageSource}");
        this.SetFigureImageSource(imageUri.ToBitmapImage(this.ImageWidth, this.ImageHeight));
      }
    }
    #endregion

    #region プロパティ
    /// <summary>
    /// ディレクトリ判定(画像、図形を作成しない)
    /// </summary>
    public bool IsFolder { get; set; }

    /// <summary>
    /// ディレクトリ展開
    /// </summary>
    public override bool IsExpanded
    {
      get
      {
        return base.IsExpanded;
      }
      set
      {
        // The event is raised only on a real change, so setting the same value again notifies
        // nobody.
        if (base.IsExpanded != value)
        {
          base.IsExpanded = value;
          this.RaisePropertyChangedEvent("IsExpanded");
        }
      }
    }

    /// <summary>
    /// ディレクトリ選択
    /// </summary>
    public override bool IsSelected
    {
      get
      {
        return base.IsSelected;
      }
      set
      {
        // For a folder, any requested value becomes false, so the folder stays unselected and
        // raises no event when true is set.
        bool newValue = this.IsFolder ? false : value;// ディレクトリ判定(画像、図形を作成しない)
        if (base.IsSelected != newValue)
        {
          base.IsSelected = newValue;
          RaisePropertyChangedEvent("IsSelected");
        }
      }
    }

    /// <summary>
    /// 商品画像
    /// </summary>
    public ImageSource FigureImageSource
    {
      get
      {
        return this.figureImageSource;
      }
    }
    private ImageSource figureImageSource;
    /// <summary>
    /// 画像のセッター
    /// </summary>
    /// <param name="imageSource">画像</param>
    public void SetFigureImageSource(ImageSource imageSource)
    {
      // The field has no public setter, so this method is the only write path. It notifies on
      // every call, even when the same image is passed again.
      this.figureImageSource = imageSource;
      this.RaisePropertyChangedEvent("FigureImageSource");
    }
    #endregion
  }

    /// <summary>
    /// グループ
    /// </summary>
    public class VAirflowGroupTreeNode : VAirflowToolTreeNodeBase
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称</param>
    public VAirflowGroupTreeNode(string name) : base(name, isFolder:true)
    {
    }

  }

  /// <summary>
  /// フロー線
  /// </summary>
  /// <remarks>"/Resource/Image"の"VAirflowLine.png"</remarks>
  public class VAirflowLineTreeNode : VAirflowToolTreeNodeBase
  {
    /// <summary>
    /// The name and image are fixed; the image is loaded through the base constructor's resource
    /// path.
    /// </summary>
    public VAirflowLineTreeNode() : base("フロー線", "VAirflowLine.png")
    {
    }
  }

  /// <summary>
  /// 換気風量調書：通気口
  /// </summary>
  public class VAirflowToolTreeNode : VAirflowToolTreeNodeBase
  {
    #region プロパティ
    /// <summary>
    /// 通気口種別
    /// </summary>
    public GarariTypes GarariType { get; set; }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="garariType">通気口種別</param>
    public VAirflowToolTreeNode(GarariTypes garariType) : base(garariType.DisplayName())
    {
      this.GarariType = garariType;
      // Every GarariTypes node gets the same NodeTypes.換気口 bitmap with false as the second
      // argument. Only the name, taken from DisplayName, differs between them.
      var bitmap = VAirflowDrawing.GetNodeBitmap(VAirflowNode.NodeTypes.換気口, false);
      this.SetFigureImageSource(bitmap.ToBitmapSource());
    }
    #endregion
  }

  /// <summary>
  /// 系統
  /// </summary>
  public class VAirflowUnitTreeNode : VAirflowToolTreeNodeBase
  {
    #region プロパティ
    /// <summary>
    /// ノード種別
    /// </summary>
    public VAirflowNode.NodeTypes NodeType { get; set; }

    /// <summary>
    /// 系統
    /// </summary>
    public VSystem System { get; set; }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="system">系統</param>
    public VAirflowUnitTreeNode(string name, VSystem system) : base(name)
    {
      // The node type is derived from system.AppType, and it selects the bitmap drawn below.
      this.NodeType = VAirflowNode.ConvertNodeType(system.AppType);
      this.System = system;
      var bitmap = VAirflowDrawing.GetNodeBitmap(this.NodeType, false);
      this.SetFigureImageSource(bitmap.ToBitmapSource());
    }
    #endregion
  }

  /// <summary>
  /// 換気風量調書：室
  /// </summary>
  public class VAirflowRoomTreeNode : VAirflowToolTreeNodeBase
  {
    #region プロパティ
    /// <summary>
    /// 室
    /// </summary>
    public Room Room { get; set; }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="room">室</param>
    public VAirflowRoomTreeNode(string name, Room room) : base(name)
    {
      this.Room = room;
      // The room icon varies with Room.IsAirCondition, so room must be non-null when the node is
      // constructed.
      var bitmap = VAirflowDrawing.GetNodeBitmap(VAirflowNode.NodeTypes.室, this.Room.IsAirCondition);
      this.SetFigureImageSource(bitmap.ToBitmapSource());
    }
    #endregion
  }
}
