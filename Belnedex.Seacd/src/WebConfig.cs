/*
 * Holds update, server, information and equipment-data locations read from an XML settings file,
 * and keeps a working copy of that file current. UpdateContant fills every property through
 * GetValue, which reads the text of a child element under a named section of the root and falls
 * back to an empty string. LoadAndUpdateFile chooses between the setup copy and the working copy
 * by comparing their DataVersion values, and copies the setup file over the working one when
 * needed. It then tries to download XML from the primary or secondary update location and saves it
 * over the working copy if that version compares as newer. Exceptions are caught both in loading
 * and in the update path, so callers get a filled object, one with null or empty values, or null.
 */
namespace Belnedex.Seacd
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Web設定情報クラス
    /// </summary>
    /// <remarks>
    /// アプリケーション起動時に常に取得したいものは、DataInformation以外に記する
    /// </remarks>
    public class WebConfig
    {
        /// <summary>
        /// 設定ファイル名
        /// </summary>
        public const string ConfigFileName = "WebConfig.xml";

        /// <summary>
        /// キャッシュセットアップ用ディレクトリ名
        /// </summary>
        public const string DefaultConfigDirName = "DefaultConfig";

        /// <summary>
        /// 既定のコンストラクタ
        /// </summary>
        public WebConfig()
        {
        }

        /// <summary>
        /// （DataInformation）
        /// データバージョンを取得します。
        /// </summary>
        public string DataVersion
        {
            // Compared with FileUpdaterBase.CompareDateTime to choose between copies. It is empty
            // when the element is missing from a loaded document.
            get;
            set;
        }

        /// <summary>
        /// （UpdateConfig）
        /// プライマリアップデート構成ファイルを取得します。
        /// </summary>
        public string PrimaryUpdateFile
        {
            // Passed to FileUpdaterBase.DownloadText together with SecondaryUpdateFile when
            // looking for a newer configuration.
            get;
            set;
        }

        /// <summary>
        /// （UpdateConfig）
        /// セカンダリアップデート構成ファイルを取得します。
        /// </summary>
        public string SecondaryUpdateFile
        {
            get;
            set;
        }

        /// <summary>
        /// （ServerConfig）
        /// ライセンスサーバーのディレクトリを取得します。
        /// </summary>
        public string LicenseServerDir
        {
            get;
            set;
        }

        /// <summary>
        /// （ServerConfig）
        /// インフォメーション　プライマリファイルの URL を取得します。
        /// </summary>
        public string PrimaryInformationFile
        {
            get;
            set;
        }

        /// <summary>
        /// （ServerConfig）
        /// インフォメーション　セカンダリファイルの URL を取得します。
        /// </summary>
        public string SecondaryInformationFile
        {
            get;
            set;
        }

        /// <summary>
        /// （UpdateInfo）
        /// アップデートファイルの URL を取得します。
        /// </summary>
        public string UpdateInfoFileUrl
        {
            get;
            set;
        }

        /// <summary>
        /// （UpdateInfo）
        /// DOTU配布版　年月日付き　圧縮ファイルのURLフォーマットを取得します。
        /// </summary>
        public string UpdateHistoryUrlFormat
        {
            get;
            set;
        }

        /// <summary>
        /// （EqDataInfo）
        /// 機器システムデータ配布元 URL を取得します。
        /// </summary>
        public string EqDataReleaseUrl
        {
            get;
            set;
        }

        /// <summary>
        /// （EqDataInfo）
        /// 機器システムデータ配布情報ファイルの URL を取得します。
        /// </summary>
        public string EqDataReleaseInfosFileUrl
        {
            get;
            set;
        }

        /// <summary>
        /// （EqDataInfo）
        /// リリースノートの URL を取得します。
        /// </summary>
        public string EqDataReleaseNoteUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Xml値から、コンテンツを作成する。
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント情報</param>
        public void UpdateContant(XmlDocument xmlDoc)
        {
            // Every property is overwritten, so a section or element missing from the document
            // resets that value to an empty string instead of keeping the earlier one.
            this.DataVersion = GetValue(xmlDoc, "DataInformation", "Version", string.Empty);
            this.PrimaryUpdateFile = GetValue(xmlDoc, "UpdateConfig", "PrimaryUpdateFile", string.Empty);
            this.SecondaryUpdateFile = GetValue(xmlDoc, "UpdateConfig", "SecondaryUpdateFile", string.Empty);
            this.LicenseServerDir = GetValue(xmlDoc, "ServerConfig", "LicenseServerDir", string.Empty);
            this.PrimaryInformationFile = GetValue(xmlDoc, "ServerConfig", "PrimaryInformationFile", string.Empty);
            this.SecondaryInformationFile = GetValue(xmlDoc, "ServerConfig", "SecondaryInformationFile", string.Empty);
            this.UpdateInfoFileUrl = GetValue(xmlDoc, "UpdateInfo", "UpdateInfoFileUrl", string.Empty);
            this.UpdateHistoryUrlFormat= GetValue(xmlDoc, "UpdateInfo", "UpdateHistoryUrlFormat", string.Empty);
            this.EqDataReleaseUrl = GetValue(xmlDoc, "EqDataInfo", "ReleaseUrl", string.Empty);
            this.EqDataReleaseInfosFileUrl = GetValue(xmlDoc, "EqDataInfo", "ReleaseInfosFileUrl", string.Empty);
            this.EqDataReleaseNoteUrl = GetValue(xmlDoc, "EqDataInfo", "ReleaseNoteUrl", string.Empty);
        }

        /// <summary>
        /// ファイルよりロードして、クィック保存ファイルを更新する。
        /// </summary>
        /// <param name="setupFilePath">セットアップファイル</param>
        /// <param name="accessFilePath">使用中の設定ファイル</param>
        /// <returns>使用中の設定ライブラリ</returns>
        public static WebConfig LoadAndUpdateFile(string setupFilePath, string accessFilePath)
        {
            WebConfig result = null;

            try
            {
                // Set when the setup file must be copied over the working file: either no working
                // file exists, or the setup version compares as newer.
                bool isUpdateMakeup = false;

                // 使用中の設定ファイルについて

                if (!File.Exists(accessFilePath))
                {
                    // 今まで使っていたライブラリがない場合

                    isUpdateMakeup = true;
                }
                else
                {
                    // ファイルよりロード

                    WebConfig setupWebConfig = LoadFile(setupFilePath);
                    // LoadFile does not let exceptions out. An unreadable file gives an object
                    // with null values, and that object still takes part in the version
                    // comparison.
                    WebConfig accessWebConfig = LoadFile(accessFilePath);

                    // A negative result picks the setup copy. Any other result, including equal
                    // versions, keeps the working copy.
                    if (FileUpdaterBase.CompareDateTime(setupWebConfig.DataVersion, accessWebConfig.DataVersion) < 0)
                    {
                        // セットアップファイルのバージョンが新しい場合

                        isUpdateMakeup = true;
                        // In the path with no working file, result stays null here until the
                        // copied file is loaded below.
                        result = setupWebConfig;
                    }
                    else
                    {
                        result = accessWebConfig;
                    }
                }

                if (isUpdateMakeup)
                {
                    string accessDir = Path.GetDirectoryName(accessFilePath);
                    if (!Directory.Exists(accessDir))
                    {
                        Directory.CreateDirectory(accessDir);
                    }

                    // Overwrite is allowed, so an existing working file is replaced with the setup
                    // file.
                    System.IO.File.Copy(setupFilePath, accessFilePath, true);
                }

                if (result == null)
                {
                    // Reached only when no working file existed. It loads the setup file that was
                    // just copied.
                    result = LoadFile(accessFilePath);
                }

                // ダウンロードにより、バージョンを取得する。

                string resultText = FileUpdaterBase.DownloadText(result.PrimaryUpdateFile, result.SecondaryUpdateFile, null);
                // Null or empty text means nothing was downloaded, and the loaded result is
                // returned unchanged.
                if (!string.IsNullOrEmpty(resultText))
                {
                    WebConfig newWebConfig = new WebConfig();

                    XmlDocument doc = new XmlDocument();
                    // Malformed downloaded XML throws here and falls into the outer catch, which
                    // still returns the result loaded before.
                    doc.LoadXml(resultText);
                    newWebConfig.UpdateContant(doc);

                    // ダウンロードして使っている種類とデータのバージョンの方が新しい場合に、置き換える
                    if (FileUpdaterBase.CompareDateTime(newWebConfig.DataVersion, result.DataVersion) < 0)
                    {
                        // 使用中の設定ファイル

                        doc.Save(accessFilePath);

                        // 使用中の設定ファイルライブラリ

                        result = newWebConfig;
                    }

                }
            }
            catch
            {
            }

            // Null only if an exception occurred before result was assigned, for example when
            // copying the setup file fails and no working file existed.
            return result;
        }

        /// <summary>
        /// ファイルよりロード
        /// </summary>
        /// <param name="filePath">ファイル位置</param>
        /// <returns>Web設定ライブラリ</returns>
        private static WebConfig LoadFile(string filePath)
        {
            WebConfig result = new WebConfig();

            try
            {
                XmlDocument doc = new XmlDocument();
                // Any load or parse failure is caught before UpdateContant runs, which leaves
                // every property null rather than empty.
                doc.Load(filePath);

                result.UpdateContant(doc);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// XmlDocument値取得
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント構造</param>
        /// <param name="parentKeyName">親キー</param>
        /// <param name="dataKeyName">データキー</param>
        /// <param name="defaultData">既定のデータ</param>
        /// <returns>結果</returns>
        public static string GetValue(XmlDocument xmlDoc, string parentKeyName, string dataKeyName, string defaultData)
        {
            string result = defaultData;

            // A null document, or one with no root element, returns defaultData.
            if (xmlDoc != null && xmlDoc.DocumentElement != null)
            {
                bool isLoop = false;

                // Only direct children of the root are searched, and within a matching section
                // only its direct children. For example, root/UpdateConfig/PrimaryUpdateFile
                // returns that element's InnerText, which includes the text of any nested
                // elements.
                foreach (object objNode in xmlDoc.DocumentElement.ChildNodes)
                {
                    XmlElement parentChildElement = objNode as XmlElement;

                    // Names are compared case-sensitively. If several sections share the name, a
                    // later one is searched only when an earlier one lacks the key.
                    if (parentChildElement != null && parentChildElement.Name == parentKeyName)
                    {
                        foreach (object objitem in parentChildElement.ChildNodes)
                        {
                            XmlElement childElement = objitem as XmlElement;

                            if (childElement != null && childElement.Name == dataKeyName)
                            {
                                result = childElement.InnerText;
                                isLoop = true;
                                break;
                            }
                        }

                        // isLoop ends the outer loop as soon as the inner loop has found the key,
                        // so the first match wins.
                        if (isLoop)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
