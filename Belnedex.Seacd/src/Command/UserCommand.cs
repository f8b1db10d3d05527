namespace Belnedex.Seacd.Command {
  /// <summary>
  /// ユーザーコマンド群。
  /// </summary>
  public static class UserCommand {
    /// <summary>
    /// 名前の変更。
    /// </summary>
    public static System.Windows.Input.ICommand Rename { get; } = new System.Windows.Input.RoutedCommand("Rename", typeof(UserCommand));

    /// <summary>
    /// 追加。
    /// </summary>
    public static System.Windows.Input.ICommand Add { get; } = new System.Windows.Input.RoutedCommand("Add", typeof(UserCommand));

    /// <summary>
    /// 削除。
    /// </summary>
    public static System.Windows.Input.ICommand Delete { get; } = new System.Windows.Input.RoutedCommand("Delete", typeof(UserCommand));

    /// <summary>
    /// レベルに出力された階を削除。
    /// </summary>
    public static System.Windows.Input.ICommand LevelDelete { get; } = new System.Windows.Input.RoutedCommand("LevelDelete", typeof(UserCommand));

    /// <summary>
    /// 上へ移動。
    /// </summary>
    public static System.Windows.Input.ICommand MoveUp { get; } = new System.Windows.Input.RoutedCommand("MoveUp", typeof(UserCommand));

    /// <summary>
    /// 下へ移動。
    /// </summary>
    public static System.Windows.Input.ICommand MoveDown { get; } = new System.Windows.Input.RoutedCommand("MoveDown", typeof(UserCommand));

    /// <summary>
    /// 画像切替。
    /// </summary>
    public static System.Windows.Input.ICommand ChangeImage { get; } = new System.Windows.Input.RoutedCommand("ChangeImage", typeof(UserCommand));
  }
}
