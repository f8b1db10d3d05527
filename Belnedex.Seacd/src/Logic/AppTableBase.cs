/*
 * Base for appliance-table reports: a subclass fills one dictionary row per appliance, keyed by
 * spec item, and shares the print styles, footer text and air-volume helpers defined here. The
 * constructor stores the report type and column container, creates an empty row list, then calls
 * the subclass's CreateAppTableRecordList with the current project, so rows exist as soon as
 * construction ends. ColumnStyleDictionary is built once and shared by every instance, giving each
 * key a number pattern and the text shown for a missing value. The air-volume and static-pressure
 * helpers read the project's AirVolumeOutput setting to choose between appliance spec values and
 * the linked ventilation system's values.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Subclasses supply only the row-building step; the column list, row list, footer and style
    /// lookup all live here and are read by whatever prints or exports the table.
    /// </summary>
    public abstract class AppTableBase
    {
        /// <summary>
        /// java書式
        /// </summary>
        private static readonly string formatSeparator = "###,##0";

        /// <summary>
        /// java書式
        /// </summary>
        private static readonly string formatSeparator1to3 = "###,##0.0##";

        /// <summary>
        /// java書式
        /// </summary>
        private static readonly string formatSeparator0to3 = "###,##0.###";

        /// <summary>
        /// 置き換えるNULL文字
        /// </summary>
        private static readonly string replaceNullText = "-";

        /// <summary>
        /// Static, so the style map built by the first getter call is reused by every AppTableBase
        /// subclass and instance for the life of the process.
        /// </summary>
        private static IDictionary<ApplianceSpecItemKeys, ColumnStyle> columnStyleDictionary = null;

        /// <summary>
        /// Both arguments are stored before the abstract row builder runs, which is what lets
        /// overrides read AppTableColumnContainer and ReportType.
        /// </summary>
        public AppTableBase(ApplianceTableColumnContainer appTableColumnContainer, ReportTypes reportType)
        {
            ReportType = reportType;

            // Must be assigned before CreateAppTableRecordList, because CreatePrintBlankDetail,
            // which builders can call, walks this container's output columns.
            this.AppTableColumnContainer = appTableColumnContainer;

            // Created empty here so the subclass builder only appends rows; the property has no
            // setter, so this list instance is the one callers always see.
            AppTableRecordList = new List<IDictionary<ApplianceSpecItemKeys, object>>();
            // Runs from the base constructor, so the override executes before any subclass
            // constructor body; it must not depend on fields that the subclass constructor sets.
            CreateAppTableRecordList(Project.Current);
        }

        /// <summary>
        /// Starts with three empty strings, which GetFooterString turns into empty lists, so
        /// GetMaxRow is 0 until a subclass assigns its own footer.
        /// </summary>
        public AppTableBase.FooterTextInfo FooterInfo { get; protected set; } = new FooterTextInfo("", "", "");

        /// <summary>
        /// Implementations add rows to AppTableRecordList; the project passed is Project.Current at
        /// construction time.
        /// </summary>
        protected abstract void CreateAppTableRecordList(Project project);
        /// <summary>
        /// 機器表カラムコレクション
        /// </summary>
        public ApplianceTableColumnContainer AppTableColumnContainer { get; }

        /// <summary>
        /// 機器表アイテムリスト
        /// </summary>
        public IList<IDictionary<ApplianceSpecItemKeys, object>> AppTableRecordList { get; }

        /// <summary>
        /// 帳票の種類(ファイル変換で使用)
        /// </summary>
        public ReportTypes ReportType { get; protected set; }

        /// <summary>
        /// 印刷用スタイルDictionary
        /// </summary>
        public IDictionary<ApplianceSpecItemKeys, ColumnStyle> ColumnStyleDictionary { 
            // Lazy getter: the first call fills the static field and later calls return the same
            // dictionary, including any changes a caller made to it.
            get
            {
                if (columnStyleDictionary == null)
                {
                    // "###,##0" gives a grouped integer (1234567 as "1,234,567"); "###,##0.0##"
                    // keeps one to three decimals (12 as "12.0", 3.14159 as "3.142");
                    // "###,##0.###" keeps zero to three (12 as "12", 12.25 as "12.25"). The second
                    // argument is printed for a missing value, "-" or nothing, and a true third
                    // argument leaves ExcelFormat empty.
                    columnStyleDictionary =
                        new Dictionary<ApplianceSpecItemKeys, ColumnStyle>()
                        {
                            {ApplianceSpecItemKeys.GenkiKubun, new ColumnStyle()}, //1,
                            {ApplianceSpecItemKeys.UchiCategory, new ColumnStyle()}, //2,
                            {ApplianceSpecItemKeys.UchiType, new ColumnStyle()}, //3,
                            {ApplianceSpecItemKeys.UchiKigou, new ColumnStyle()}, //4,
                            {ApplianceSpecItemKeys.UchiSisakuhinHinban, new ColumnStyle(formatSeparator, "")}, //5,
                            {ApplianceSpecItemKeys.UchiSetsubiKigo, new ColumnStyle()}, //6,
                            {ApplianceSpecItemKeys.UchiOptionHinban, new ColumnStyle()}, //7,
                            {ApplianceSpecItemKeys.SotoCategory, new ColumnStyle()}, //8,
                            {ApplianceSpecItemKeys.SotoType, new ColumnStyle()}, //9,
                            {ApplianceSpecItemKeys.SotoKigou, new ColumnStyle()}, //10,
                            {ApplianceSpecItemKeys.SotoSisakuhinHinban, new ColumnStyle(formatSeparator, replaceNullText)}, //11,
                            {ApplianceSpecItemKeys.SotoSetsubiKigo, new ColumnStyle(formatSeparator, replaceNullText)}, //12,
                            {ApplianceSpecItemKeys.SotoOptionHinban, new ColumnStyle()}, //13,
                            {ApplianceSpecItemKeys.OptionHinban, new ColumnStyle()}, //18,
                            {ApplianceSpecItemKeys.OptionName, new ColumnStyle()}, //19,
                            {ApplianceSpecItemKeys.OptionKikakuSetsubiKigo, new ColumnStyle()}, //20,
                            {ApplianceSpecItemKeys.RefrigerationCapacityHotWater, new ColumnStyle()}, //21,
                            {ApplianceSpecItemKeys.HeatingCapacityHotWater, new ColumnStyle()}, //22,
                            {ApplianceSpecItemKeys.ReiboCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //23,
                            {ApplianceSpecItemKeys.ReiboLatentHeat, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //24,
                            {ApplianceSpecItemKeys.ReiboSenseHeat, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //25,
                            {ApplianceSpecItemKeys.TotalHeatExchangeReiboCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //26,
                            {ApplianceSpecItemKeys.ReiboCapacitySeparateLH, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //27,
                            {ApplianceSpecItemKeys.ReiboCapacitySeparate, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //28,
                            {ApplianceSpecItemKeys.ReiboCorrectedReiboCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //29,
                            {ApplianceSpecItemKeys.ReiboTime, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //30,
                            {ApplianceSpecItemKeys.KanetsuCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //31,
                            {ApplianceSpecItemKeys.KanetsuLatentHeat, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //32,
                            {ApplianceSpecItemKeys.KanetsuSenseHeat, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //33,
                            {ApplianceSpecItemKeys.HoutanKanetsuCapacity, new ColumnStyle(formatSeparator, replaceNullText)}, //34,
                            {ApplianceSpecItemKeys.TotalHeatExchangeKanetsuCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //35,
                            {ApplianceSpecItemKeys.KanetsuCapacitySeparateLH, new ColumnStyle(formatSeparator, replaceNullText)}, //36,
                            {ApplianceSpecItemKeys.KanetsuCapacitySeparate, new ColumnStyle(formatSeparator, replaceNullText)}, //37,
                            {ApplianceSpecItemKeys.KanetsuCorrectedKanetsuCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //38,
                            {ApplianceSpecItemKeys.KanetsuHotWaterTemp, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //39,
                            {ApplianceSpecItemKeys.KanetsuWater, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //40,
                            {ApplianceSpecItemKeys.KanetsuTime, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //41,
                            {ApplianceSpecItemKeys.SuigamenNainonetsu, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //42,
                            {ApplianceSpecItemKeys.ReiboInputdenryoku, new ColumnStyle(formatSeparator1to3, "")}, //43,
                            {ApplianceSpecItemKeys.KanetsuInputdenryoku, new ColumnStyle(formatSeparator1to3, "")}, //44,
                            {ApplianceSpecItemKeys.Xryouteiri, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //45,
                            {ApplianceSpecItemKeys.Ryousin, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //46,
                            {ApplianceSpecItemKeys.Takanetsuyoryouteirifaninput, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //47,
                            {ApplianceSpecItemKeys.Takanetsuyoryouteiridoainput, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //48,
                            {ApplianceSpecItemKeys.Hyoujunmadoateryou, new ColumnStyle("", replaceNullText)}, //49,
                            {ApplianceSpecItemKeys.HyoujunNaibuteikouTei, new ColumnStyle(formatSeparator1to3, "")}, //50,
                            {ApplianceSpecItemKeys.RatekiNaibuteikou, new ColumnStyle(formatSeparator1to3, "")}, //51,
                            {ApplianceSpecItemKeys.RatekiNaibuteikouHosyou, new ColumnStyle(formatSeparator1to3, "")}, //52,
                            {ApplianceSpecItemKeys.OutdoorCirculatingPipingLength, new ColumnStyle(formatSeparator1to3, "")}, //53,
                            {ApplianceSpecItemKeys.OutdoorCirculatingPipingLengthMin, new ColumnStyle(formatSeparator1to3, "")}, //54,
                            {ApplianceSpecItemKeys.OutdoorCirculatingPipingLengthMax, new ColumnStyle(formatSeparator1to3, "")}, //55,
                            {ApplianceSpecItemKeys.OutdoorHeadDifference, new ColumnStyle(formatSeparator1to3, "")}, //56,
                            {ApplianceSpecItemKeys.OutdoorHeadDifferenceMax, new ColumnStyle(formatSeparator1to3, "")}, //57,
                            {ApplianceSpecItemKeys.OutdoorHeadDifferenceMin, new ColumnStyle(formatSeparator1to3, "")}, //58,
                            {ApplianceSpecItemKeys.HydraulicFlowRate, new ColumnStyle(formatSeparator1to3, "")}, //59,
                            {ApplianceSpecItemKeys.Gn, new ColumnStyle(formatSeparator1to3, "")}, //60,
                            {ApplianceSpecItemKeys.Gr, new ColumnStyle(formatSeparator1to3, "")}, //61,
                            {ApplianceSpecItemKeys.Jk, new ColumnStyle(formatSeparator1to3, "")}, //62,
                            {ApplianceSpecItemKeys.Kv, new ColumnStyle(formatSeparator1to3, "")}, //63,
                            {ApplianceSpecItemKeys.ISeicho, new ColumnStyle(formatSeparator1to3, "")}, //64,
                            {ApplianceSpecItemKeys.ZSeicho, new ColumnStyle(formatSeparator1to3, "")}, //65,
                            {ApplianceSpecItemKeys.ATei, new ColumnStyle(formatSeparator1to3, "")}, //66,
                            {ApplianceSpecItemKeys.ATeiHosei, new ColumnStyle(formatSeparator1to3, "")}, //67,
                            {ApplianceSpecItemKeys.RatekiTeiKaruHosei, new ColumnStyle(formatSeparator1to3, "")}, //68,
                            {ApplianceSpecItemKeys.LoadCapacityRatioHotWater, new ColumnStyle(formatSeparator1to3, "")}, //69,
                            {ApplianceSpecItemKeys.Hyoujunatsuryou, new ColumnStyle("", replaceNullText)}, //70,
                            {ApplianceSpecItemKeys.Hyoujunkoikiateryou, new ColumnStyle("", replaceNullText)}, //71,
                            {ApplianceSpecItemKeys.Gennekoikiateryou, new ColumnStyle("", replaceNullText)}, //72,
                            {ApplianceSpecItemKeys.SotoDestFrameSizeR, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //74,
                            {ApplianceSpecItemKeys.SotoDestFrameSizeL, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //75,
                            {ApplianceSpecItemKeys.CenterToCenter, new ColumnStyle()}, //76,
                            {ApplianceSpecItemKeys.BikouHozonKu, new ColumnStyle()}, //77,
                            {ApplianceSpecItemKeys.KijunzanryoChouryu, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //78,
                            {ApplianceSpecItemKeys.KijunzanryoBouzatsu, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //79,
                            {ApplianceSpecItemKeys.PowerSource, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //81,
                            {ApplianceSpecItemKeys.SotoDestFrameSizeW, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //82,
                            {ApplianceSpecItemKeys.SotoDestFrameSizeD, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //83,
                            {ApplianceSpecItemKeys.SotoDestFrameSizeH, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //84,
                            {ApplianceSpecItemKeys.SotoDestXOpeningWidth, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //85,
                            {ApplianceSpecItemKeys.SotoDestXOpeningHeight, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //86,
                            {ApplianceSpecItemKeys.SotoSupplyAirVolume, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //87,
                            {ApplianceSpecItemKeys.SotoExhaustAirVolume, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //88,
                            {ApplianceSpecItemKeys.SotoSupplyStaticPressure, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //89,
                            {ApplianceSpecItemKeys.SotoExhaustStaticPressure, new ColumnStyle(formatSeparator0to3, replaceNullText, true)}, //90,
                            {ApplianceSpecItemKeys.Kyoii, new ColumnStyle("", replaceNullText)}, //91,
                            {ApplianceSpecItemKeys.A, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //92,
                            {ApplianceSpecItemKeys.B, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //93,
                            {ApplianceSpecItemKeys.SupplyCirculatingFlow, new ColumnStyle(formatSeparator, replaceNullText)}, //94,
                            {ApplianceSpecItemKeys.ExhaustCirculatingFlow, new ColumnStyle(formatSeparator, replaceNullText)}, //95,
                            {ApplianceSpecItemKeys.SuiRyouHenkou, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //96,
                            {ApplianceSpecItemKeys.SuiteiOndou, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //97,
                            {ApplianceSpecItemKeys.NedanEkyouTokusei, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //98,
                            {ApplianceSpecItemKeys.NedanSeinou, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //99,
                            {ApplianceSpecItemKeys.NedanSeinouHosei, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //100,
                            {ApplianceSpecItemKeys.DryingCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //101,
                            {ApplianceSpecItemKeys.KanetsuKashoRyo, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //102,
                            {ApplianceSpecItemKeys.InputRyou1, new ColumnStyle("", replaceNullText)}, //103,
                            {ApplianceSpecItemKeys.InputRyou2, new ColumnStyle("", replaceNullText)}, //104,
                            {ApplianceSpecItemKeys.InputRyou3, new ColumnStyle("", replaceNullText)}, //105,
                            {ApplianceSpecItemKeys.InputRyou4, new ColumnStyle("", replaceNullText)}, //106,
                            {ApplianceSpecItemKeys.Fueltype, new ColumnStyle("", replaceNullText)}, //107,
                            {ApplianceSpecItemKeys.GsuKeisan, new ColumnStyle("", replaceNullText)}, //108,
                            {ApplianceSpecItemKeys.EnthalpyDifference, new ColumnStyle("", replaceNullText)}, //109,
                            {ApplianceSpecItemKeys.BTUConv, new ColumnStyle("", replaceNullText)}, //110,
                            {ApplianceSpecItemKeys.SupplyFanAirVolume, new ColumnStyle()}, //111,
                            {ApplianceSpecItemKeys.ExhaustFanAirVolume, new ColumnStyle()}, //112,
                            {ApplianceSpecItemKeys.Strecth, new ColumnStyle("", replaceNullText)}, //113,
                            {ApplianceSpecItemKeys.Length, new ColumnStyle("", replaceNullText)}, //73,
                            {ApplianceSpecItemKeys.FirstOutputStrecth, new ColumnStyle("", replaceNullText)}, //114,
                            {ApplianceSpecItemKeys.SecondOutputStrecth, new ColumnStyle("", replaceNullText)}, //115,
                            {ApplianceSpecItemKeys.CrossStrecht, new ColumnStyle("", replaceNullText)}, //116,
                            {ApplianceSpecItemKeys.A0, new ColumnStyle("", replaceNullText)}, //117,
                            {ApplianceSpecItemKeys.BbcInputCurrent, new ColumnStyle("", replaceNullText)}, //118,
                            {ApplianceSpecItemKeys.RtdReiboCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //119,
                            {ApplianceSpecItemKeys.RtdKanetsuCapacity, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //120,
                            {ApplianceSpecItemKeys.RtdRtraC0StandardFanStaticResistance, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //121,
                            {ApplianceSpecItemKeys.RtdAtaC0StandardFanStaticResistance, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //122,
                            {ApplianceSpecItemKeys.RatedCoolingPowerConsumption, new ColumnStyle(formatSeparator1to3, replaceNullText)}, //135,
                            {ApplianceSpecItemKeys.Remark, new ColumnStyle()}, //136,
                            {ApplianceSpecItemKeys.ExchangeHotWaterFlowKg, new ColumnStyle()}, //137,
                            {ApplianceSpecItemKeys.ExchangeHotWaterFlowL, new ColumnStyle()}, //138,
                            // 空調機器表・換気機器表の列マスタの列（番号、形式、能力、風量、台数）
                            {ApplianceSpecItemKeys.Number, new ColumnStyle()},
                            {ApplianceSpecItemKeys.整理番号, new ColumnStyle()},
                            {ApplianceSpecItemKeys.共通_型番, new ColumnStyle()},
                            {ApplianceSpecItemKeys.空調_冷房能力, new ColumnStyle(formatSeparator1to3, replaceNullText)},
                            {ApplianceSpecItemKeys.給気風量, new ColumnStyle(formatSeparator, replaceNullText)},
                            {ApplianceSpecItemKeys.排気風量, new ColumnStyle(formatSeparator, replaceNullText)},
                            {ApplianceSpecItemKeys.Count, new ColumnStyle(formatSeparator, replaceNullText)},
                            {ApplianceSpecItemKeys.機器台数, new ColumnStyle(formatSeparator, replaceNullText)},
                        };
                }

                // Keys not listed above are absent, so callers must use TryGetValue or ContainsKey
                // rather than the indexer for arbitrary spec keys.
                return columnStyleDictionary;
            }
        }

        /// <summary>
        /// 印刷用の空白の詳細を作る
        /// </summary>
        /// <returns>印刷用の空白の詳細</returns>
        protected IDictionary<ApplianceSpecItemKeys, object> CreatePrintBlankDetail()
        {
            // Builds a row with an empty string for every output column, so a blank line prints as
            // empty cells instead of the "-" placeholder used for missing values.
            var result = new Dictionary<ApplianceSpecItemKeys, object>();

            //area  印刷・CAD帳票
            foreach (ApplianceTableColumn col in this.AppTableColumnContainer.Items.Where(item => item.IsOutput))
            {
                // Dictionary.Add throws if two output columns share a SpecItemKey, so each key may
                // appear at most once among output columns.
                result.Add(col.SpecItemKey, "");
            }

            // A fresh dictionary on each call, so callers can add it to AppTableRecordList more
            // than once without rows sharing state.
            return result;
        }

        /// <summary>
        /// フォーム印刷⇒_itemInfo_FormPrintDesign.js
        /// CAD印刷 ⇒PrintJikuNoteBuilder.java
        /// </summary>
        /// <param name="isValue">値</param>
        /// <returns>true:〇,false:なにも出力しない</returns>
        public static string GetBoolString(bool isValue)
        {
            // False yields null, not an empty string, so callers can apply ?? to pick their own
            // text, as the two-argument overload does.
            if (isValue == false)
            {
                return null;
            }
            else
            {
                // True always prints the circle mark.
                return "〇";
            }
        }

        /// <summary>
        /// フォーム印刷⇒_itemInfo_FormPrintDesign.js
        /// CAD印刷 ⇒PrintJikuNoteBuilder.java
        /// </summary>
        /// <param name="isValue">値</param>
        /// <param name="falseString">偽文字列</param>
        /// <returns>真文字列／偽文字列</returns>
        public static string GetBoolString(bool isValue, string falseString)
        {
            // Example: GetBoolString(false, "-") returns "-"; GetBoolString(true, "-") returns
            // "〇".
            return GetBoolString(isValue) ?? falseString;
        }

        /// <summary>
        /// 機種名の備考欄用文字列取得
        /// </summary>
        /// <param name="appSpec"></param>
        /// <param name="isOutputModelNumber"></param>
        /// <returns></returns>
        protected string GetRemark(ApplianceSpec appSpec, bool isOutputModelNumber)
        {
            // Starts from the appliance's own remark; when the flag is false that text is returned
            // unchanged.
            var remark = appSpec.GetStringValue(ApplianceSpecItemKeys.Remark);
            if (isOutputModelNumber)
            {
                // SotoOptionHinban comes first and SotoKigou second, which fixes their order in
                // the joined text.
                string[] targetColumns = { appSpec.GetStringValue(ApplianceSpecItemKeys.SotoOptionHinban), appSpec.GetStringValue(ApplianceSpecItemKeys.SotoKigou) };
                // Blank or whitespace entries are dropped before joining, so no stray separator
                // appears: "X1" and "" give "X1", while "X1" and "Y2" give "X1、Y2".
                string modelNumber = string.Join("、", targetColumns.Where(item => !string.IsNullOrWhiteSpace(item)).ToList());

                // With both values blank the join is empty and the remark is left as it was.
                if (!string.IsNullOrEmpty(modelNumber))
                {
                    // Example: model text "X1、Y2" and remark "note" give "X1、Y2 note"; a null
                    // remark gives "X1、Y2 " with a trailing space.
                    remark = modelNumber + " " + remark;
                }
            }

            return remark;
        }

        /// <summary>
        /// 給気Ｖ
        /// </summary>
        /// <param name="project"></param>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        public static decimal? GetSupplyAirVolume(Project project, ApplianceInfo appInfo)
        {
            //設計基礎.風量仕様値より
            //1:機器仕様
            //2:設計風量＋静圧
            var vsystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);

            // Spec mode reads the appliance's stored supply air volume; the system looked up above
            // is used only in the design-volume branch.
            if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.機器仕様)
            {
                return appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoSupplyAirVolume);
            }
            else if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.設計風量_静圧)
            {
                // If the lookup yields no system, the null-conditional gives null instead of
                // throwing.
                return vsystem?.SupplyAirVolume;
            }

            // Any AirVolumeOutput value other than the two handled gives null, which the styles
            // above print as their missing-value text.
            return null;
        }

        /// <summary>
        /// 風量（機器仕様の給排気区分から）
        /// </summary>
        /// <param name="project"></param>
        /// <param name="spec">機器仕様</param>
        /// <param name="airSectionType">系統の給排気区分</param>
        /// <returns></returns>
        public static decimal? GetAirVolume(Project project, ApplianceSpec spec, VSystemAirSectionTypes airSectionType)
        {
            //設計基礎.風量仕様値より
            //1:機器仕様（機器の風量）
            //2:設計風量＋静圧（機器に記録した設計風量）
            if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.機器仕様)
            {
                // Unlike the ApplianceInfo overloads, this one reads only the spec, letting the
                // spec choose the value for the given supply or exhaust section.
                return spec.GetAirVolume(airSectionType);
            }
            else if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.設計風量_静圧)
            {
                // Design mode returns the design volume recorded on the appliance spec, not a
                // value read from a ventilation system.
                return spec.GetDesigningAirVolume(airSectionType);
            }
            // Null for any other output setting.
            return null;
        }

        /// <summary>
        /// 風量
        /// </summary>
        /// <param name="project"></param>
        /// <param name="appInfo"></param>
        /// <param name="isSupply"></param>
        /// <returns></returns>
        public static decimal? GetAirVolume(Project project, ApplianceInfo appInfo, bool isSupply)
        {
            //設計基礎.風量仕様値より
            //1:機器仕様
            //2:設計風量＋静圧
            if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.機器仕様)
            {
                // The flag picks supply or exhaust air volume from the appliance spec.
                return isSupply
                    ? appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoSupplyAirVolume)
                    : appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoExhaustAirVolume);
            }
            else if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.設計風量_静圧)
            {
                // A null VSystemUid is looked up as Guid.Empty.
                var vsystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);
                // A missing system gives null for either direction.
                return isSupply ? vsystem?.SupplyAirVolume : vsystem?.ExhaustAirVolume;
            }
            // Null for any other output setting.
            return null;
        }

        /// <summary>
        /// 給気静圧
        /// </summary>
        /// <param name="project"></param>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        public static decimal? GetSupplyStaticPressure(Project project, ApplianceInfo appInfo)
        {
            //設計基礎.風量仕様値より
            //1:機器仕様
            //2:設計風量＋静圧
            if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.機器仕様)
            {
                // Spec mode reads the supply static pressure stored on the appliance.
                return appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoSupplyStaticPressure);
            }
            else if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.設計風量_静圧)
            {
                // Same lookup rule as GetAirVolume: a null VSystemUid becomes Guid.Empty.
                var vsystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);
                // Design mode uses the system's designing static pressure; a missing system gives
                // null.
                return vsystem?.DesigningStaticPressure;
            }
            // Null for any other output setting.
            return null;
        }

        /// <summary>
        /// 静圧
        /// </summary>
        /// <param name="project"></param>
        /// <param name="appInfo"></param>
        /// <param name="isSupply"></param>
        /// <returns></returns>
        public static decimal? GetStaticPressure(Project project, ApplianceInfo appInfo, bool isSupply)
        {
            //設計基礎.風量仕様値より
            //1:機器仕様
            //2:設計風量＋静圧
            if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.機器仕様)
            {
                // The flag picks the supply or exhaust static pressure from the appliance spec.
                return isSupply
                    ? appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoSupplyStaticPressure)
                    : appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.SotoExhaustStaticPressure);
            }
            else if (project.BuildingInfo.AirVolumeOutput == AirVolumeOutput.設計風量_静圧)
            {
                // A null VSystemUid is looked up as Guid.Empty.
                var vsystem = project.VContainer.Systems.TryItem(appInfo.VSystemUid ?? Guid.Empty);
                // Supply and exhaust both return the system's single designing static pressure; a
                // missing system gives null.
                return vsystem?.DesigningStaticPressure;
            }
            // Null for any other output setting.
            return null;
        }

        /// <summary>
        /// フッター情報を保持するクラス
        /// </summary>
        public class FooterTextInfo
        {
            /// <summary>
            /// フッター最大行数
            /// </summary>
            public static readonly int footerMaxRow = 20;

            /// <summary>
            /// フッターデフォルト行数
            /// </summary>
            public static readonly int footerDafaultRow = 5;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="textLeft">左文字列</param>
            /// <param name="textCenter">中央文字列</param>
            /// <param name="textRight">右文字列</param>
            public FooterTextInfo(string textLeft, string textCenter, string textRight)
            {
                // Each side is split and trimmed on its own, so the three lists can differ in
                // length; GetMaxRow gives the row count the footer needs.
                this.LeftList = GetFooterString(textLeft);
                this.CenterList = GetFooterString(textCenter);
                this.RightList = GetFooterString(textRight);
            }

            /// <summary>
            /// 左文字列リスト
            /// </summary>
            public IList<string> LeftList { get; }

            /// <summary>
            /// 中央文字列リスト
            /// </summary>
            public IList<string> CenterList { get; }

            /// <summary>
            /// 右文字列リスト
            /// </summary>
            public IList<string> RightList { get; }

            /// <summary>
            /// フッター文字取得
            /// </summary>
            /// <param name="footerString">文字列</param>
            /// <returns></returns>
            private List<string> GetFooterString(string footerString)
            {
                // Null, empty or whitespace-only text gives an empty list, so that side takes no
                // rows.
                if (string.IsNullOrWhiteSpace(footerString))
                {
                    // A new list each time, so the three sides never share one instance.
                    return new List<string>();
                }

                // Splits only on Environment.NewLine, so text using another line break style stays
                // on one line; StringSplitOptions.None keeps blank lines in the middle.
                var resultList = new List<string>(footerString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));

                // 後尾改行対策
                for (var i = resultList.Count - 1; i >= 0; i--)
                {
                    // Scans from the end and stops at the first non-blank line; leading and inner
                    // blank lines are kept.
                    if (!string.IsNullOrWhiteSpace(resultList[i]))
                    {
                        // 空白でないものが見つかったら終了
                        break;
                    }

                    // Example: "a" + NewLine + "b" + NewLine + NewLine becomes ["a", "b", "", ""],
                    // and this loop drops the last two, leaving ["a", "b"].
                    resultList.RemoveAt(i);
                }

                // 最大行を超えた場合には末尾を削除
                if (resultList.Count > footerMaxRow)
                {
                    // Removes from the end down to index footerMaxRow, keeping the first 20 lines;
                    // 23 lines become 20.
                    for (var i = resultList.Count - 1; i >= footerMaxRow; i--)
                    {
                        resultList.RemoveAt(i);
                    }
                }

                // Holds at most footerMaxRow entries, and its last entry is never blank.
                return resultList;
            }

            /// <summary>
            /// フッターの最大行を取得する
            /// </summary>
            /// <returns></returns>
            public int GetMaxRow()
            {
                // Starting at 0 means a footer with three empty sides reports zero rows.
                int maxRow = 0;

                maxRow = Math.Max(maxRow, this.LeftList.Count);
                maxRow = Math.Max(maxRow, this.CenterList.Count);
                maxRow = Math.Max(maxRow, this.RightList.Count);

                // Never above footerMaxRow, since each list was cut to that length.
                return maxRow;
            }
        }

        /// <summary>
        /// Print style for one column: the number pattern, a separate pattern for spreadsheet
        /// output, and the text printed when the value is missing.
        /// </summary>
        public class ColumnStyle
        {
            /// <summary>
            /// The default style has no number pattern, an empty missing-value text, and matching
            /// Format and ExcelFormat.
            /// </summary>
            public ColumnStyle()
                : this("", "", false)
            {
            }

            /// <summary>
            /// Non-CAD style, so ExcelFormat ends up equal to format.
            /// </summary>
            public ColumnStyle(string format, string replaceNullText)
                : this(format, replaceNullText, false)
            {
            }

            /// <summary>
            /// When isCadFormat is true, Format keeps the pattern but ExcelFormat becomes empty, so
            /// spreadsheet output gets no custom number format for that column.
            /// </summary>
            public ColumnStyle(string format, string replaceNullText, bool isCadFormat)
            {
                Format = format;
                ReplaceNullText = replaceNullText;
                // Non-CAD styles use the same pattern for print and spreadsheet output and return
                // here.
                if(!isCadFormat)
                {
                    // 書式と同じ
                    ExcelFormat = format;
                    return;
                }
                // javaはC#と異なる書式で実装しているため
                // エクセル出力時はカスタム書式はすべてから文字列で出力する
                ExcelFormat = "";
            }

            /// <summary>
            /// Number pattern for printed output; an empty string means no pattern.
            /// </summary>
            public string Format { get; }
            /// <summary>
            /// Pattern for spreadsheet output; equal to Format except for CAD styles, where it is
            /// empty.
            /// </summary>
            public string ExcelFormat { get; }
            /// <summary>
            /// Text printed in place of a missing value, "-" or an empty string in the shared style
            /// map.
            /// </summary>
            public string ReplaceNullText { get; }
        }
    }
}
