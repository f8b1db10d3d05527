/*
 * Builds the mechanical ventilation summary table: one row per room of the current project, each
 * row a dictionary from a HeaderCols index to a cell value. The constructor stores the rows from
 * GenerateTableRecortList, which is public and static so the necessary-ventilation summary can
 * show the same rows. ColumnNames gives the HeaderCols names in value order to head those columns.
 * The enum's member order therefore fixes both the dictionary keys and the headings, and
 * reordering it shifts every column together.
 */
using Belnedex.ExBook.EC;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;

namespace Belnedex.Seacd.Report
{
    /// <summary>
    /// 機械換気量表。
    /// </summary>
    public class VentilationSummaryReport : SummaryReportBase
    {
        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="pageNumber">ページ番号。</param>
        /// <param name="reportBase">帳票描画ベース。</param>
        /// <param name="templateFileName">テンプレートファイル名。</param>
        public VentilationSummaryReport(PageNumber pageNumber, IReport reportBase, string templateFileName)
            : base(pageNumber, reportBase, templateFileName)
        {
            // Rows are generated once, at construction, from Project.Current, so rooms changed
            // afterwards are not reflected in this report instance.
            this.tableRecordList = GenerateTableRecortList();
        }
        #endregion

        /// <summary>
        /// 列名（HeaderCols の名前、列番号の順）。必要換気量集計表の列見出しにも使います。
        /// </summary>
        public static string[] ColumnNames => Enum.GetNames(typeof(HeaderCols));

        /// <summary>
        /// 表レコードリストを生成します。必要換気量集計表も同じ行を表示します。
        /// </summary>
        public static List<IDictionary<int, object>> GenerateTableRecortList()
        {
            List<IDictionary<int, object>> tableRecordList = new List<IDictionary<int, object>>();

            // Row order follows Project.Current.RoomContainer.Items; an empty container gives an
            // empty list.
            foreach (Room room in Project.Current.RoomContainer.Items)
            {
                VentilationRowItem rowItem =
                    new VentilationRowItem(room);
                // Only the dictionary is kept; the row item is discarded once its values are
                // built.
                tableRecordList.Add(rowItem.ColValueDic);
            }

            return tableRecordList;
        }

        #region 表レコードアイテムクラス
        #region 表レコードアイテム基底クラス
        /// <summary>
        /// 表レコードアイテム基底クラス
        /// </summary>
        private abstract class VentilationRowItemBase
        {
            #region プロパティ
            /// <summary>
            /// ColIndex:Valueのディクショナリーを取得します。
            /// </summary>
            public IDictionary<int, object> ColValueDic
            {
                // Each row class fills this once in its constructor, and the protected setter
                // limits assignment to derived row classes.
                get;
                protected set;
            }
            #endregion

            #region コンストラクタ
            /// <summary>
            /// 新しいインスタンスを初期化します。
            /// </summary>
            protected VentilationRowItemBase()
            {
            }
            #endregion
        }
        #endregion

        #region 室の行アイテムクラス
        /// <summary>
        /// 室の行アイテムクラス
        /// </summary>
        private class VentilationRowItem : VentilationRowItemBase
        {
            #region コンストラクタ
            /// <summary>
            /// 新しいインスタンスを初期化します。
            /// </summary>
            /// <param name="room">室。</param>
            public VentilationRowItem(Room room)
            {
                Dictionary<int, object> dic = new Dictionary<int, object>();
                // Keys are HeaderCols values cast to int, from 0 to 27, and the trailing numbers
                // mark some of them. Dictionary.Add throws on a repeated key, so each column may
                // be added at most once. A room without a floor gets a null floor name.
                dic.Add((int)HeaderCols.階, room.Floor?.Name); // 0
                dic.Add((int)HeaderCols.室名, room.Name);
                dic.Add((int)HeaderCols.床面積, room.Area);
                dic.Add((int)HeaderCols.天井高, room.CeilingHeight);
                dic.Add((int)HeaderCols.室容積, room.Volume);
                // The four ventilation-method columns compare the same VentilationType against
                // four different values, so at most one of them passes true to GetBoolString.
                dic.Add((int)HeaderCols.換気方式_第1種, AppTableBase.GetBoolString(room.Ventilation.VentilationType == ModelConstants.VentilationTypes.一種)); // 5
                dic.Add((int)HeaderCols.換気方式_第2種, AppTableBase.GetBoolString(room.Ventilation.VentilationType == ModelConstants.VentilationTypes.二種));
                dic.Add((int)HeaderCols.換気方式_第3種, AppTableBase.GetBoolString(room.Ventilation.VentilationType == ModelConstants.VentilationTypes.三種));
                dic.Add((int)HeaderCols.換気方式_自然換気, AppTableBase.GetBoolString(room.Ventilation.VentilationType == ModelConstants.VentilationTypes.自然換気));
                dic.Add((int)HeaderCols.人員換気量_1人当りの占有面積, room.Ventilation.PeopleDensity);
                dic.Add((int)HeaderCols.人員換気量_人数, room.Ventilation.PeopleCount); // 10
                dic.Add((int)HeaderCols.人員換気量_1人当りの換気量, room.Ventilation.PeopleAirVolume); // 11
                dic.Add((int)HeaderCols.人員換気量_換気量1Q1, room.Ventilation.TotalPeopleVentilationVolume);
                dic.Add((int)HeaderCols.換気回数_換気量回数, room.Ventilation.VentilationCount);
                dic.Add((int)HeaderCols.換気回数_換気量2Q2, room.Ventilation.TotalCountVentilationVolume);
                dic.Add((int)HeaderCols.無窓居室占有面積_一人当たりの占有面積, room.Ventilation.OccupancyAreaPerPerson); // 15
                // The effective ventilation volume is computed from the room by RoomVentilation
                // rather than read from a stored property.
                dic.Add((int)HeaderCols.無窓居室占有面積_有効換気量, RoomVentilation.GetEffectiveVentilationVolume(room));
                dic.Add((int)HeaderCols.特殊換気_換気量Q3, room.Ventilation.SpecialVentilationValue);
                // Index 18 is added only when a special ventilation type is set. A reader of
                // ColValueDic therefore cannot assume every index from 0 to 27 is present.
                if (room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType != null)
                {
                    dic.Add((int)HeaderCols.特殊換気_計算方法, room.Ventilation.SpecialVentilationDetail?.SpecialVentilationType.DisplayName()); // 18
                }
                dic.Add((int)HeaderCols.特殊換気_備考, room.Ventilation.SpecialVentilationLocation); // 19

                dic.Add((int)HeaderCols.必要換気量, room.Ventilation.NecessaryVentilationVolume);
                dic.Add((int)HeaderCols.設計換気量Q4, room.Ventilation.DesigningVentilationVolume);
                // Non-living rooms show the non-living flag and a dash in the three sick-house
                // value columns. Living rooms show a dash in the flag column and the actual count,
                // volume and judgment. Both branches add the same four keys, 22 to 25.
                if (room.IsNonLiving)
                {
                    dic.Add((int)HeaderCols.シックハウス_非居室, AppTableBase.GetBoolString(true));
                    dic.Add((int)HeaderCols.シックハウス_必要換気回数, "－");
                    dic.Add((int)HeaderCols.シックハウス_必要換気量3Q5, "－"); // 24
                    dic.Add((int)HeaderCols.シックハウス_判定, "－");
                }
                else
                {
                    dic.Add((int)HeaderCols.シックハウス_非居室, "－");
                    dic.Add((int)HeaderCols.シックハウス_必要換気回数, room.Ventilation.SickHouseVentilationCount);
                    dic.Add((int)HeaderCols.シックハウス_必要換気量3Q5, room.Ventilation.SickHouseVentilationVolume);
                    dic.Add((int)HeaderCols.シックハウス_判定, AppTableBase.GetBoolString(room.Ventilation.IsSickHouseJudge, "×"));
                }
                List<string> appNumberList = new List<string>();
                // Collects the AppNumber of each ventilation system that GetVSystems returns for
                // this room's Uid and joins them with "、". Systems numbered X1 and X2 give
                // "X1、X2"; no systems give an empty string.
                foreach (VSystem item in Project.Current.GetVSystems(room.Uid))
                {
                    appNumberList.Add(item.AppNumber);
                }
                dic.Add((int)HeaderCols.機器番号, String.Join("、", appNumberList));
                // The remarks column is always added, with a null value, so index 27 exists in
                // every row.
                dic.Add((int)HeaderCols.備考, null);
                ColValueDic = dic;
            }
            #endregion
        }
        #endregion
        #endregion

        /// <summary>
        /// ヘッダー列
        /// </summary>
        private enum HeaderCols
        {
            /// <summary>
            /// （階）
            /// </summary>
            階,
            /// <summary>
            /// 室名
            /// </summary>
            室名,
            /// <summary>
            /// 床面積
            /// </summary>
            床面積,
            /// <summary>
            /// 天井高
            /// </summary>
            天井高,
            /// <summary>
            /// 室容積
            /// </summary>
            室容積,
            /// <summary>
            /// 換気方式\n第1種
            /// </summary>
            換気方式_第1種,
            /// <summary>
            /// 換気方式\n第2種
            /// </summary>
            換気方式_第2種,
            /// <summary>
            /// 換気方式\n第3種
            /// </summary>
            換気方式_第3種,
            /// <summary>
            /// 換気方式\n自然換気
            /// </summary>
            換気方式_自然換気,
            /// <summary>
            /// 人員換気量\n1人当りの占有面積
            /// </summary>
            人員換気量_1人当りの占有面積,
            /// <summary>
            /// 人員換気量\n人数
            /// </summary>
            人員換気量_人数,
            /// <summary>
            /// 人員換気量\n1人当りの換気量 
            /// </summary>
            人員換気量_1人当りの換気量,
            /// <summary>
            /// 人員換気量\n換気量Q1
            /// </summary>
            人員換気量_換気量1Q1,
            /// <summary>
            /// 換気回数\n換気回数
            /// </summary>
            換気回数_換気量回数,
            /// <summary>
            /// 換気回数\n換気量Q2
            /// </summary>
            換気回数_換気量2Q2,
            /// <summary>
            /// 無窓居室 1人当りの占有面積
            /// </summary>
            無窓居室占有面積_一人当たりの占有面積,
            /// <summary>
            /// 無窓居室 有効換気量
            /// </summary>
            無窓居室占有面積_有効換気量,
            /// <summary>
            /// 特殊換気\n換気量Q3
            /// </summary>
            特殊換気_換気量Q3,
            /// <summary>
            /// 特殊換気\n計算方法
            /// </summary>
            特殊換気_計算方法,
            /// <summary>
            /// 特殊換気\n備考
            /// </summary>
            特殊換気_備考,
            /// <summary>
            /// 必要換気量
            /// </summary>
            必要換気量,
            /// <summary>
            /// 室の機械換気量\n設計機械換気量Q4
            /// </summary>
            設計換気量Q4,
            /// <summary>
            /// シックハウス\n非居室
            /// </summary>
            シックハウス_非居室,
            /// <summary>
            /// シックハウス\n必要換気回数
            /// </summary>
            シックハウス_必要換気回数,
            /// <summary>
            /// シックハウス\n必要換気量3Q5
            /// </summary>
            シックハウス_必要換気量3Q5,
            /// <summary>
            /// シックハウス\n判定
            /// </summary>
            シックハウス_判定,
            /// <summary>
            /// 機器番号
            /// </summary>
            機器番号,
            /// <summary>
            /// 備考
            /// </summary>
            備考,
        }
    }
}
