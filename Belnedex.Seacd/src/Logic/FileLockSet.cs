/*
 * Guards a work file by creating a .lock file beside it and keeping that file open with read-only
 * sharing, so a second Lock on the same path fails while the first holds it. Lock returns null on
 * any failure, and Unlock closes the stream and then deletes the lock file.
 */
using System.IO;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// ファイルとそのロックファイルを保持するためのクラス
    /// </summary>
    public class FileLockSet
    {
   
        /// <summary>
        /// ロックファイルのFileStream
        /// </summary>
        private FileStream FileStream { get; set; } = null;

        /// <summary>
        /// 作業するファイルのパス
        /// </summary>
        public string SourceFilePath { get; private set; } = null;

        /// <summary>
        /// ロックファイルのパス
        /// </summary>
        public string LockFilePath { get; private set; } = null;

        /// <summary>
        /// アンロック処理
        /// </summary>
        public void Unlock()
        {
            if (FileStream != null)
            {
                try
                {
                    FileStream.Close();
                    FileStream = null;

                    // The stream is closed first because the open handle does not share delete
                    // access; a failed delete is swallowed, which leaves the lock file on disk
                    // while the object counts as unlocked.
                    File.Delete(LockFilePath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ロックをかける
        /// </summary>
        /// <param name="sourceFilePath">作業するファイルのパス</param>
        /// <returns>FileLockSet。ロックできなかったときは null</returns>
        public static FileLockSet Lock(string sourceFilePath)
        {
            FileLockSet fileLockSet = null;

            // For C:\work\plan.xml the lock file is C:\work\plan.lock, so files that differ only
            // in extension share one lock.
            string lockFilePath = Path.Combine(Path.GetDirectoryName(sourceFilePath), Path.GetFileNameWithoutExtension(sourceFilePath) + ".lock");

            try
            {
                FileTools.CreateDirectory(Path.GetDirectoryName(lockFilePath));

                FileStream lockFileStream = File.Open(lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);

                fileLockSet = new FileLockSet();
                fileLockSet.FileStream = lockFileStream;
                fileLockSet.SourceFilePath = sourceFilePath;
                fileLockSet.LockFilePath = lockFilePath;
            }
            catch
            {
            }

            return fileLockSet;
        }
    }
}
