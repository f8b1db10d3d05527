using System.Threading;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Mutex操作ツール（名前付き Mutex で、プロセスをまたいでファイルの読み書きを排他する）
    /// </summary>
    internal static class MutexTools
    {
        /// <summary>
        /// 名前付き Mutex を取得する
        /// </summary>
        /// <param name="lockUniqueName">Mutex の名前</param>
        /// <param name="unlockWaitTime">取得を待つ時間（ミリ秒）</param>
        /// <returns>取得した Mutex。待ち時間内に取得できなかった場合は null</returns>
        public static Mutex Lock(string lockUniqueName, int unlockWaitTime)
        {
            var lockMutex = new Mutex(false, lockUniqueName);
            bool isLock;
            try
            {
                isLock = lockMutex.WaitOne(unlockWaitTime, false);
            }
            catch (AbandonedMutexException)
            {
                // 前の持ち主が解放せずに終了した場合は、このスレッドが持ち主になっている
                isLock = true;
            }
            if (!isLock)
            {
                lockMutex.Close();
                lockMutex = null;
            }
            return lockMutex;
        }

        /// <summary>
        /// Lock で取得した Mutex を解放する（null を設定して返す）
        /// </summary>
        /// <param name="lockMutex">解放する Mutex</param>
        public static void Unlock(ref Mutex lockMutex)
        {
            if (lockMutex != null)
            {
                lockMutex.ReleaseMutex();
                lockMutex.Close();
                lockMutex = null;
            }
        }
    }
}
