/*
 * Static helpers. OutputJson serializes an ApplianceMaker with the DataContract JSON serializer
 * and writes it as UserMaster_info.json in the user data folder. ConvertToString keeps null as
 * null, and ConvertPowerSupplyFrequencys turns a frequency enum into its display name.
 */
using System.Linq;
using System.Text;

using System.Runtime.Serialization.Json;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.IO;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.ViewModel
{
    public class UserTools
    {
        #region Methods

        /// <summary>
        /// Appliances\ユーザー作成\UserAppliance配下にUserMaster_info.json を放り込む
        /// </summary>
        /// <param name="maker"></param>
        public static void OutputJson(ApplianceMaker maker)
        {
            var json = ToJson(maker);
            // パス取得
            var root = Root.Current;
            var filePath = Path.Combine(root.UserEqDataDirPath, "UserMaster_info.json");
            // CreateDirectory does nothing when the folder already exists, so the folder is in
            // place before the write; the file itself is overwritten on each call.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(Root.Current.UserEqDataDirPath);
            }
            
            // Encoding.UTF8 makes WriteAllText write a byte order mark before the JSON.
            File.WriteAllText(filePath, json, Encoding.UTF8);
        }

        // データをJSON形式に変換
        private static string ToJson(object obj)
        {

            // 変換してみる
            var serialize = new DataContractJsonSerializer(obj.GetType());
            using (var mem = new MemoryStream())
            {
                serialize.WriteObject(mem, obj);
                // DataContractJsonSerializer writes UTF-8 by default, so the bytes decode back
                // with Encoding.UTF8.
                return Encoding.UTF8.GetString(mem.ToArray());
            }
        }

        /// <summary>
        /// データをstring型に変換
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ConvertToString(object obj)
        {
            // Null stays null instead of becoming an empty string.
            if (obj == null)
            {
                return null;
            }
            return obj.ToString();
        }

        /// <summary>
        /// 接続電源周波数変換
        /// </summary>
        /// <param name="powerSupplyFrequency"></param>
        /// <returns></returns>
        public static string ConvertPowerSupplyFrequencys(Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys powerSupplyFrequency)
        {
            switch (powerSupplyFrequency)
            {
                case Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value50Hz:
                    return Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value50Hz.DisplayName();
                case Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value60Hz:
                    return Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value60Hz.DisplayName();
                case Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value50_60Hz:
                    return Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Value50_60Hz.DisplayName();
                // Any other value, including None or a number outside the named members, maps to
                // None's display name.
                default:
                    return Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.None.DisplayName();
            }
        }

        #endregion
    }
}
