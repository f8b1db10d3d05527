/*
 * Reads air-conditioning equipment rows from a spreadsheet into integer-keyed dictionaries
 * appended to acImportList. Rows whose type, passed through GetConvName, matches a key of
 * VExchangerInfoList are also turned into a ventilation-style record that is merged into
 * vImportList. ReadAcExcel walks the rows, filters incomplete ones and derives combined values. It
 * then calls ConvertAcImportToVImport, which reads the row's keys and also re-reads some cells.
 * ConvertAcImportToVImport replaces unflagged vImportList entries that match the row's room Guid
 * and model, or appends the record when nothing matches. Entries should already be in vImportList
 * for that merge to find anything.
 */
using ExcelCreator6;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// メルビム機器集計表インポート情報
    /// </summary>
    public partial class MelbimSummaryImport
    {
        #region 入力系関数

        /// <summary>
        /// Excelファイル読み込み換気設備
        /// </summary>
        /// <param name="xlsx">インポート対象ファイル</param>
        private void ReadAcExcel(XlsxCreator xlsx)
        {
            // The loop has no end condition of its own and stops only at the blank-row break
            // below. Columns and rows are passed to GetCellValue as (column, row), both zero-based
            // indexes as used throughout this file.
            for (int row = 0; ; row++)
            {
                #region 行取得

                // 室名 0
                string roomName = GetCellValue(xlsx, 0, row);
                // 系統名 1
                string systemName = GetCellValue(xlsx, 1, row);
                // 機器番号 5
                string exchangerNumber = GetCellValue(xlsx, 5, row);
                // 機種記号 6
                string modelNumber = GetCellValue(xlsx, 6, row);
                // 機種名 7
                string modelName = GetCellValue(xlsx, 7, row);
                // 機器名称 10
                string exchangeName = GetCellValue(xlsx, 10, row);
                // 種別 13
                string type = GetCellValue(xlsx, 13, row);

                #endregion

                #region データを切り出し
                // A row ends the import only when room, system and model symbol are all blank,
                // even if the equipment number is filled. A row with room and system filled but
                // both model symbol and equipment number blank is skipped, so reading continues
                // past it. For example, room "A", system blank, model "X" is skipped, while room,
                // system and model all blank stops the loop.
                if (string.IsNullOrWhiteSpace(roomName) && string.IsNullOrWhiteSpace(systemName) && string.IsNullOrWhiteSpace(modelNumber))
                {
                    // 部屋名、系統名、機種記号が空の場合はループ抜け
                    break;
                }
                else if (string.IsNullOrWhiteSpace(roomName) || string.IsNullOrWhiteSpace(systemName) || (string.IsNullOrWhiteSpace(modelNumber) && string.IsNullOrWhiteSpace(exchangerNumber)))
                {
                    // 部屋名、系統名が空か、機種記号と機器番号が共に空の場合は、スキップ
                    continue;
                }
                else if (string.IsNullOrWhiteSpace(exchangerNumber) && NoSelectModel.Contains(modelNumber) && exchangeName == SkipTypeName)
                {
                    // 機器番号がなく、非選定型式に含まれていて、機器名称が分流コントローラの場合はスキップ
                    continue;
                }
                #endregion
                #region
                #region 室内側静圧設定
                // The five values from columns 20–24, read through GetCellValueHourToMinite, form
                // the indoor static pressure. If IsParamHasValue rejects them, only columns 25 and
                // 26 are used.
                string[] exhaustStaticPressureSetUps = new string[] { GetCellValueHourToMinite(xlsx, 20, row), GetCellValueHourToMinite(xlsx, 21, row), GetCellValueHourToMinite(xlsx, 22, row), GetCellValueHourToMinite(xlsx, 23, row), GetCellValueHourToMinite(xlsx, 24, row) };
                string exhaustStaticPressureSetUp;
                // 後ろから順番に参照して文字列が空でなければ設定値とする
                if (IsParamHasValue(exhaustStaticPressureSetUps))
                {
                    // The whole five-element array is joined, not just one value, so blank cells
                    // keep their position in the slash-separated string.
                    exhaustStaticPressureSetUp = GetStringJoinSlash(exhaustStaticPressureSetUps);
                }
                else
                {
                    // This fallback joins two cells, so the stored string has two slots instead of
                    // five.
                    exhaustStaticPressureSetUp = GetStringJoinSlash(new string[] { GetCellValueHourToMinite(xlsx, 25, row), GetCellValueHourToMinite(xlsx, 26, row) });
                }
                #endregion 室内側静圧設定


                #region 室外側静圧設定
                // A-床グリル
                decimal? caseAHighestStaticPressure = GetCellValueNDecimal(xlsx, 28, row);
                // B-床グリル
                decimal? caseBHighestStaticPressure = GetCellValueNDecimal(xlsx, 29, row);
                // A-B間配管 死荷重①
                decimal? caseABPipDeadLoadHighestStaticPressure = GetCellValueNDecimal(xlsx, 30, row);
                // その他機器
                decimal? otherDeviceHighestStaticPressure = GetCellValueNDecimal(xlsx, 31, row);
                // 比較 最大
                decimal?[] interceptionsPressHighestTargetValues = new decimal?[] { caseAHighestStaticPressure, caseBHighestStaticPressure, caseABPipDeadLoadHighestStaticPressure, otherDeviceHighestStaticPressure };
                // LINQ Max over decimal? ignores nulls and returns null only when all four cells
                // are empty. For 12, null, 30 and 8 it gives 30.
                decimal? interceptionsPressHighest = interceptionsPressHighestTargetValues.Max();
                // 比較 最小
                decimal?[] interceptionsPressLowestTargetValues = new decimal?[] { caseAHighestStaticPressure, caseBHighestStaticPressure, caseABPipDeadLoadHighestStaticPressure, otherDeviceHighestStaticPressure };
                // This is the same four values as the maximum. For 12, null, 30 and 8, Min gives
                // 8. Keys 41 and 42 receive the two results.
                decimal? interceptionsPressLowest = interceptionsPressLowestTargetValues.Min();
                #endregion 室外側静圧設定


                #region 機内静圧設定

                // Columns 52–55 hold the internal static pressure. When they carry a value, the
                // same joined string also serves as the input type.
                string[] internalStaticPressures = new string[] { GetCellValue(xlsx, 52, row), GetCellValue(xlsx, 53, row), GetCellValue(xlsx, 54, row), GetCellValue(xlsx, 55, row) };
                string internalStaticPressure, inputType;
                // 後ろから順番に参照して文字列が空でなければ設定値とする
                if (IsParamHasValue(internalStaticPressures))
                {
                    internalStaticPressure = GetStringJoinSlash(internalStaticPressures);
                    // The primary branch stores the identical string under both key 82 and key 83.
                    inputType = internalStaticPressure;
                }
                else
                {
                    // In the fallback the pressure comes from columns 56–59 and the input type
                    // from columns 60–63, each joined separately.
                    internalStaticPressure = GetStringJoinSlash(new string[] { GetCellValue(xlsx, 56, row), GetCellValue(xlsx, 57, row), GetCellValue(xlsx, 58, row), GetCellValue(xlsx, 59, row) });
                    inputType = GetStringJoinSlash(new string[] { GetCellValue(xlsx, 60, row), GetCellValue(xlsx, 61, row), GetCellValue(xlsx, 62, row), GetCellValue(xlsx, 63, row) });
                }
                #endregion

                #region 法令対応範囲設定
                // This stays null unless column 91 has text. Key 11 receives this value and key 12
                // receives the raw column 91 text.
                string lowtempSmokeControl = null;
                // C0列かC1列の値で、法令対応範囲の設定させるかを判断する
                string exclusion = GetCellValue(xlsx, 91, row);
                if (!string.IsNullOrWhiteSpace(exclusion))
                {
                    // The model symbol itself, not the column 91 text, becomes the legal-scope
                    // value.
                    lowtempSmokeControl = modelNumber;
                }
                // Columns 96 and 101 are passed through unchanged to keys 13 and 14.
                string smallCommonVentilation = GetCellValue(xlsx, 96, row);
                string seismicResistance = GetCellValue(xlsx, 101, row);
                #endregion
                #endregion

                #region 処理に必要な値の計算
                // 換気系統名省略
                string convSystemName = GetCellValue(xlsx, 106, row);
                // The system type is Win2kName whenever column 106 has any non-blank text, and
                // null otherwise. Key 66 takes the type and key 67 takes the raw name.
                string convSystemType = string.IsNullOrWhiteSpace(convSystemName) ? null : Win2kName;

                // 記号対応のID
                Guid convIdGrid = ConvertUtilities.ToGuid(exchangerNumber);
                #endregion


                // The keys are a fixed contract read by ConvertAcImportToVImport: it uses 0–5,
                // 20–21, 30–36, 38–39, 45–47, 60–67, 200–203, and in ConvertAcImportToVImport key
                // 200 must hold a Guid. Key 301 is 給気 when room name equals system name and 還気
                // otherwise. Key 310 is added after this initializer, so it is not listed here.
                Dictionary<int, object> rowImportDatas = new Dictionary<int, object>
                {
                    #region 共通部分
                    
                    { 0, roomName },
                    { 1, GetCellValue(xlsx, 2, row) },// 換気VE系統No。
                    { 2, GetCellValue(xlsx, 4, row) }, // 固有記号
                    { 3, systemName },
                    { 4, type },
                    { 5, modelNumber },
                    { 10, modelName },
                    #endregion
                    #region 表示用
                    { 11, lowtempSmokeControl },
                    { 12, exclusion },
                    { 13, smallCommonVentilation },
                    { 14, seismicResistance },
                        #endregion
                    { 15, GetCellValue(xlsx, 12, row) },
                    #region 計画条件
                    { 20, GetCellValue(xlsx, 32, row) },// 室温
                    { 21, GetCellValue(xlsx, 33, row) },// 外気温
                    { 30, GetCellValue(xlsx, 15, row) },// 系統種類
                    { 32, GetCellValue(xlsx, 16, row) },// 熱源
                    { 31, GetCellValue(xlsx, 17, row) }, // 系統目的
                    #endregion
                    #region 空調機出口条件
                    { 33, GetCellValue(xlsx, 18, row) },// 冷温選択・熱源有無
                    { 34, GetCellValue(xlsx, 19, row) },// 冷温選択
                    { 35, GetCellValue(xlsx, 36, row) }, // 送風機台数
                    { 36, GetCellValue(xlsx, 37, row) }, // 風量調節
                    { 37, GetCellValue(xlsx, 34, row) }, // 附属設備データ出力
                    { 38, GetCellValue(xlsx, 35, row) },// [附属設備計画
                    { 39, exhaustStaticPressureSetUp }, // 室内側静圧
                    #endregion
                    #region 外部静圧
                    { 40, GetCellValue(xlsx, 27, row) }, // 導-床グリル
                    { 41, interceptionsPressHighest }, // 室外側静圧 最大
                    { 42, interceptionsPressLowest }, // 室外側静圧 最小
                    #endregion
                    #region 室内側静圧
                    { 43, GetCellValue(xlsx, 47, row) }, // VHS時変更1
                    { 44, GetCellValue(xlsx, 48, row) }, // VHS時変更2
                    #endregion
                    #region 計画上の全圧（温度緒元）
                    { 45, GetCellValue(xlsx, 39, row) }, // 送風機台数
                    { 46, GetCellValue(xlsx, 40, row) }, // 風量調節
                    { 47, GetCellValue(xlsx, 41, row) }, // 終点S.P.補正
                    #endregion
                    { 60, GetCellValue(xlsx, 88, row) }, // 非選定理由
                    { 61, GetCellValue(xlsx, 42, row) }, // 外気負荷
                    { 62, GetCellValue(xlsx, 44, row) }, // 冷房用室内負荷
                    { 63, GetCellValue(xlsx, 45, row) }, // 暖房用室内負荷
                    { 64, GetCellValue(xlsx, 46, row) }, // デシカント負荷(除湿量)
                    { 65, GetCellValue(xlsx, 43, row) }, // 送風機風量
                    { 66, convSystemType }, // 換気系統
                    { 67, convSystemName }, // 換気系統名

                    #region 空調方式（排気詳細）
                    { 80, GetCellValue(xlsx, 50, row) }, // 外気取入方式
                    { 81, GetCellValue(xlsx, 51, row) }, // 入力
                    #endregion
                    #region 機内静圧データ
                    { 82, internalStaticPressure }, // 機内静圧データ入力値
                    { 83, inputType }, // 入力区分
                    #endregion
                    #region 記号対応のID
                    { 200, convIdGrid },
                    #endregion
                    #region 空調部分
                    { 201, GetCellValue(xlsx, 3, row) },
                    { 202, GetCellValue(xlsx, 9, row) },
                    { 203, GetCellValue(xlsx, 8, row) },
                    { 204, exchangeName },
                    #endregion
                    #region 部屋UID
                    { 300, null },
                    #endregion
                    // 1:給気、2:還気、3:換気
                    { 301, roomName == systemName ? AcClassificationKeys.給気 : AcClassificationKeys.還気 },
                    // 換気/空調どちらで追加されてるか
                    { 302, false },
                    // 機器スペック
                    { 303, null },
                    // 全体S.P.
                    { 304, null },
                    // 送風機全圧
                    { 305, null },
                    // 送風機台数
                    { 306, null },
                    // 風量調節
                    { 307, null },
                    // 終点S.P.
                    { 308, null },
                    // V列の対策で法令関連がインポートされた場合かどうか
                    { 309, false },
                    // 仕様書対象の系統RevUidがある場合
                    { 311, new List<Guid>() },
                };

                // The row's type selects the ventilation conversion parameters. Types with no
                // entry in VExchangerInfoList are imported only as air-conditioning rows.
                string convName = GetConvName(type);
                if (VExchangerInfoList.ContainsKey(convName))
                {
                    // The conversion runs before key 310 is added and before the row enters
                    // acImportList. It reads only keys set in the initializer above.
                    ConvertAcImportToVImport(rowImportDatas, xlsx, row, VExchangerInfoList[convName]);
                    // Key 310 records whether a ventilation record was produced, so every row in
                    // acImportList carries it as true or false.
                    rowImportDatas.Add(310, true);
                }
                else
                {
                    rowImportDatas.Add(310, false);
                }

                // Every row that passed the filters is appended here, whether or not it was
                // converted.
                acImportList.Add(rowImportDatas);
            }
        }

        /// <summary>
        /// 換気設備と空調設備の変換（AcExcelのデータからVExcelのデータに変換するメソッド）
        /// </summary>
        /// <param name="acImportData"></param>
        /// <param name="xlsx"></param>
        /// <param name="vExchangerInfo"></param>
        private void ConvertAcImportToVImport(Dictionary<int, object> acImportData, XlsxCreator xlsx, int row, List<object> vExchangerInfo)
        {
            // This multiplier scales the larger of the two fan values read from keys 35 and 36.
            int airVolumeMultiTo = 1000;
            // Key 200 always holds the Guid converted from the equipment number in ReadAcExcel, so
            // this unboxing cast matches. Its string form is what existing vImportList entries are
            // compared against at key 300.
            Guid acRooomUid = (Guid)acImportData[200];
            string acConvIdGridString = ConvertUtilities.ConvertToString(acRooomUid);

            // Key 5 is the model symbol and key 4 is the type column. The type becomes both the
            // equipment name and key 3 of the new record.
            string targetModel = ConvertUtilities.ConvertToString(acImportData[5]);
            string equipmentName = ConvertUtilities.ConvertToString(acImportData[4]);
            // Positions 0–6 of the vExchangerInfo list are read by index: 6 is the classification,
            // 4 is the category code, and 0, 1, 2, 3 and 5 are copied to keys 212, 213, 214, 210
            // and 209.
            VClassificationKeys vClassification = (VClassificationKeys)vExchangerInfo[6];
            EqDataConstants.EqCategoryCodes eqConvCategoryCode = (EqDataConstants.EqCategoryCodes)vExchangerInfo[4];
            // The value comes from key 60, which ReadAcExcel filled from column 88. It is not key
            // 11, which holds the legal-scope value.
            string lowtempSmokeControl = ConvertUtilities.ConvertToString(acImportData[60]);
            // 低温
            if (!string.IsNullOrWhiteSpace(lowtempSmokeControl))
            {
                // When key 60 has text, each of these two category codes is replaced by the code
                // one greater. Any other code stays unchanged.
                if ((int)eqConvCategoryCode == 206010010)
                {
                    eqConvCategoryCode = (EqDataConstants.EqCategoryCodes)206010011;
                }
                else if ((int)eqConvCategoryCode == 206010020)
                {
                    eqConvCategoryCode = (EqDataConstants.EqCategoryCodes)206010021;
                }
            }

            decimal? index;
            // GetValueAndValueIndex receives columns 20–24 as decimals and also returns an index.
            // That index picks which column group the following switch reads, and the returned
            // value becomes the total pressure.
            decimal? highestAcImportDataValue = GetValueAndValueIndex(out index, new decimal?[] { GetCellValueNDecimal(xlsx, 20, row), GetCellValueNDecimal(xlsx, 21, row), GetCellValueNDecimal(xlsx, 22, row), GetCellValueNDecimal(xlsx, 23, row), GetCellValueNDecimal(xlsx, 24, row) });

            decimal? exhaustVolume = null, singleDutyInternalCaseReductionPressure_Lowest = null, singleDutyInternalCaseReductionPressure_Highest = null, largeDutyLimitedCase = null;

            // Index n selects columns 27+n, 73+n, 78+n and 83+n. For example, index 2 reads
            // columns 29, 75, 80 and 85.
            switch (index)
            {
                case 0:
                    exhaustVolume = GetCellValueNDecimal(xlsx, 27, row);
                    singleDutyInternalCaseReductionPressure_Lowest = GetCellValueNDecimal(xlsx, 73, row);
                    singleDutyInternalCaseReductionPressure_Highest = GetCellValueNDecimal(xlsx, 78, row);
                    largeDutyLimitedCase = GetCellValueNDecimal(xlsx, 83, row);
                    break;
                case 1:
                    exhaustVolume = GetCellValueNDecimal(xlsx, 28, row);
                    singleDutyInternalCaseReductionPressure_Lowest = GetCellValueNDecimal(xlsx, 74, row);
                    singleDutyInternalCaseReductionPressure_Highest = GetCellValueNDecimal(xlsx, 79, row);
                    largeDutyLimitedCase = GetCellValueNDecimal(xlsx, 84, row);
                    break;
                case 2:
                    exhaustVolume = GetCellValueNDecimal(xlsx, 29, row);
                    singleDutyInternalCaseReductionPressure_Lowest = GetCellValueNDecimal(xlsx, 75, row);
                    singleDutyInternalCaseReductionPressure_Highest = GetCellValueNDecimal(xlsx, 80, row);
                    largeDutyLimitedCase = GetCellValueNDecimal(xlsx, 85, row);
                    break;
                case 3:
                    exhaustVolume = GetCellValueNDecimal(xlsx, 30, row);
                    singleDutyInternalCaseReductionPressure_Lowest = GetCellValueNDecimal(xlsx, 76, row);
                    singleDutyInternalCaseReductionPressure_Highest = GetCellValueNDecimal(xlsx, 81, row);
                    largeDutyLimitedCase = GetCellValueNDecimal(xlsx, 86, row);
                    break;
                case 4:
                    exhaustVolume = GetCellValueNDecimal(xlsx, 31, row);
                    singleDutyInternalCaseReductionPressure_Lowest = GetCellValueNDecimal(xlsx, 77, row);
                    singleDutyInternalCaseReductionPressure_Highest = GetCellValueNDecimal(xlsx, 82, row);
                    largeDutyLimitedCase = GetCellValueNDecimal(xlsx, 87, row);
                    break;
                // A null index or a value outside 0–4 leaves all four results null, so every
                // fallback below runs.
                default: break;
            }
            // 特殊処理
            if (!exhaustVolume.HasValue)
            {
                // Column 27 is the default for the volume, which is the same column that index 0
                // would use.
                exhaustVolume = GetCellValueNDecimal(xlsx, 27, row);
            }
            if (!singleDutyInternalCaseReductionPressure_Lowest.HasValue)
            {
                // The candidates are passed in the order 73, 75, 76, 77 and then 74, so column 74
                // comes last rather than second.
                singleDutyInternalCaseReductionPressure_Lowest = GetValue(new decimal?[] { GetCellValueNDecimal(xlsx, 73, row), GetCellValueNDecimal(xlsx, 75, row), GetCellValueNDecimal(xlsx, 76, row), GetCellValueNDecimal(xlsx, 77, row), GetCellValueNDecimal(xlsx, 74, row) });
            }
            if (!singleDutyInternalCaseReductionPressure_Highest.HasValue)
            {
                // The same ordering applies to the highest-pressure group (78, 80, 81, 82, then
                // 79) and, below, to the limited-case group (83, 85, 86, 87, then 84).
                singleDutyInternalCaseReductionPressure_Highest = GetValue(new decimal?[] { GetCellValueNDecimal(xlsx, 78, row), GetCellValueNDecimal(xlsx, 80, row), GetCellValueNDecimal(xlsx, 81, row), GetCellValueNDecimal(xlsx, 82, row), GetCellValueNDecimal(xlsx, 79, row) });
            }
            if (!largeDutyLimitedCase.HasValue)
            {
                largeDutyLimitedCase = GetValue(new decimal?[] { GetCellValueNDecimal(xlsx, 83, row), GetCellValueNDecimal(xlsx, 85, row), GetCellValueNDecimal(xlsx, 86, row), GetCellValueNDecimal(xlsx, 87, row), GetCellValueNDecimal(xlsx, 84, row) });
            }

            // The supply-side values are always set. Exhaust copies of the same numbers are filled
            // only for 同時給排 and otherwise stay null.
            decimal? axisPower = highestAcImportDataValue;
            decimal? exhaustAxisPower = null;
            decimal? fanStaticPressure = exhaustVolume;
            decimal? exhaustFanStaticPressure = null;
            if (vClassification == VClassificationKeys.同時給排)
            {
                exhaustAxisPower = highestAcImportDataValue;
                exhaustFanStaticPressure = exhaustVolume;
            }

            // Keys 35 and 36 come from columns 36 and 37. For 2 and 3.5 the maximum is 3.5 and the
            // result is 3500. If both are empty the maximum is null, and null times 1000 stays
            // null.
            decimal?[] AxisPowerTargetValues = new decimal?[] { ConvertUtilities.ToNullableDecimal(acImportData[35]), ConvertUtilities.ToNullableDecimal(acImportData[36]) };
            decimal? maxAxisPower = AxisPowerTargetValues.Max();
            maxAxisPower = maxAxisPower * airVolumeMultiTo;

            // GetValue over columns 52–55 supplies key 55. These are the same cells whose joined
            // text ReadAcExcel stored at key 82.
            decimal? axisPowerTw = GetValue(new decimal?[] { GetCellValueNDecimal(xlsx, 52, row), GetCellValueNDecimal(xlsx, 53, row), GetCellValueNDecimal(xlsx, 54, row), GetCellValueNDecimal(xlsx, 55, row) });
            // The new record reuses many air-conditioning values under different keys. For
            // example, acImportData[38] (column 35) lands in keys 27, 46 and 47, and
            // largeDutyLimitedCase fills both 51 and 52. Key 306 is true, and key 300 holds the
            // row's equipment-number Guid.
            Dictionary<int, object> vImportData = new Dictionary<int, object>
                {
                    // セルの入力値(設備表用のデータ元になる値)
                    #region 計画条件(R列以降)
                    #region 共通部分
                    { 0, acImportData[0] },
                    { 1, acImportData[1] },
                    { 2, acImportData[2] },
                    #endregion
                    { 10, targetModel },
                    { 3, equipmentName },
                    #region 策定条件
                    { 11, acImportData[20] },
                    { 12, acImportData[21] },
                    #endregion
                    { 20, acImportData[30] },
                    { 21, acImportData[31] },
                    #region 空調機出口条件
                    { 22, acImportData[32] },
                    { 23, acImportData[33] },
                    { 24, acImportData[34] },
                    { 25, acImportData[35] },
                    { 26, acImportData[36] },
                    #endregion
                    { 27, acImportData[38] },
                    { 28, acImportData[39] },
                    { 29, acImportData[45] },
                    { 30, acImportData[46] },
                    { 31, acImportData[47] },
                    { 40, null },                       // 中央系（給気）仕様書対象か
                    { 41, null },                       // 中央系（還気）仕様書対象か

                    // 全圧
                    { 42, axisPower },
                    { 43, exhaustAxisPower },
                    { 44, fanStaticPressure },
                    { 45, exhaustFanStaticPressure },
                    { 46, acImportData[38] },           // 室内側静圧調整(VAV)
                    { 47, acImportData[38] },           // 室内側静圧調整(DA)

                    { 48, maxAxisPower },
                    { 49, singleDutyInternalCaseReductionPressure_Lowest },
                    { 50, singleDutyInternalCaseReductionPressure_Highest },
                    { 51, largeDutyLimitedCase },
                    { 52, largeDutyLimitedCase },
                    { 53, acImportData[30] },
                    { 54, acImportData[32] },
                    { 55, axisPowerTw },

                    { 56, null },                      // 仕様書対象の系統IDがあった場合

                    { 70, lowtempSmokeControl},

                    #region 空調方式(排気詳細)
                    { 71, acImportData[61] },// 排気方式
                    { 72, acImportData[62] },// 排気方式入力 冷房用室内負荷
                    { 73, acImportData[63] },// 外気取入方式 暖房用室内負荷
                    { 74, acImportData[64] },// 入力 デシカント負荷(除湿量)
                    { 75, acImportData[65] },// 送風機全圧計算用風量 送風機風量
                    #endregion
                    #region 換気部分
                    { 76, acImportData[66] },
                    { 77, acImportData[67] },
                    #endregion
                    #endregion 計画条件(R列以降)
                    #region 値更新対象
                    { 200, acImportData[202] },
                    { 201, acImportData[203] },
                    { 202, null },
                    { 203, null },
                    { 204, null },
                    { 205, equipmentName },
                    { 206, null },
                    { 207, null },
                    { 208, eqConvCategoryCode },
                    { 209, vExchangerInfo[5] },
                    { 210, vExchangerInfo[3] },
                    { 211, null },
                    { 212, vExchangerInfo[0] },
                    { 213, vExchangerInfo[1] },
                    { 214, vExchangerInfo[2] }, 
                    { 215, vClassification },
                    #endregion
                    #region 読み込み後追加
                    { 300, acRooomUid },
                    { 301, acImportData[201] },
                    { 302, Guid.Empty },
                    { 303, null },
                    { 304, null },
                    { 305, null },
                    { 306, true },
                    { 307, acImportData[3] },
                    { 308, new List<Guid>() },
                    #endregion
                };

            // Candidates must have key 300 matching this row's Guid and key 306 false. Key 306 is
            // read with a bool cast, so each vImportList entry that has key 300 matching needs a
            // bool there. Records added by this method set 306 to true, so a later row cannot
            // match them again.
            List < IDictionary<int, object>> targetDatas = new List<IDictionary<int, object>>();
            if (vClassification == VClassificationKeys.同時給排)
            {
                // For 同時給排 the existing entry's model at key 10 must match this row's model symbol
                // through IsMatch.
                targetDatas = vImportList.Where(x => x.Any(item => item.Key == 300 && IsMatch(item.Value, acConvIdGridString))
                                                 && x.Any(item => item.Key == 10 && IsMatch(item.Value, targetModel))
                                                 && x.Any(item => item.Key == 306 && (bool)item.Value == false)).ToList();
            }
            else
            {
                // For other classifications any existing entry whose model is in NoSelectModel
                // qualifies, whatever this row's model is. Several entries can therefore be
                // replaced by copies of one row.
                targetDatas = vImportList.Where(x => x.Any(item => item.Key == 300 && IsMatch(item.Value, acConvIdGridString))
                                                 && x.Any(item => item.Key == 10 && NoSelectModel.Contains(ConvertUtilities.ConvertToString(item.Value)))
                                                 && x.Any(item => item.Key == 306 && (bool)item.Value == false)).ToList();
            }

            // 対象となるデータが見つからない場合は追加する
            if (targetDatas.Any())
            {
                // targetDatas was materialised with ToList, so this loop can remove from and add
                // to vImportList without enumerating the list it changes.
                foreach (var item in targetDatas)
                {
                    // 複製する
                    Dictionary<int, object> copyData = new Dictionary<int, object>(vImportData);

                    #region 変更箇所
                    // V系統No。
                    string applianceNumber = ConvertUtilities.ConvertToString(item[0]);
                    // ImportしているExcelの部屋UIDでの検索も試みる
                    Guid vImportDataRoomUid = ObjectToGuid(item[300]);

                    // Each copy takes over the existing entry's appliance number at key 0,
                    // replacing the room name copied from the air-conditioning row.
                    copyData[0] = applianceNumber;
                    #endregion

                    #region スペック取得
                    // The system is found by the existing entry's room Guid from key 300 together
                    // with its appliance number. When no system or appliance info exists, key 303
                    // stays null.
                    VSystem targetSystem = project.VContainer.Systems.FirstOrDefault(x => x.TargetRoomUid == vImportDataRoomUid && x.AppNumber == applianceNumber);
                    if (targetSystem != null)
                    {
                        // The first appliance info linked to that system supplies the spec.
                        ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(x => x.VSystemUid == targetSystem.Uid);
                        if (appInfo != null)
                        {
                            // Recording is paused only around the deep clone, so the copied spec
                            // is taken between the PauseRecord and ResumeRecord calls.
                            Project.PauseRecord();
                            ApplianceSpec copySpec = appInfo.Spec.DeepClone<ApplianceSpec>();
                            Project.ResumeRecord();
                            // 既にある機器の機器スペック
                            copyData[303] = copySpec;
                        }
                    }
                    #endregion スペック取得

                    // Key 56 is carried over from the replaced entry because the new record
                    // initialises it to null.
                    copyData[56] = item[56];

                    // 追加したデータを読み込んだVデータから削除する
                    this.vImportList.Remove(item);
                    // 元データを書き換えたコピーデータを作成しリストに追加する
                    this.vImportList.Add(copyData);
                }
            }
            // 対象となるデータが見つからなかったので、インポートリストに追加する
            else
            {
                // When no existing entry matches, the record is added as is. Its key 0 then still
                // holds the room name and key 303 has no spec.
                vImportList.Add(vImportData);
            }
        }
        #endregion 入力系関数
    }
}
