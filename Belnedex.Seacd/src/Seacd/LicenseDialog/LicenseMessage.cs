/*
 * Turns a license manager's remaining contract days and trial flags into dialog text, a visibility
 * and a text colour. Each method reads ContractRemainderDays on its own, and a negative count
 * selects the no-contract text. The three message builders differ in layout: the short one splits
 * label and count over two lines, the long one adds an end date, and the version-info one also
 * detects a fixed end date treated as unlimited.
 */
using System;

namespace Seacd.LicenseDialog
{
    public static class LicenseMessage
    {
        /// <summary>
        /// Together these three constants form the single end date that GetVersionInfoMessage shows
        /// as unlimited instead of as a day count.
        /// </summary>
        private const int maxDateYear = 2038;
        private const int maxDateMonth = 1;
        private const int maxDateDay = 19;

        public static string GetShortMessage(Belnedex.Seacd.LicenseManager lm)
        {
            string message = "";
            int i = lm.ContractRemainderDays;
            // Either trial flag makes the user count as trial.
            bool isTrialUser = lm.IsTrialUser != false || lm.IsNoLimitTrialUser != false;

            // Zero days is not negative, so it takes the counted branch and reads as zero days
            // remaining.
            if (i < 0) {
                message = "契約なし";
            }
            else {
                if (isTrialUser != false) {
                    message = "体験版:";
                }
                else {
                    message = "サブスクリプション契約:";
                }

                message += System.Environment.NewLine;
                message += "残り " + i.ToString() + " 日";
            }

            return message;
        }

        public static string GetLongMessage(Belnedex.Seacd.LicenseManager lm)
        {
            string message = null;
            int i = lm.ContractRemainderDays;
            bool isTrialUser = lm.IsTrialUser != false || lm.IsNoLimitTrialUser != false;

            if (i < 0) {
                message = "契約なし";
            }
            else {
                if (isTrialUser != false) {
                    message = "体験版:";
                }
                else {
                    message = "サブスクリプション契約:";
                }

                message += " ";
                message += "残り " + i.ToString() + " 日";
                // The end date is today plus the remaining days, formatted with the invariant
                // culture so the slash separators stay the same in any locale.
                message += " (" + DateTime.Today.AddDays(i).ToString("yyyy/M/d", System.Globalization.CultureInfo.InvariantCulture) + "まで)";
            }

            return message;
        }

        public static string GetVersionInfoMessage(Belnedex.Seacd.LicenseManager lm)
        {
            string message = null;
            int i = lm.ContractRemainderDays;
            bool isTrialUser = lm.IsTrialUser != false || lm.IsNoLimitTrialUser != false;

            if (i < 0) {
                message = "契約なし";
            }
            else {
                DateTime maxDateTime = DateTime.Today.AddDays(i);

                // All three parts must match, so an end date one day earlier or later still shows
                // the count and date.
                if (maxDateTime.Year == maxDateYear && maxDateTime.Month == maxDateMonth && maxDateTime.Day == maxDateDay) {
                    message = "無期限";
                    message += " ";
                }
                else {
                    message = "残り " + i.ToString() + " 日";
                    message += " ";
                    message += "(" + maxDateTime.ToString("yyyy/M/d", System.Globalization.CultureInfo.InvariantCulture) + "まで)";
                    message += " ";
                }

                // The licence kind follows the period here, which is the reverse of the other two
                // messages.
                if (isTrialUser != false) {
                    message += "体験版";
                }
                else {
                    message += "サブスクリプション契約";
                }
            }

            // The prefix is added to the no-contract text as well.
            return "ライセンス期間: " + message;
        }

        public static System.Windows.Visibility GetMessageVisibility(Belnedex.Seacd.LicenseManager lm)
        {
            System.Windows.Visibility visibility = System.Windows.Visibility.Hidden;
            int i = lm.ContractRemainderDays;

            // Negative counts also fall under this limit, so the no-contract state is shown.
            // Hidden keeps the element's layout space.
            if (i <= 60) {
                visibility = System.Windows.Visibility.Visible;
            }

            return visibility;
        }

        public static System.Windows.Media.Brush GetMessageBrush(Belnedex.Seacd.LicenseManager lm)
        {
            System.Windows.Media.Brush brush = System.Windows.Media.Brushes.Black;
            int i = lm.ContractRemainderDays;

            // Red covers 30 days or fewer, including negatives. Blue covers 31 to 60, and anything
            // above 60 stays black.
            if (i <= 30) {
                brush = System.Windows.Media.Brushes.Red;
            }
            else if (i <= 60) {
                brush = System.Windows.Media.Brushes.Blue;
            }

            return brush;
        }
    }
}
