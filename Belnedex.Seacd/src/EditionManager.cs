/*
 * Determines the licensed edition from the product key and the room limit each edition allows. For
 * online licenses, a code read from the registry is compared with check codes derived from the
 * product key and each edition number. For USB licenses, the edition is read from a digit inside
 * the key once the key's own check digits match. Both paths use the same CRC routine, reduced to a
 * fixed number of decimal digits.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

using Belnedex.Seacd.Model;

namespace Belnedex.Seacd
{
    public static class EditionManager
    {

        #region メンバ変数

        /// <summary>
        /// Applies to every edition whenever the process is 64-bit; see GetMaxRoomCount.
        /// </summary>
        static readonly int MaxRoomCountFor64BitProfessional = 5000;

        static readonly int MaxRoomCountFor32BitProfessional = 999;

        static readonly int MaxRoomCountForPersonal = 100;

        static readonly int MaxRoomCountForFree = 20;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 現在のエディションを取得します。
        /// </summary>
        public static EditionModes GetEditionMode(LicenseManager licenseManager)
        {
            // None is returned for any other license type, a missing or unmatched registry code,
            // or a malformed or mismatching USB key.
            EditionModes editionMode = EditionModes.None;
            if (licenseManager.LicenseType == LicenseManager.LicenseTypes.Online)
            {
                // Candidate codes for edition numbers 0, 1 and 2 are computed from the key; the
                // stored ECode must equal one of them exactly.
                var eCodeToEditionMode = new Dictionary<string, EditionModes>()
                {
                    { GetEditionCode(licenseManager.ProductKey, 0), EditionModes.Professional },
                    { GetEditionCode(licenseManager.ProductKey, 1), EditionModes.Personal },
                    { GetEditionCode(licenseManager.ProductKey, 2), EditionModes.Free }
                };
                string eCode = LicenseManager.GetRegStringValue(Registry.LocalMachine, licenseManager.LicenseRegKeyPath, "ECode", null);
                if (eCode != null && eCodeToEditionMode.ContainsKey(eCode))
                {
                    editionMode = eCodeToEditionMode[eCode];
                }
            }
            else if (licenseManager.LicenseType == LicenseManager.LicenseTypes.USB)
            {
                var productKeys = licenseManager.ProductKey.Split('-');
                // The key must split on '-' into exactly three parts, with a seven-character
                // middle part.
                if (productKeys != null && productKeys.Length == 3 && productKeys[1].Length == 7)
                {
                    string crc = productKeys[0] + productKeys[1];
                    // The third part must equal the four-digit check of the first two parts
                    // concatenated without the dash.
                    if (GetCRC(crc, 4) == productKeys[2])
                    {
                        var editionCodes = new Dictionary<string, EditionModes>()
                        {
                            { "0", EditionModes.Professional },
                            { "1", EditionModes.Personal },
                            { "2", EditionModes.Free }
                        };
                        // The middle part's third character selects the edition; only "0", "1" and
                        // "2" are accepted.
                        var editionCode = productKeys[1].Substring(2, 1);
                        if (editionCodes.ContainsKey(editionCode))
                        {
                            editionMode = editionCodes[editionCode];
                        }
                    }
                }
            }
            return editionMode;
        }

        public static string GetEditionText(EditionModes editionMode)
        {
            string text = null;
            switch (editionMode)
            {
                case EditionModes.Professional:
                    text = "プロ版";
                    break;
                case EditionModes.Personal:
                    text = "パーソナル版";
                    break;
                case EditionModes.Free:
                    text = "フリー版";
                    break;
            }
            return text;
        }

        public static int GetMaxRoomCount(EditionModes editionMode)
        {
            var count = MaxRoomCountFor32BitProfessional;
            // A 64-bit process returns 5000 for any edition. In 32-bit, Free gets 20 and Personal
            // 100; Professional and None get 999.
            if (System.Environment.Is64BitProcess)
            {
                count = MaxRoomCountFor64BitProfessional;
            }
            else if (editionMode == EditionModes.Free)
            {
                count = MaxRoomCountForFree;
            }
            else if (editionMode == EditionModes.Personal)
            {
                count = MaxRoomCountForPersonal;
            }
            return count;
        }

        /// <summary>
        /// Both the room count and the highest Row must fit: count ≤ limit and max Row &lt; limit.
        /// With limit 100, 100 rooms with max Row 99 pass, while 50 rooms including a Row of 100
        /// fail. An empty project uses Row 0 and passes for any positive limit.
        /// </summary>
        public static bool ValidModelLimit(Project modelObj, EditionModes editionMode)
        {
            var result = false;
            var roomCount = modelObj.RoomContainer.Items.Count;
            var maxRoomCount = GetMaxRoomCount(editionMode);
            if (roomCount <= maxRoomCount)
            {
                var maxRow = (roomCount != 0) ? modelObj.RoomContainer.Items.Max(item => item.Row) : 0;
                if (maxRow < maxRoomCount)
                {
                    result = true;
                }
            }
            return result;
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// Checks the string productKey + "-" + editionNumber and keeps six digits.
        /// </summary>
        public static string GetEditionCode(string productKey, int editionNumber)
        {
            var source = productKey + '-' + editionNumber.ToString();
            var crc = GetCRC(source, 6);
            return crc;
        }

        static string GetCRC(string source, int numCount)
        {
            // Zero-pads the CRC to numCount digits and keeps the last numCount: 123 with 6 gives
            // "000123", and 54321 with 4 gives "4321". The CRC never exceeds 65535, so six-digit
            // codes always start with a zero.
            var crc = GetCRC(source).ToString("D" + numCount).Substring(GetCRC(source).ToString("D" + numCount).Length - numCount);
            return crc;
        }

        /// <summary>
        /// A 16-bit register starts at 0xFFFF. Each character is XORed into it, followed by eight
        /// right shifts that XOR in the constant whenever the dropped bit is 1. The register is
        /// inverted at the end.
        /// </summary>
        static int GetCRC(string source)
        {
            int crc = 0xFFFF;
            for (int s = 0; s < source.Length; s++)
            {
                crc = crc ^ (int)source.Substring(s, 1).ToCharArray()[0];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (int)(crc / 2) ^ 0x8408;
                    }
                    else
                    {
                        crc = (int)(crc / 2);
                    }
                }
            }
            crc ^= 0xFFFF;
            return crc;
        }

        /// <summary>
        /// Returns defaultValue when the key is missing, opening fails, or the stored value cannot
        /// be cast to T, since all exceptions are swallowed; an opened key is closed afterwards.
        /// </summary>
        static T GetRegValue<T>(RegistryKey parentKey, string keyPath, string valueName, T defaultValue)
        {
            T value = defaultValue;
            RegistryKey rk = null;
            try
            {
                rk = parentKey.OpenSubKey(keyPath, false);
                if (rk != null)
                {
                    value = (T)rk.GetValue(valueName, defaultValue);
                }
            }
            catch (System.Exception)
            {
            }
            if (rk != null)
            {
                rk.Close();
            }
            return value;
        }

        #endregion

        public enum EditionModes
        {
            /// <summary>
            /// Returned when the edition cannot be determined.
            /// </summary>
            None = -1,
            Professional = 0,
            Personal = 1,
            Free = 2
        }
    }
}
