/// <summary>
/// ミューテックスを定義します
/// </summary>
public static class MutexLockConstants
{
  /// <summary>
  /// アプリケーションの共通部分を定義します
  /// </summary>
  public const string AppHeaderName = "Belnedex.Seacd.2.";

  /// <summary>
  /// 最終プロセスの有無
  /// </summary>
  public const string LastProcessCheckName = AppHeaderName + "LastProcess";

  /// <summary>
  /// アプリケーション コンフィグファイルの共通部分を定義します
  /// </summary>
  public const string ConfigFileHeaderName = AppHeaderName + "Config.";

  /// <summary>
  /// All lock names share AppHeaderName, so they only meet other processes using the same prefix.
  /// </summary>
  public const string WebConfigFileHeaderName = AppHeaderName + "WebConfig.";

  /// <summary>
  /// タイムアウトを10秒に設定します
  /// </summary>
  public const int Timeout10 = 10000;
}
