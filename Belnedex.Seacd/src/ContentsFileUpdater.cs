/*
 * Keeps a per-user copy of the documents bundled with the program and brings it up to date. Update
 * first copies the bundled folder into the per-user folder, or, if that folder already exists,
 * compares the bundled deploy date with the per-user marker file. It then reads a remote file list
 * whose first line is a date, downloads the listed files when that date is later than the
 * marker's, and writes the new date into the marker. Overwrite repeats only the local step, but
 * when the bundled date is later it copies every bundled file again. The marker file's text is the
 * state shared between both methods and between runs. Both reset the inherited Cancel flag, and
 * only Update's download loop reads it.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Belnedex.Seacd
{
    /// <summary>
    /// Copies the bundled documents into the per-user folder, then fetches newer documents from a
    /// file list online.
    /// </summary>
    public class ContentsFileUpdater : FileUpdaterBase
    {
        /// <summary>
        /// Relative to Application.StartupPath, while StartupPathDocuments is relative to
        /// LocalApplicationDataFolderPath; together they give the source and target folders.
        /// </summary>
        public string StartupPathDefaultDocs { get; }
        public string StartupPathDocuments { get; }
        public string LocalApplicationDataFolderPath { get; }
        /// <summary>
        /// The marker's name in the bundled folder; DefaultDeployDocsTxtFileName is the name it
        /// gets in the per-user folder.
        /// </summary>
        public string DefaultDeployTxtFileName { get; }
        public string DefaultDeployDocsTxtFileName { get; }


        /// <summary>
        /// Only read when the bundled date is newer in Update; if it is null there, Path.Combine
        /// throws after the marker was already copied, and the catch ends the local step.
        /// </summary>
        public string DefaultUpdateHtmlFileName { get; set; }

        /// <summary>
        /// If this is null, CombineUrl throws on EndsWith, the catch skips the whole online step,
        /// and Update returns false.
        /// </summary>
        public string DefaultUpdaterOtherUrl { get; set; }
        public string DefaultUpdaterOtherFileListFileName { get; set; }

        /// <summary>
        /// Only the five fixed values are set here; the URL, list name and HTML name stay null
        /// until assigned.
        /// </summary>
        public ContentsFileUpdater( string startupPathDefaultDocs, string startupPathDocuments, string localApplicationDataFolderPath, string defaultDeployTxtFileName, string defaultDeployDocsTxtFileName )
        {
            this.StartupPathDefaultDocs = startupPathDefaultDocs;
            this.StartupPathDocuments = startupPathDocuments;
            this.LocalApplicationDataFolderPath = localApplicationDataFolderPath;
            this.DefaultDeployTxtFileName = defaultDeployTxtFileName;
            this.DefaultDeployDocsTxtFileName = defaultDeployDocsTxtFileName;
        }

        /// <summary>
        /// Returns true only when the online list carried a newer date and it was written to the
        /// local marker file.
        /// </summary>
        public bool Update()
        {
            bool isNew = false;

            string docsRecentTxtPath = "";

            // ドキュメントフォルダ更新処理
            this.Cancel = false;
            string fromDocsDirPath = Path.Combine( Application.StartupPath, this.StartupPathDefaultDocs );
            string toDocsDirPath = Path.Combine( this.LocalApplicationDataFolderPath, this.StartupPathDocuments );
            // Any error in the local step is swallowed, and the online step still runs.
            try
            {
                // ドキュメントフォルダが無かったら
                if ( !Directory.Exists( toDocsDirPath ) )
                {
                    // ドキュメントフォルダを作成する
                    Directory.CreateDirectory( toDocsDirPath );

                    // On the first run every bundled file is copied flat into one folder. Files
                    // with the same name in different subfolders overwrite each other, and the
                    // last copied wins.
                    string[] files = Directory.GetFiles( fromDocsDirPath, "*", SearchOption.AllDirectories );
                    foreach ( string fileFromPath in files )
                    {
                        string fileFromFullPath = fileFromPath;
                        string fileFromName = Path.GetFileName( fileFromPath );
                        // The deploy marker is stored under a different name, so that the marker
                        // records the date of the installed documents.
                        if ( fileFromName == this.DefaultDeployTxtFileName )
                        {
                            fileFromName = this.DefaultDeployDocsTxtFileName;
                        }
                        string toPath = Path.Combine( toDocsDirPath, fileFromName );
                        File.Copy( fileFromFullPath, toPath, true );
                    }
                }
                else
                {
                    string deployTxtFromDocsPath = Path.Combine( fromDocsDirPath, this.DefaultDeployTxtFileName );
                    // Reassigned before the online step, so that step does not depend on this
                    // branch.
                    docsRecentTxtPath = Path.Combine( toDocsDirPath, this.DefaultDeployDocsTxtFileName );

                    // ドキュメントフォルダ最新情報テキストファイルが存在したら最新情報テキストファイル内容比較し
                    if ( File.Exists( docsRecentTxtPath ) )
                    {
                        // DownloadText is used on local paths here as well; an unreadable file
                        // gives an empty string.
                        string newDate = FileUpdaterBase.DownloadText( deployTxtFromDocsPath, null );

                        // A missing marker reads as "", which fails to parse; CompareDateTime then
                        // gives -1, so the marker and HTML are copied.
                        string oldDate = FileUpdaterBase.DownloadText( docsRecentTxtPath, null );

                        // 内容が新しかったら
                        if ( FileUpdaterBase.CompareDateTime( newDate, oldDate ) < 0 )
                        {
                            // ドキュメントフォルダ最新情報テキストファイルをコピーすし
                            File.Copy( deployTxtFromDocsPath, docsRecentTxtPath, true );

                            // USBと同じHTMLファイルを作る
                            deployTxtFromDocsPath = Path.Combine( fromDocsDirPath, this.DefaultUpdateHtmlFileName );
                            // Only the marker and this HTML file are refreshed here; the other
                            // documents are copied only by Overwrite or on the first run.
                            string updateHtmlFileDocPath = Path.Combine( toDocsDirPath, this.DefaultUpdateHtmlFileName );
                            File.Copy( deployTxtFromDocsPath, updateHtmlFileDocPath, true );
                        }
                    }
                }
            }
            catch
            {
            }

            // ネットから最新情報を読んで入れておく
            try
            {
                //-------------

                docsRecentTxtPath = Path.Combine( toDocsDirPath, this.DefaultDeployDocsTxtFileName );

                // Joined with each list entry by CombineUrl, so the entries are paths relative to
                // this URL.
                string url = this.DefaultUpdaterOtherUrl;

                // 現時点での最終更新日時を読み込んでおき
                string oldDate = FileUpdaterBase.DownloadText( docsRecentTxtPath, null );
                // Empty means the date line has not been read yet; the first non-empty line
                // becomes the date.
                string newTopDate = "";

                // ネットの最終更新日時を読み込む
                string downloadText = FileUpdaterBase.DownloadText( FileUpdaterBase.CombineUrl( url, this.DefaultUpdaterOtherFileListFileName ), null );
                // Line 1 is the list's date; every later line is a file name relative to the URL.
                string[] lines = downloadText.Split( new string[] { System.Environment.NewLine }, StringSplitOptions.None );
                // Trace for a list "D\r\nA.pdf\r\n" whose date D is later than the marker: D is
                // the date, A.pdf is downloaded, and the trailing "" maps to the folder itself,
                // which IsPathInDirectory rejects.
                int fileIndex = 0;
                // If the download failed, the text is "", Split gives one empty line, no date is
                // found, and isNew stays false.
                foreach ( string line in lines )
                {
                    if ( newTopDate.Length == 0 )
                    {
                        newTopDate = line;
                        // 現時点での最終更新日時と同じか古いかなら一度処理を抜ける
                        if ( FileUpdaterBase.CompareDateTime( newTopDate, oldDate ) >= 0 )
                        {
                            // The date is equal or older, so no entry is downloaded and the marker
                            // is left as it is.
                            break;
                        }
                    }
                    else
                    {

                        string downUrl = FileUpdaterBase.CombineUrl( url, line );
                        // Entries with a subfolder need that folder to exist already; otherwise
                        // the file cannot be created and DownloadFile returns false.
                        string downFilePath = Path.Combine( toDocsDirPath, line );
                        fileIndex++;
                        // Skips list entries such as "..\x" that would resolve outside the
                        // documents folder.
                        if ( IsPathInDirectory( toDocsDirPath, downFilePath ) )
                        {
                            // A false result does not stop the loop; the next entry is still
                            // tried.
                            FileUpdaterBase.DownloadFile( downUrl, downFilePath );
                        }
                    }

                    // 処理中止要求があったら一度処理を抜ける
                    if ( this.Cancel )
                    {
                        // A cancelled run leaves the old marker date, so the next Update fetches
                        // the list again.
                        break;
                    }
                }

                // The comparison is repeated because the loop also ends after a break on an older
                // date or after the last entry.
                if ( newTopDate.Length > 0 && !this.Cancel && FileUpdaterBase.CompareDateTime( newTopDate, oldDate ) < 0 )
                {
                    // ドキュメントフォルダ最新情報テキストファイルを編集する
                    using ( StreamWriter sw = new StreamWriter( docsRecentTxtPath, false ) )
                    {
                        // Only the date is written, so the next run compares against it.
                        sw.Write( newTopDate );
                    }
                    isNew = true;
                }
                //-------------
            }
            catch
            {
            }

            return isNew;
        }

        /// <summary>
        /// True only when path resolves strictly inside dirPath; GetFullPath resolves "..", so
        /// "Docs\..\x" is outside.
        /// </summary>
        private static bool IsPathInDirectory( string dirPath, string path )
        {
            try
            {
                // The trailing separator stops a sibling folder from matching. For example,
                // "C:\Docs" becomes "C:\Docs\", so "C:\Docs2\a" is rejected.
                string dirFullPath = Path.GetFullPath( dirPath ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath( path );
                // Ignores case because Windows paths match without regard to case.
                return fullPath.StartsWith( dirFullPath, StringComparison.OrdinalIgnoreCase );
            }
            catch
            {
                // A path that GetFullPath rejects, such as one with invalid characters, counts as
                // outside, so its entry is skipped.
                return false;
            }
        }



        /// <summary>
        /// Like Update's first step, but it refreshes the whole folder when the bundled deploy date
        /// is newer, and it does no online step.
        /// </summary>
        public bool Overwrite()
        {
            bool isNew = false;

            // ドキュメントフォルダ更新処理
            this.Cancel = false;
            string fromDocsDirPath = Path.Combine( Application.StartupPath, this.StartupPathDefaultDocs );
            string toDocsDirPath = Path.Combine( this.LocalApplicationDataFolderPath, this.StartupPathDocuments );
            try
            {
                // ドキュメントフォルダが無かったら
                if ( !Directory.Exists( toDocsDirPath ) )
                {
                    // ドキュメントフォルダを作成する
                    Directory.CreateDirectory( toDocsDirPath );

                    string[] files = Directory.GetFiles( fromDocsDirPath, "*", SearchOption.AllDirectories );
                    foreach ( string fileFromPath in files )
                    {
                        string fileFromFullPath = fileFromPath;
                        string fileFromName = Path.GetFileName( fileFromPath );
                        if ( fileFromName == this.DefaultDeployTxtFileName )
                        {
                            fileFromName = this.DefaultDeployDocsTxtFileName;
                        }
                        string toPath = Path.Combine( toDocsDirPath, fileFromName );
                        File.Copy( fileFromFullPath, toPath, true );
                    }
                }
                else
                {
                    // Listed once and reused both to find the marker and to copy all files.
                    string[] fromFiles = Directory.GetFiles( fromDocsDirPath, "*", SearchOption.AllDirectories );

                    // ドキュメントフォルダ最新情報テキストファイルが存在したら最新情報テキストファイル内容比較し
                    string fromDeployTxt = "";
                    foreach ( string fileFromPath in fromFiles )
                    {
                        string fileFromName = Path.GetFileName( fileFromPath );
                        if ( fileFromName == this.DefaultDeployTxtFileName )
                        {
                            fromDeployTxt = FileUpdaterBase.DownloadText( fileFromPath, null );
                            // Only the first file with the marker name is read, in the order
                            // GetFiles returns.
                            break;
                        }
                    }
                    // An empty string means no bundled marker was found, or it was empty, so
                    // nothing is overwritten.
                    if ( fromDeployTxt.Length > 0 )
                    {
                        string docsRecentTxtPath = Path.Combine( toDocsDirPath, this.DefaultDeployDocsTxtFileName );

                        // A missing per-user marker reads as "", which makes CompareDateTime
                        // return -1 and forces the full copy.
                        string oldDate = FileUpdaterBase.DownloadText( docsRecentTxtPath, null );

                        // インストール文書フォルダの内容が新しかったら文書フォルダはインストールの値になる
                        if ( FileUpdaterBase.CompareDateTime( fromDeployTxt, oldDate ) < 0 )
                        {
                            // The copy is flat as on the first run, and the marker is copied under
                            // its per-user name, so afterwards the per-user date equals the
                            // bundled date.
                            foreach ( string fileFromPath in fromFiles )
                            {
                                string fileFromFullPath = fileFromPath;
                                string fileFromName = Path.GetFileName( fileFromPath );
                                if ( fileFromName == this.DefaultDeployTxtFileName )
                                {
                                    fileFromName = this.DefaultDeployDocsTxtFileName;
                                }
                                string toPath = Path.Combine( toDocsDirPath, fileFromName );
                                File.Copy( fileFromFullPath, toPath, true );
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return isNew;
        }
    }
}
