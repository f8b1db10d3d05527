// Stand-in for the online licence client (Belnedex.NetworkLicense.ProductManage): there is no licence server; every check refuses.
using System;

namespace Belnedex.NetworkLicense
{
    /// <summary>
    /// Online activation. This stand-in reaches no server: no product key is valid, no
    /// activation or release succeeds, and the answer is a refusal (not a communication
    /// failure, which would open the offline grace period).
    /// </summary>
    public class ProductManage
    {
        /// <summary>Cause of the last result.</summary>
        public enum JustCauseTypes
        {
            なし = 0,
            認証失敗,
            契約期間切れ,
            通信失敗,
            権限無し,
        }

        /// <summary>No product key is valid.</summary>
        public static bool IsProductKeyValid(string productKey)
        {
            return false;
        }

        /// <summary>No user number is read from a key.</summary>
        public static int GetUserNumber(string productKey)
        {
            return 0;
        }

        /// <summary>The message for a cause.</summary>
        public static string GetErrorMessage(JustCauseTypes justCauseType)
        {
            switch (justCauseType)
            {
                case JustCauseTypes.認証失敗: return "ライセンスは認証されませんでした。";
                case JustCauseTypes.契約期間切れ: return "契約期間が終了しています。";
                case JustCauseTypes.通信失敗: return "認証サーバーに接続できませんでした。";
                case JustCauseTypes.権限無し: return "認証サーバーへの接続が許可されませんでした。";
                default: return null;
            }
        }

        public bool IsActivate { get; private set; }

        public int Edition { get; private set; } = -1;

        public int DaysLeftOfContract { get; private set; } = -1;

        public JustCauseTypes JustCauseType { get; private set; }

        public string JustCause { get; private set; }

        /// <summary>Refuses the activation.</summary>
        public void TryActivate(ProductManageArgs args, int activatePoint, int count)
        {
            Refuse();
        }

        /// <summary>Refuses the release (there is nothing activated to release).</summary>
        public void Release(ProductManageArgs args)
        {
            Refuse();
        }

        private void Refuse()
        {
            IsActivate = false;
            Edition = -1;
            DaysLeftOfContract = -1;
            JustCauseType = JustCauseTypes.認証失敗;
            JustCause = GetErrorMessage(JustCauseType);
        }
    }
}
