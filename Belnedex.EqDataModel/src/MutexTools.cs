/*
 * Wraps a named mutex as a cross-process lock. Lock waits up to a time limit and returns the owned
 * mutex, or null on timeout; Unlock releases and closes it and clears the caller's reference.
 */
using System.Threading;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// Mutex操作ツール
    /// </summary>
    class MutexTools
    {
        public static Mutex Lock(string lockUniqueName, int unlockWaitTime)
        {
            Mutex lockMutex = new Mutex(false, lockUniqueName);
            bool isLock = false;
            try
            {
                isLock = lockMutex.WaitOne(unlockWaitTime, false);
            }
            catch
            {
                // An exception from the wait counts as locked, as in the abandoned-mutex case
                // where ownership is still granted.
                isLock = true;
            }
            if (!isLock&& lockMutex != null)
            {
                lockMutex.Close();
                lockMutex = null;
            }
            return lockMutex;
        }
        public static void Unlock(ref Mutex lockMutex)
        {
            if (lockMutex != null)
            {
                try
                {
                    // ReleaseMutex must be called on the owning thread; any exception here is
                    // swallowed, and the caller's reference is still cleared.
                    lockMutex.ReleaseMutex();
                    lockMutex.Close();
                }
                catch
                {

                }
                lockMutex = null;
            }
        }
    }

}
