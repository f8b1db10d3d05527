/*
 * Builds, caches and numbers three lists of ErrorInfo entries for the current project: one for the
 * ventilation airflow drawing, one for air-conditioning system selection and one for ventilation
 * equipment selection. Each list comes from a Create method that walks the containers of
 * Project.Current and calls per-object check methods, which append entries carrying a level (情報 or
 * 注意), one of the static messages and a link to the offending object. Each Get method builds its
 * list once, numbers the entries with SetNumber and stores them, and keeps returning the stored
 * list until ClearCache resets the update flags. The constructor wraps each Get method in a
 * TaskCallBack so callers can request a list through that wrapper, and TaskClose closes all three
 * wrappers. GetMaxErrorLevel reduces any list to None, 情報 or 注意 for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using Belnedex.Seacd.Logic;
using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 不備情報
    /// </summary>
    public class ErrorInfoContainer : EntityBase
    {
        // 図面作成
        static readonly string 換気エアフロー_換気機器番号重複 = "換気機器番号が重複しています。";
        /// <summary>
        /// The airflow drawing messages are assigned to Description unchanged; none of them has a
        /// format placeholder, so they must not be passed through String.Format.
        /// </summary>
        static readonly string 換気エアフロー_ガラリ器具番号重複 = "ガラリ器具番号が重複しています。";
        static readonly string 換気エアフロー_重なり = "オブジェクトが重なっています。";
        static readonly string 換気エアフロー_ノードフロー線未接続 = "ノードにフロー線が接続されていません。";
        static readonly string 換気エアフロー_ノードフロー線双方向接続 = "ノードの同じ接点に双方向のフロー線が接続されています。";
        static readonly string 換気エアフロー_フロー線未接続 = "未接続のフロー線があります。";
        static readonly string 換気エアフロー_風量空欄 = "ノードの風量が空欄です。";
        static readonly string 換気エアフロー_出力範囲外 = "出力範囲外に触れているオブジェクトがあります。";
        static readonly string 換気エアフロー_室未配置 = "エアフロー図に配置していない室があります。";

        // 空調選定
        static readonly string 空調_室未設定 = "系統に室が設定されていません。";
        /// <summary>
        /// The air-conditioning messages are used by the system, room, correction, capacity and
        /// indoor-unit checks below; only 空調_最大室内機台数 takes an argument.
        /// </summary>
        static readonly string 空調_非空調室設置 = "非空調室が設定されています。";
        static readonly string 空調_設計用屋内条件不一致 = "異なる設計用屋内条件の室が設定されています。";
        static readonly string 空調_パッケージ型系統への外気処理機設置 = "マルチエアコン以外の空調系統に外気処理機が所属しています。";
        static readonly string 空調_機器メーカー不一致 = "室外機と外気処理機のメーカーが異なります。";
        static readonly string 空調_機器種類不一致 = "室外機と外気処理機の機器種類が異なります。";
        static readonly string 空調_必要能力計算結果 = "設計用屋外条件、設計用屋内条件、室負荷のいずれかが入力されていません。";
        static readonly string 空調_室外機設置階設定なし = "室外機の設置階が設定されていません。";
        static readonly string 空調_相当配管長高低差未入力 = "相当配管長または高低差が入力されていません。";
        static readonly string 空調_相当配管長高低差範囲外 = "相当配管長または高低差が範囲外です。";
        static readonly string 空調_相当配管長高低差補正係数未入力 = "相当配管長高低差による補正係数の冷房または暖房が入力されていません。";
        static readonly string 空調_屋外温度補正係数未入力 = "屋外温度補正係数の冷房または暖房が入力されていません。";
        static readonly string 空調_経年_能力補償補正係数未入力 = "経年係数または能力補償係数が入力されていません。";
        static readonly string 空調_室内温度補正係数未入力 = "室内温度補正係数の冷房または暖房が入力されていません。";
        static readonly string 空調_室外機冷房能力下限 = "室外機の冷房能力が必要能力(定格)を下回っています。";
        static readonly string 空調_室外機暖房能力下限 = "室外機の暖房能力が必要能力(定格)を下回っています。";
        static readonly string 空調_室内機合計冷房能力上限 = "室内機の合計冷房能力が室外機の合計冷房能力を上回っています。";
        static readonly string 空調_室内機合計暖房能力上限 = "室内機の合計暖房能力が室外機の合計暖房能力を上回っています。";
        static readonly string 空調_室内機未設定 = "室に空調機が設定されていません。";
        static readonly string 空調_室内機冷房能力下限 = "室内機の冷房能力が必要能力(定格)を下回っています。";
        static readonly string 空調_室内機暖房能力下限 = "室内機の暖房能力が必要能力(定格)を下回っています。";
        /// <summary>
        /// The only message with a {0} placeholder; GetIndoorUnitCountErrorItems fills it with the
        /// connectable unit limit, so a limit of 8 shows as 接続可能台数(8台).
        /// </summary>
        static readonly string 空調_最大室内機台数 = "室内機の合計台数が接続可能台数({0}台)を超えています。";
        static readonly string 空調_接続容量比最小 = "接続容量比が系統で設定した最小接続容量比を下回っています。";
        static readonly string 空調_接続容量比最大 = "接続容量比が系統で設定した最大接続容量比を上回っています。";
        static readonly string 空調_室外機未設定 = "空調系統に室外機システムが設定されていません。";

        // 換気選定表
        static readonly string 換気_機器番号重複 = "機器番号が重複しています。";
        /// <summary>
        /// The ventilation selection messages are used by GetVSystemErrorInfos and by the VSystem
        /// overload of AddDuplicationVAppNumberErrorInfo.
        /// </summary>
        static readonly string 換気_機器未選定 = "換気機器が選定されていません。";
        static readonly string 換気_機器風量 = "機器風量×台数が設計風量を下回っています。";
        static readonly string 換気_機器機外静圧 = "機器静圧が設計静圧を下回っています。";
        static readonly string 換気_エンタルピー交換効率 = "エンタルピー交換効率が、換気対象室の設計エンタルピー交換効率を下回っています。";
        static readonly string 換気_温度交換効率 = "温度交換効率が、換気対象室の設計顕熱交換効率を下回っています。";


        /// <summary>
        /// Holds the airflow list last stored by GetVAirflowErrorInfos; it stays null until a build
        /// finishes without throwing, and a later failed build leaves the earlier list in place.
        /// </summary>
        IEnumerable<ErrorInfo> vAirflowErrorInfos;
        /// <summary>
        /// Set true as soon as a build starts and reset only by ClearCache; while it is true,
        /// GetVAirflowErrorInfos returns the stored list without touching the project.
        /// </summary>
        bool vAirflowErrorInfosUpdated;

        /// <summary>
        /// 換気エアフロー図の不備情報リストを作成します。
        /// </summary>
        /// <returns>不備情報リスト</returns>
        IEnumerable<ErrorInfo> CreateVAirflowErrorInfos()
        {
            List<ErrorInfo> infos = new List<ErrorInfo>();
            var project = Project.Current;

            // When the airflow container reports no airflow data, an empty list is returned, so no
            // node, line or unplaced-room entries are produced at all.
            if (!project.VAirflowContainer.IsAirflowData) return infos;

            // 全ノードのVApp番号リスト
            var vAppNumberDic = CreateVAppNumberDicVAirflow();

            // The app-number dictionary is built once across every sheet, so duplicate numbers are
            // found between sheets, while the overlap dictionaries below are rebuilt per sheet so
            // only items on the same sheet can overlap.
            foreach (var sheet in project.VAirflowContainer.Sheets)
            {
                // ノードのノード番号リスト
                var nodes = project.VAirflowContainer.Nodes.Where(x => x.SheetUid == sheet.Uid);

                // シート毎のタイプと位置辞書
                var nodeTypeAndLocationDic = CreateNodeTypeAndLocationDic(nodes);
                // Every node on the sheet is checked against both dictionaries; each member of a
                // duplicate or overlapping group gets its own entry, so two nodes stacked on one
                // spot give two overlap entries.
                foreach (var node in nodes)
                {
                    infos.AddRange(GetNodeErrorInfos(node, vAppNumberDic, nodeTypeAndLocationDic));
                }

                // 線の不備情報 / シート毎
                var lines = project.VAirflowContainer.Lines.Where(x => x.SheetUid == sheet.Uid);
                // Lines are grouped by their full vertex sequence, so two lines overlap only when
                // all of their vertices match in the same order.
                var lineLocationDic = CreateLineLocationDic(lines);
                foreach (var line in lines)
                {
                    infos.AddRange(GetLineErrorInfos(line, lineLocationDic));
                }
            }

            // 室の不備情報
            int count = project.RoomContainer.Items.Count(x => project.VAirflowContainer.GetRoomNode(x) == null && x.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気);
            // Counts rooms that have no node in the airflow drawing, leaving out rooms whose
            // ventilation type is 自然換気; the count yields one summary entry rather than one entry
            // per room.
            if (count > 0)
            {
                // The entry gets a fresh Guid because it stands for no single object; its source
                // text is the count with 室 appended, so three unplaced rooms give "3室".
                infos.Add(new ErrorInfo(Guid.NewGuid(), count.ToString() + "室")
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気エアフロー_室未配置
                });
            }
            return infos;
        }

        /// <summary>
        /// ノードの不備情報リストを取得します。
        /// </summary>
        /// <param name="node">Vノードの</param>
        /// <param name="vAppNumberDic"></param>
        /// <param name="nodeTypeAndLocationDic"></param>
        /// <returns></returns>
        IList<ErrorInfo> GetNodeErrorInfos(VAirflowNode node, Dictionary<string, List<VAirflowNode>> vAppNumberDic, Dictionary<string, List<VAirflowNode>> nodeTypeAndLocationDic)
        {
            // The checks run in a fixed order and each one may add its own entry, so one node can
            // carry several entries, for example a duplicated number together with an empty air
            // volume.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // Vノード番号重複エラーリストを追加する
            AddDuplicationVAppNumberErrorInfo(items, node, vAppNumberDic);

            // ガラリ器具番号重複エラーリストを追加する
            AddDuplicationGarariAppNumberErrorInfo(items, node, vAppNumberDic);

            // 位置重なりエラーを追加する
            var nodeTypeAndLocationKey = GetNodeTypeAndLocationKey(node);
            // The key is built by the same function used to fill the sheet dictionary, so a group
            // of two or more means at least one other node shares this node's key on the sheet.
            if (nodeTypeAndLocationDic.ContainsKey(nodeTypeAndLocationKey) && nodeTypeAndLocationDic[nodeTypeAndLocationKey].Count >= 2)
            {
                items.Add(new ErrorInfo(node.Uid, node)
                {
                    Level = ErrorInfo.Levels.注意,
                    Description = 換気エアフロー_重なり,
                    SheetUid = node.SheetUid
                });
            }

            var container = Project.Current.VAirflowContainer;
            // Text nodes skip the connection checks; they are still checked below for an empty air
            // volume and for lying outside the output range.
            if (node.NodeType != VAirflowNode.NodeTypes.TextNode)
            {
                // Turns true once any junction of the node has at least one connected line; a node
                // with no junctions at all keeps it false.
                bool hasConnectedLine = false;
                // The same call with GateTypes.None is made in IsOutOfPaperSize, where the
                // returned junctions are then split by their 入口 and 出口 gate types.
                var junctions = container.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);
                foreach (var junction in junctions)
                {
                    var lines = container.GetConnectedLines(junction);

                    // ノードにフロー線が繋がっていない
                    if (lines.Any()) hasConnectedLine = true;

                    // ノードの同じ所に双方向から線が繋がっている場合
                    if (lines.Any(item => item.StartJunctionUid == junction.Uid) &&
                        lines.Any(item => item.EndJunctionUid == junction.Uid))
                    {
                        // A junction that is both the start of one connected line and the end of
                        // another gets a single entry for the whole node.
                        items.Add(new ErrorInfo(node.Uid, node)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 換気エアフロー_ノードフロー線双方向接続,
                            SheetUid = node.SheetUid
                        });
                        // Leaving the loop here gives the node at most one two-way entry;
                        // hasConnectedLine is already true at this point because the junction had
                        // lines, so the unconnected check below cannot fire.
                        break;
                    }
                }

                // Reached when no junction had any line, which includes a non-text node that has
                // no junctions.
                if (hasConnectedLine == false)
                {
                    Room room = null;
                    if (node.IsRoom)
                    {
                        // Only room nodes resolve a Room through RoomUid; for other nodes room
                        // stays null, which leads to an entry below.
                        room = Project.Current.RoomContainer.Items.TryItem(node.RoomUid.Value);
                    }
                    // A non-room node or an unresolved room is reported; only a resolved room
                    // whose ventilation type is 自然換気 is exempt, matching the exemption used in the
                    // unplaced-room count.
                    if (room == null || room.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気)
                    {
                        items.Add(new ErrorInfo(node.Uid, node)
                        {
                            Level = ErrorInfo.Levels.情報,
                            Description = 換気エアフロー_ノードフロー線未接続,
                            SheetUid = node.SheetUid
                        });
                    }
                }
            }

            // 風量空欄
            if (string.IsNullOrEmpty(node.AirVolumeDrawing))
            {
                // A null or empty AirVolumeDrawing adds a 情報 entry; a string holding only spaces
                // is not treated as empty by IsNullOrEmpty.
                items.Add(new ErrorInfo(node.Uid, node)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気エアフロー_風量空欄,
                    SheetUid = node.SheetUid
                });
            }

            // 出力範囲外
            if (IsOutOfPaperSize(node))
            {
                // The node overload of IsOutOfPaperSize builds a rectangle for the node from its
                // location and, for rooms, its junction count before testing the page limits.
                items.Add(new ErrorInfo(node.Uid, node)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気エアフロー_出力範囲外,
                    SheetUid = node.SheetUid
                });
            }


            return items;
        }

        /// <summary>
        /// 線の不備情報リストを取得します。
        /// </summary>
        /// <param name="line">Vフロー線</param>
        /// <param name="lineLocationDic"></param>
        /// <returns></returns>
        IList<ErrorInfo> GetLineErrorInfos(VAirflowLine line, Dictionary<string, List<VAirflowLine>> lineLocationDic)
        {
            // The three checks are independent: overlap gives 注意, open ends and out-of-range give
            // 情報, and one line can collect all three entries.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // 位置重なりエラーを追加する
            var lineLocationKey = GetLineLocationKey(line);
            // The same key function fills the dictionary, so lines with identical vertex lists
            // fall into one group and each member gets an overlap entry.
            if (lineLocationDic.ContainsKey(lineLocationKey) && lineLocationDic[lineLocationKey].Count >= 2)
            {
                items.Add(new ErrorInfo(line.Uid, line)
                {
                    Level = ErrorInfo.Levels.注意,
                    Description = 換気エアフロー_重なり,
                    SheetUid = line.SheetUid
                });
            }

            // 未接続の線
            if (!line.StartJunctionUid.HasValue || !line.EndJunctionUid.HasValue)
            {
                // A line with either junction id unset counts as unconnected; it gets one entry
                // per line, not one per open end.
                items.Add(new ErrorInfo(line.Uid, line)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気エアフロー_フロー線未接続,
                    SheetUid = line.SheetUid
                });
            }

            // 出力範囲外
            if (IsOutOfPaperSize(line))
            {
                items.Add(new ErrorInfo(line.Uid, line)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気エアフロー_出力範囲外,
                    SheetUid = line.SheetUid
                });
            }


            return items;
        }


        /// <summary>
        /// Vノード番号から、Vノードのリストの辞書を作成する
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, List<VAirflowNode>> CreateVAppNumberDicVAirflow()
        {
            // Only app and garari nodes are added, and both kinds share one dictionary keyed by
            // their displayed number, so the duplicate checks filter by kind again before
            // counting.
            Dictionary<string, List<VAirflowNode>> vAppNumberDic = new Dictionary<string, List<VAirflowNode>>();
            foreach (var node in Project.Current.VAirflowContainer.Nodes)
            {
                if (node.IsApp || node.IsGarari)
                {
                    // GetAppNumber takes the ventilation container; the duplicate checks repeat
                    // the same call, so their lookup key matches the key stored here.
                    var appNumber = node.GetAppNumber(Project.Current.VContainer);
                    if (vAppNumberDic.ContainsKey(appNumber))
                    {
                        vAppNumberDic[appNumber].Add(node);
                    }
                    else
                    {
                        vAppNumberDic.Add(appNumber, new List<VAirflowNode>() { node });
                    }
                }
            }
            return vAppNumberDic;
        }

        /// <summary>
        /// Vノード番号から、Vノードのリストの辞書を作成する
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, List<VSystem>> CreateVAppNumberDicVSelection()
        {
            // Groups every ventilation system by AppNumber; a key holding two or more systems
            // marks a duplicated equipment number for the VSystem overload of
            // AddDuplicationVAppNumberErrorInfo.
            Dictionary<string, List<VSystem>> vAppNumberDic = new Dictionary<string, List<VSystem>>();
            foreach (var node in Project.Current.VContainer.Systems)
            {
                if (vAppNumberDic.ContainsKey(node.AppNumber))
                {
                    vAppNumberDic[node.AppNumber].Add(node);
                }
                else
                {
                    vAppNumberDic.Add(node.AppNumber, new List<VSystem>() { node });
                }
            }
            return vAppNumberDic;
        }


        /// <summary>
        /// シート毎の種類と位置から、辞書を作成する
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, List<VAirflowNode>> CreateNodeTypeAndLocationDic(IEnumerable<VAirflowNode> nodes)
        {
            // Groups one sheet's nodes by GetNodeTypeAndLocationKey; the caller passes only nodes
            // from a single sheet, so keys from different sheets never meet.
            Dictionary<string, List<VAirflowNode>> dic = new Dictionary<string, List<VAirflowNode>>();
            foreach (VAirflowNode node in nodes)
            {
                var key = GetNodeTypeAndLocationKey(node);
                if (dic.ContainsKey(key))
                {
                    dic[key].Add(node);
                }
                else
                {
                    dic.Add(key, new List<VAirflowNode>() { node });
                }
            }
            return dic;
        }
        /// <summary>
        /// Builds the key from type, Y and X joined by underscores; room nodes use their numeric
        /// NodeType while every other node uses 0, so a room node of type 2 at X 100, Y 40 gives
        /// "2_40_100" and any non-room node there gives "0_40_100", making all non-room kinds
        /// collide with each other.
        /// </summary>
        private string GetNodeTypeAndLocationKey(VAirflowNode node)
        {
            if (node.IsRoom)
            {
                return ((int)node.NodeType).ToString() + "_" + node.Location.Y.ToString() + "_" + node.Location.X.ToString();
            }
            else
            {
                return "0_" + node.Location.Y.ToString() + "_" + node.Location.X.ToString();
            }
        }

        /// <summary>
        /// シート毎のフロー線の場所から、辞書を作成する
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private Dictionary<string, List<VAirflowLine>> CreateLineLocationDic(IEnumerable<VAirflowLine> lines)
        {
            // Groups one sheet's lines by GetLineLocationKey, following the same add-or-append
            // pattern as the node dictionary.
            Dictionary<string, List<VAirflowLine>> dic = new Dictionary<string, List<VAirflowLine>>();
            foreach (var line in lines)
            {
                var key = GetLineLocationKey(line);
                if (dic.ContainsKey(key))
                {
                    dic[key].Add(line);
                }
                else
                {
                    dic.Add(key, new List<VAirflowLine>() { line });
                }
            }
            return dic;
        }
        /// <summary>
        /// Appends each vertex as "Y,X_" in vertex order, so vertices at (X 10, Y 20) then (X 30, Y
        /// 20) give "20,10_20,30_"; the same path drawn in reverse order yields a different key.
        /// </summary>
        private string GetLineLocationKey(VAirflowLine line)
        {
            StringBuilder sbLocation = new StringBuilder();
            foreach (var vertex in line.Vertexes)
            {
                sbLocation.Append($"{vertex.Y.ToString()},{vertex.X.ToString()}_");
            }
            return sbLocation.ToString();
        }




        #region Vノード番号（図面に記載してある）が重複している情報
        /// <summary>
        /// VApp図で重複しているVノード番号の情報を作成し、情報リストに追加します。
        /// </summary>
        /// <param name="items">エラー情報リスト</param>
        /// <param name="node">Vノード</param>
        /// <param name="vAppNumberDic">ノード番号辞書(key:ノード番号,value:Vノードリスト)</param>
        public void AddDuplicationVAppNumberErrorInfo(List<ErrorInfo> items, VAirflowNode node, Dictionary<string, List<VAirflowNode>> vAppNumberDic)
        {
            // 換気機器
            if (node.IsApp)
            {
                // The number is computed with the same call used to build the dictionary, so the
                // lookup finds the group that contains this node.
                string appNumber = node.GetAppNumber(Project.Current.VContainer);
                if (vAppNumberDic.ContainsKey(appNumber))
                {
                    // Only app nodes in the group are counted, so an app node and a garari node
                    // sharing a number are not duplicates of each other.
                    if (vAppNumberDic[appNumber].Where(item => item.IsApp).Count() >= 2)
                    {
                        // Each app node in a duplicate group gets its own entry, so three nodes
                        // sharing one number produce three entries.
                        items.Add(new ErrorInfo(node.Uid, node)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 換気エアフロー_換気機器番号重複,
                            Source = node, SourceString = node.Name, //換気機器番号。
                            SheetUid = node.SheetUid
                        });
                    }
                }
            }
        }

        /// <summary>
        /// VApp図で重複しているVガラリ番号の情報を作成し、情報リストに追加します。
        /// </summary>
        /// <param name="node">Vノード</param>
        public void AddDuplicationGarariAppNumberErrorInfo(List<ErrorInfo> items, VAirflowNode node, Dictionary<string, List<VAirflowNode>> vAppNumberDic)
        {
            if (node.IsGarari)
            {
                string appNumber = node.GetAppNumber(Project.Current.VContainer);
                // Returning here skips the dictionary lookup, so any number of nodes with this
                // exact number string can coexist without an entry.
                if (appNumber == "ガラリ") return; // 番号が空欄のガラリは除外
                if (vAppNumberDic.ContainsKey(appNumber))
                {
                    // Counts only garari nodes in the group, mirroring the app-node check above.
                    if (vAppNumberDic[appNumber].Where(item => item.IsGarari).Count() >= 2)
                    {
                        items.Add(new ErrorInfo(node.Uid, node)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 換気エアフロー_ガラリ器具番号重複,
                            Source = node, SourceString = node.Name, //ガラリ番号。
                            SheetUid = node.SheetUid
                        });
                    }
                }
            }
        }
        #endregion Vノード番号（図面に記載してある）が重複している情報

        #region  異常時に出力範囲外（シート内）を出力する情報
        /// <summary>
        /// ノードが出力範囲外かどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsOutOfPaperSize(VAirflowNode node)
        {
            // Builds the node's rectangle in drawing coordinates, converts two of its corners back
            // to airflow coordinates and reports the node as out of range if either corner falls
            // outside.
            var vAirflowContainer = Project.Current.VAirflowContainer;

            var sheet = vAirflowContainer.Sheets.TryItem(node.SheetUid);
            if (sheet == null) return false; // シートがない。表示できない

            // The full page size of the sheet supplies the height passed to every Y conversion
            // below and the limits tested at the end.
            var allPaperSize = vAirflowContainer.GetAllPageSize(sheet);

            // ノード
            SdoRectRegion nodeRect;
            nodeRect = new Belnedex.DrawingObjects.SdoRectRegion();

            VAirflowPoint startPosition, endPosition;

            // Non-room nodes span X to X+18 and Y to Y+8; room nodes span X to X+36 and a height
            // that grows with their junction count.
            var x1 = VAirflowDrawing.ToSdoPointX(node.Location.X);
            var x2 = VAirflowDrawing.ToSdoPointX(node.Location.X + 36);
            var x3 = VAirflowDrawing.ToSdoPointX(node.Location.X + 18);
            var y1 = VAirflowDrawing.ToSdoPointY(allPaperSize.Height, node.Location.Y);
            var y2 = VAirflowDrawing.ToSdoPointY(allPaperSize.Height, node.Location.Y + 8);

            
            if (node.IsRoom)
            {
                var junctions = vAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);

                var entranceJunctions = junctions.Where(item => item.GateType == VAirflowJunction.GateTypes.入口);
                var exitJunctions = junctions.Where(item => item.GateType == VAirflowJunction.GateTypes.出口);
                // Takes the larger of the entrance and exit junction counts, each raised to at
                // least 1, so 3 entrances and 1 exit give 3 and a node with no junctions gives 1.
                var junctionCount = Math.Max(Math.Max(entranceJunctions.Count(), 1), Math.Max(exitJunctions.Count(), 1));

                // Each junction beyond the first adds 4 to the room's height, so with 3 junctions
                // the far edge lies at Y+8+4×2 = Y+16.
                var y = VAirflowDrawing.ToSdoPointY(allPaperSize.Height, node.Location.Y + 8 + 4 * (junctionCount - 1));
                nodeRect = new SdoRectRegion(x1, y, x2, y1);
            }
            else
            {
                nodeRect = new SdoRectRegion(x1, y2, x3, y1);
            }

            // Only the corners stored as X1,Y1 and X2,Y2 are tested, so the node is flagged when
            // either of those two corners lies outside the limits.
            startPosition = VAirflowDrawing.ToVAirflowPoint(allPaperSize.Height, new SdoPoint(nodeRect.X1, nodeRect.Y1));
            endPosition = VAirflowDrawing.ToVAirflowPoint(allPaperSize.Height, new SdoPoint(nodeRect.X2, nodeRect.Y2));
            return IsOutOfPaperSize(allPaperSize, startPosition) || IsOutOfPaperSize(allPaperSize, endPosition);
        }

        /// <summary>
        /// 線（矢印）が出力範囲外かどうか
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool IsOutOfPaperSize(VAirflowLine line)
        {
            // A line is out of range as soon as any one of its vertices is, and a line with no
            // vertices is never flagged.
            var vAirflowContainer = Project.Current.VAirflowContainer;

            var sheet = vAirflowContainer.Sheets.TryItem(line.SheetUid);
            if (sheet == null) return false; // シートがない。表示できない

            var allPaperSize = vAirflowContainer.GetAllPageSize(sheet);

            foreach (VAirflowPoint point in line.Vertexes)
            {
                if (IsOutOfPaperSize(allPaperSize, point)) return true;
            }

            return false;
        }


        /// <summary>
        /// 出力範囲外かどうか
        /// </summary>
        /// <param name="allPaperSize">A1サイズの2倍</param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsOutOfPaperSize(System.Drawing.Size allPaperSize, VAirflowPoint point)
        {
            // The usable area is the page size divided by 1.5, so a width of 3000 gives a limit of
            // 2000 and a point at X 2001 is outside.
            float width = allPaperSize.Width / 1.5f;
            float height = allPaperSize.Height / 1.5f;

            // The bounds are inclusive: a point exactly at 0 or exactly at the limit counts as
            // inside.
            if (point.X < 0 || point.X > width) return true;
            if (point.Y < 0 || point.Y > height) return true;

            return false;
        }
        #endregion



        #region 空調選定の不備情報

        /// <summary>
        /// Holds the AC selection list last stored by GetAcSelectionErrorInfos, cached the same way
        /// as the airflow list.
        /// </summary>
        IEnumerable<ErrorInfo> acSelectionErrorInfos;
        /// <summary>
        /// Set when a build starts and cleared only by ClearCache.
        /// </summary>
        bool acSelectionErrorInfosUpdated;

        /// <summary>
        /// Runs the per-system checks first and then the per-zone indoor unit checks, so system
        /// entries always come before indoor entries and receive lower numbers from SetNumber.
        /// </summary>
        IEnumerable<ErrorInfo> CreateAcSelectionErrorInfos()
        {
            List<ErrorInfo> items = new List<ErrorInfo>();

            // A project with no AC systems yields an empty list, and the indoor unit checks are
            // skipped as well.
            if (!Project.Current.AcContainer.Systems.Any()) return items;

            items.AddRange(GetAcSystemErrorItems());
            items.AddRange(GetAcIndoorApplianceErrorItems());

            return items;
        }

        /// <summary>
        /// 室外機ベースの不備情報リストを取得します。
        /// </summary>
        /// <returns></returns>
        IList<ErrorInfo> GetAcSystemErrorItems()
        {
            // Collects, for each AC system in container order, either its room-level entries or
            // its equipment entries.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // Each system contributes room entries or equipment entries, never both, so a system
            // with a room problem shows no correction, capacity or unit count entries.
            foreach (var system in Project.Current.AcContainer.Systems)
            {
                //室情報
                var items1 = GetAcRoomErrorItems(system);

                if (items1.Any()) // 室に関するエラーがある場合は以下の室外機データに関する機器のエラーはチェックしない
                {
                    items.AddRange(items1);
                    continue;
                }
                else
                {
                    // 室外機
                    if (Project.Current.BuildingInfo.AcUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                        items.AddRange(GetAcSystemCorrectionErroItems(system));

                    // 能力
                    items.AddRange(GetCapacityErrorItems(system));

                    // 室内機台数
                    items.AddRange(GetIndoorUnitCountErrorItems(system));
                }
            }
            return items;
        }

        /// <summary>
        /// 空調所属の部屋の不備情報リストを取得します。
        /// </summary>
        /// <param name="system">空調系統</param>
        /// <returns></returns>
        IList<ErrorInfo> GetAcRoomErrorItems(AcSystem system)
        {
            // Returns at most two entries: a non-air-conditioned room entry can be followed by one
            // more, while every other check returns as soon as it adds its entry, except the final
            // floor check.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // 室（空調ゾーン）の有無
            if (!Project.Current.ApplianceContainer.ZoneApps.Any(x => x.SystemUid == system.Uid))
            {
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 空調_室未設定,
                    AcSystem = system
                });
                // Without any zone in the system there is nothing further to check.
                return items;
            }

            // 室の空調対象チェック
            var roomItems = Project.Current.AcContainer.Zones.Where(item => item.SystemUid == system.Uid).Join(Project.Current.AcContainer.Rooms, acZone => acZone.Uid, acRoom => acRoom.ZoneUid, (acZone, acRoom) => { return acRoom; });
            // roomItems joins the system's zones to their AC rooms; it is a deferred query, so it
            // is evaluated again at each later use in this method.
            foreach (var acRoom in roomItems.Where(x => x.Room.IsAirCondition == false))
            {
                if (!acRoom.IsOAAConnection) //特例外気処理器接続(外気のみ空調）以外の場合はエラーを表示
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 空調_非空調室設置,
                        AcSystem = system
                    });
                    // One entry is enough for the system, so the scan stops at the first offending
                    // room.
                    break;
                }
            }

            // The later maker, type and floor checks read OutdoorSelectionInfo, so a system
            // without one stops here after its entry.
            if (system.OutdoorSelectionInfo == null)
            {
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 空調_室外機未設定,
                    AcSystem = system
                });
                return items;
            }

            //室内温度の確認・・・室単位の判定になります。
            
            //異なる設計用屋内条件が1つでも確認された場合は
            //設計用屋内条件間の不整合エラーを表示

            //エラーを検出するか
            bool isDetectError = false;
            // Groups only the air-conditioned rooms' indoor conditions by Name; two or more names
            // mean the rooms use different design conditions.
            var roomIndoorConditionGroups = roomItems.Where(x => x.Room.IsAirCondition == true).Select(x => x.Room.IndoorCondition).GroupBy(x => x.Name);
            if (roomIndoorConditionGroups.Any())
            {
                if (1 < roomIndoorConditionGroups.Count())
                {
                    //違う設計用屋内条件の場合
                    isDetectError = true;
                }
                else
                {
                    //すべて同じ設計用屋内条件の場合
                    var rooomIndoorConditions = roomIndoorConditionGroups.FirstOrDefault();
                    // When every room shares one name, a directly input condition in that group is
                    // taken as the reference and all members are compared with it; when none is
                    // directly input, equal names are enough.
                    var rooomIndoorCondition = rooomIndoorConditions.FirstOrDefault(x => x.IsDirectInput == true);
                    if (rooomIndoorCondition != null)
                    {
                        //直接入力の場合に、入力値の確認
                        if (!IsEqualIndoorConditionValues(rooomIndoorConditions, rooomIndoorCondition))
                        {
                            //入力値が異なる場合
                            isDetectError = true;
                        }
                    }
                }

                if (isDetectError)
                {
                    //判定する室の空調設計用屋内条件が一致しないエラー。
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 空調_設計用屋内条件不一致,
                        AcSystem = system
                    });
                    return items;
                }
            }

            // 系統所属機器を抽出
            var applianceInfos = ApplianceContainer.GetApplianceInfos(Project.Current, system, false);

            // 外気処理機の選定情報を取得
            var oaApplianceInfos = applianceInfos.Where(info => info.IsVAppliance && info.SelectionInfo != null && ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode)).Select(info => info.SelectionInfo);
            
            // パッケージ型系統への外気処理機設置
            if (system.IsOutdoorAppliancePackageType == true && oaApplianceInfos.Any())
            {
                // Package-type systems may not contain outdoor air treatment units;
                // oaApplianceInfos holds the selection info of ventilation appliances whose group
                // category is an outdoor air treatment type.
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.注意,
                    Description = 空調_パッケージ型系統への外気処理機設置,
                    AcSystem = system
                });
                return items;
            }

            // 室外機の機器メーカー
            if (system.OutdoorSelectionInfo != null)
            {
                // 室外機がメーカーデータの場合のみ判定
                if (system.OutdoorSelectionInfo.IsMakerData)
                {
                    // 室外機と外気処理機のメーカーが異なる
                    if (oaApplianceInfos.Any(info => info.IsMakerData && info.MakerUid != system.OutdoorSelectionInfo.MakerUid))
                    {
                        // Any maker-data outdoor air unit whose maker differs from the outdoor
                        // unit's maker blocks the system; units without maker data take no part in
                        // either maker or type checks.
                        items.Add(new ErrorInfo(system.Uid, system)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 空調_機器メーカー不一致,
                            AcSystem = system
                        });
                        return items;
                    }

                    // Only units from the same maker reach the type check, since a different maker
                    // has already returned above.
                    foreach (var oaApplianceInfo in oaApplianceInfos.Where(info => info.IsMakerData && info.MakerUid == system.OutdoorSelectionInfo.MakerUid))
                    {
                        // 室外機と外気処理機の機器種類が異なる
                        string oaaEqTypeKey = oaApplianceInfo.CatalogEqTypeKey;
                        // A unit with a blank or whitespace catalog type key is skipped.
                        if (!string.IsNullOrWhiteSpace(oaaEqTypeKey))
                        {
                            // The type comparison applies only when the unit's maker has a catalog
                            // with AC appliances under that type key.
                            if (oaApplianceInfo.Maker.Catalogs.Where(catalog => catalog.AcApplianceExists && catalog.EqTypeKey == oaaEqTypeKey).Any())
                            {
                                if (oaaEqTypeKey != system.OutdoorSelectionInfo.CatalogEqTypeKey)
                                {
                                    items.Add(new ErrorInfo(system.Uid, system)
                                    {
                                        Level = ErrorInfo.Levels.注意,
                                        Description = 空調_機器種類不一致,
                                        AcSystem = system
                                    });
                                    return items;
                                }
                            }
                        }
                    }
                }
            }

            //室外機設置階
            var floor = Project.Current.FloorContainer.Items.TryItem(system.OutdoorFloorUid);

            // When TryItem finds no floor for OutdoorFloorUid, a 注意 entry is added; this is the
            // only check that does not return early.
            if (floor == null)
            {
                //室外機では、設置階の指定は、必須になります。
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.注意,
                    Description = 空調_室外機設置階設定なし,
                    AcSystem = system
                });
            }

            return items;
        }

        /// <summary>
        /// 一つの系統の補正係数に必要な要素が入力されているか判定します。
        /// </summary>
        /// <param name="system"></param>
        /// <returns></returns>
        IList<ErrorInfo> GetAcSystemCorrectionErroItems(AcSystem system)
        {
            // Each coefficient group is checked against the outdoor unit's capacity type:
            // cooling-only checks the cooling value, heating-only the heating value, and both
            // combined types check both.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // OutdoorSelectionInfo is read without a null check; GetAcSystemErrorItems calls this
            // only when GetAcRoomErrorItems returned nothing, which rules out a null
            // OutdoorSelectionInfo.
            var outdoorCapacityCategory = system.OutdoorSelectionInfo.Group.AcCapacityType; //冷暖房兼用or冷房・暖房単独or暖房・冷房兼用

            //補正係数
            //室外機冷房空調能力への相当配管長による補正係数
            //室外機暖房空調能力への相当配管長による補正係数
            if (system.Correction.IsPipeCoefficientDirectInput == false)
            {
                // When the pipe coefficients are not directly input, the pipe length and height
                // difference they are derived from must both be present.
                decimal? tempOutdoorPipeLength = system.Correction.OutdoorPipeLength;
                decimal? tempOutdoorHeightDifference = system.Correction.OutdoorHeightDifference;
                if (tempOutdoorPipeLength == null || tempOutdoorHeightDifference == null)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.情報,
                        Description = 空調_相当配管長高低差未入力,
                        AcSystem = system
                    });
                }

                // Missing values fall back to 0, so the range check below still runs after the
                // missing-value entry, and a pair of missing values is not flagged as out of
                // range.
                decimal pipeLength = tempOutdoorPipeLength.GetValueOrDefault();
                decimal heightDifference = tempOutdoorHeightDifference.GetValueOrDefault();

                //正値の場合は配管長が高低差を下回っていた場合
                //負値の場合は配管長の絶対値が高低差の絶対値を下回っていた場合
                if ((0 <= heightDifference && pipeLength < heightDifference) ||
                    (heightDifference < 0 && pipeLength < -heightDifference))
                {
                    // The pipe length must be at least the absolute height difference: length 10
                    // with difference -15 is flagged, while length 20 with difference 15 is not.
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 空調_相当配管長高低差範囲外,
                        AcSystem = system
                    });
                }
            }
            else
            {
                // With direct input, the pipe coefficients themselves must be filled in for the
                // outdoor unit's capacity type.
                bool hasNullPipeCoefficient = false; //補正係数に未入力(NULL）値があればtrue

                if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷房能力)
                {
                    if (system.Correction.OutdoorPipeCooling == null) hasNullPipeCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房能力)
                {
                    if (system.Correction.OutdoorPipeHeating == null) hasNullPipeCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷暖房兼用能力 ||
                         outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房冷房兼用能力)
                {
                    if (system.Correction.OutdoorPipeCooling == null || system.Correction.OutdoorPipeHeating == null) hasNullPipeCoefficient = true;
                }

                // A capacity type matching none of the branches leaves the flag false, so no entry
                // is added for it.
                if (hasNullPipeCoefficient)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.情報,
                        Description = 空調_相当配管長高低差補正係数未入力,
                        AcSystem = system
                    });
                }
            }

            //室外機冷房屋外温度による補正係数
            //室外機暖房屋外温度による補正係数
            if (system.Correction.IsOutdoorTempCoefficientDirectInput == true)
            {
                // The same capacity-type rule applies, but only when outdoor temperature
                // coefficients are directly input; otherwise nothing is checked for them.
                bool hasNullOutdoorTempCoefficient = false; //補正係数に未入力(NULL）値があればtrue
                if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷房能力)
                {
                    if (system.Correction.OutdoorTempCooling == null) hasNullOutdoorTempCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房能力)
                {
                    if (system.Correction.OutdoorTempHeating == null) hasNullOutdoorTempCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷暖房兼用能力 ||
                         outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房冷房兼用能力)
                {
                    if (system.Correction.OutdoorTempCooling == null || system.Correction.OutdoorTempHeating == null) hasNullOutdoorTempCoefficient = true;
                }

                if (hasNullOutdoorTempCoefficient)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.情報,
                        Description = 空調_屋外温度補正係数未入力,
                        AcSystem = system
                    });
                }
            }

            //室外機経年係数
            //能力補償補正係数
            if (system.Correction.OutdoorAgeCoefficient == null || system.Correction.OutdoorCapacityCompensationsCoefficient == null)
            {
                // The age and capacity compensation coefficients are checked regardless of any
                // direct-input setting, and one entry covers either one missing.
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 空調_経年_能力補償補正係数未入力,
                    AcSystem = system
                });
            }


            //室外機冷房室内温度による補正係数
            //室外機暖房室内温度による補正係数
            if (system.Correction.IsIndoorTempCoefficientDirectInput == true)
            {
                //室外機冷房の補正係数
                bool hasNullIndoorTempCoefficient = false; //補正係数に未入力(NULL）値があればtrue
                // The indoor temperature coefficients follow the same capacity-type rule as the
                // outdoor ones, again only under direct input.
                if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷房能力)
                {
                    if (system.Correction.IndoorTempCooling == null) hasNullIndoorTempCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房能力)
                {
                    if (system.Correction.IndoorTempHeating  == null) hasNullIndoorTempCoefficient = true;
                }
                else if (outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.冷暖房兼用能力 ||
                         outdoorCapacityCategory == EqDataConstants.AcCapacityTypes.暖房冷房兼用能力)
                {
                    if (system.Correction.IndoorTempCooling == null || system.Correction.IndoorTempHeating == null) hasNullIndoorTempCoefficient = true;
                }

                if (hasNullIndoorTempCoefficient)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.情報,
                        Description = 空調_室内温度補正係数未入力,
                        AcSystem = system
                    });
                }
            }

            return items;
        }

        /// <summary>
        /// 室外機の能力の不備情報リストを取得します。
        /// </summary>
        /// <returns></returns>
        IList<ErrorInfo> GetCapacityErrorItems(AcSystem system)
        {
            // The capacity checks depend on the selection criterion: under メーカー補正係数基準 they compare
            // rated and required rated values held by AcOutdoorUnitCapacity, otherwise they
            // compare the outdoor units' total capacity with the system's necessary load.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // 室外機の系統に所属する室外機を取得
            var noSelectedAppliances = system.OutdoorApplianceInfoList.Where(info => !info.IsAddedAppliance);
            // When the system has only added appliances, or none, no capacity check runs.
            if (!noSelectedAppliances.Any()) return items;

            // Total capacity of the non-added outdoor units, used by the load-based comparisons
            // and by the indoor total checks at the end.
            AcCapacity capacity = AcSystem.GetTotalCapacity(noSelectedAppliances);

            if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {
                // 最小能力計
                if (system.AcOutdoorUnitCapacity.RatedCapacityCooling < system.AcOutdoorUnitCapacity.RequiredRatedCapacityCooling)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 空調_室外機冷房能力下限,
                        AcSystem = system
                    });
                }

                // Cooling and heating are judged separately, so both entries can appear for one
                // system.
                if (system.AcOutdoorUnitCapacity.RatedCapacityHeating < system.AcOutdoorUnitCapacity.RequiredRatedCapacityHeating)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 空調_室外機暖房能力下限,
                        AcSystem = system
                    });
                }
            }
            else
            {

                // 系統所属の冷暖房負荷計算方式で室外機の必要能力を取得
                AcCapacity necessary = new AcCapacity
                {
                    Cooling = system.SystemLoad.NecessaryCoolingCapacity,
                    Heating = system.SystemLoad.NecessaryHeatingCapacity
                };

                // 計算方式の種類
                var calcTypes = Project.Current.AcContainer.Zones.Where(item => item.SystemUid == system.Uid).Join(Project.Current.AcContainer.Rooms, acZone => acZone.Uid, acRoom => acRoom.ZoneUid, (acZone, acRoom) => { return acRoom; }).GroupBy(item => item.Room.AirConditionCalcType).Select(item => item.Key).ToList();

                // 計算方式の総合判定
                var calcType = calcTypes.Count() > 1 ? ModelConstants.AirConditionCalcTypes.冷暖房負荷 : calcTypes.FirstOrDefault();

                // 必要能力計算結果。必要能力計算結果でnullがある時のみ表示とする
                if (!IsNecessaryCapacity(calcType, necessary.Cooling, necessary.Heating))
                {
                    // With more than one calculation type among the rooms, the system is judged as
                    // 冷暖房負荷 and needs both values, so one cooling-only room and one heating-only
                    // room still require cooling and heating results.
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.情報,
                        Description = 空調_必要能力計算結果,
                        AcSystem = system
                    });
                }

                // 室外機冷房能力下限
                if (necessary.Cooling != null)
                {
                    // A null necessary value skips the comparison; its absence has already been
                    // reported just above.
                    if (capacity.Cooling < necessary.Cooling)
                    {
                        items.Add(new ErrorInfo(system.Uid, system)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 空調_室外機冷房能力下限,
                            AcSystem = system
                        });
                    }
                }

                // 室外機暖房能力下限
                if (necessary.Heating != null)
                {
                    if (capacity.Heating < necessary.Heating)
                    {
                        items.Add(new ErrorInfo(system.Uid, system)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = 空調_室外機暖房能力下限,
                            AcSystem = system
                        });
                    }
                }
            }

            // 4-2-3 室内最大最小
            if (Project.Current.BuildingInfo.AcUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {

                // 接続容量比の判定
                if (system.IsOutdoorApplianceMultiType == true && system.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio)
                {
                    // Applies only to multi-type outdoor units with the capacity ratio condition
                    // enabled, and a null ratio adds nothing.
                    var ratio = system.OutdoorApplianceCapacityRatio;
                    if (ratio != null)
                    {
                        // 接続容量比が系統で設定した最小接続容量比を下回っています
                        if (ratio < system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin)
                        {
                            items.Add(new ErrorInfo(system.Uid, system)
                            {
                                Level = ErrorInfo.Levels.情報,
                                Description = 空調_接続容量比最小,
                                AcSystem = system
                            });
                        }
                        // 接続容量比が系統で設定した最大接続容量比を上回っています
                        if (ratio > system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax)
                        {
                            items.Add(new ErrorInfo(system.Uid, system)
                            {
                                Level = ErrorInfo.Levels.情報,
                                Description = 空調_接続容量比最大,
                                AcSystem = system
                            });
                        }
                    }
                    // Returning here means systems that take the ratio check never reach the
                    // indoor total comparisons below, whether or not a ratio entry was added.
                    return items;
                }
            }

            // 室内機台数合計の最大能力の計を取得
            var indoor = system.TotalIndoorCapacity;

            // 室内機合計冷房能力上限
            if (indoor.Cooling > capacity.Cooling)
            {
                // Reached under メーカー補正係数基準 or when the ratio check does not apply; for example, an
                // indoor cooling total of 28 against an outdoor 25 adds this entry.
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 空調_室内機合計冷房能力上限,
                    AcSystem = system
                });
            }

            // 室内機合計暖房能力上限
            if (indoor.Heating > capacity.Heating)
            {
                items.Add(new ErrorInfo(system.Uid, system)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 空調_室内機合計暖房能力上限,
                    AcSystem = system
                });
            }


            return items;
        }

        /// <summary>
        /// 室内機の台数の不備情報リストを取得
        /// </summary>
        /// <param name="system">空調系統</param>
        /// <returns></returns>
        IList<ErrorInfo> GetIndoorUnitCountErrorItems(AcSystem system)
        {
            // Applies only to multi-type outdoor units, and the limit is read from the first
            // non-added outdoor unit's spec.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // マルチタイプの室外機の場合
            if (system.IsOutdoorApplianceMultiType == true)
            {
                // 追加機器以外の室外機
                var appInfo = system.OutdoorApplianceInfoList.FirstOrDefault(info => !info.IsAddedAppliance);
                if (appInfo != null)
                {
                    var maxCount = appInfo.Spec.GetIntValue(ApplianceSpecItemKeys.接続可能台数);
                    // A limit below 1 is treated as 99, so a spec value of 0 allows up to 99
                    // indoor units.
                    if (maxCount < 1) maxCount = 99;
                    // Sums Count over every AC appliance in the system, so an entry with Count 3
                    // adds 3; a total of 9 against a limit of 8 adds one entry.
                    if ((ApplianceContainer.GetApplianceInfos(Project.Current, system, false).Where(info => info.IsAcAppliance).Sum(info => info.Count)) > maxCount)
                    {
                        items.Add(new ErrorInfo(system.Uid, system)
                        {
                            Level = ErrorInfo.Levels.注意,
                            Description = String.Format(空調_最大室内機台数, maxCount),
                            AcSystem = system
                        });
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// 室内機の不備情報リストを取得します。
        /// </summary>
        /// <returns></returns>
        IList<ErrorInfo> GetAcIndoorApplianceErrorItems()
        {
            // Walks the zone appliance groups, skipping those with no AC zone data and those whose
            // room is explicitly not air-conditioned.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // 各室（空調ゾーン毎）の室内機の選定結果
            foreach (var zoneApp in Project.Current.ApplianceContainer.ZoneApps)
            {
                // The zone appliance group's Uid is the key used to find the AC zone.
                var acZone = Project.Current.AcContainer.Zones.TryItem(zoneApp.Uid); // 空調ゾーンデータ。
                if (acZone != null)
                {
                    // 室情報。(非空調)
                    var room = Project.Current.AcContainer.Rooms.FirstOrDefault(item => item.ZoneUid == acZone.Uid);
                    // A zone with no matching room, or whose room object is null, is still
                    // checked; only a room marked as not air-conditioned is skipped.
                    if (room?.Room != null && room.Room.IsAirCondition == false) continue;

                    var system = zoneApp.System; // 空調系統データ
                    var acZoneLoad = acZone.LoadValue; // 空調ゾーン負荷。

                    // 空調機が未設定のエラーは各室（空調ゾーン毎）にあり
                    if (!zoneApp.Infos.Any(x => x.IsAcAppliance))
                    {
                        // A zone with no AC appliance gets one entry keyed by the zone, and its
                        // capacity checks are skipped.
                        items.Add(new ErrorInfo(acZone.Uid, acZone)
                        {
                            Level = ErrorInfo.Levels.情報,
                            Description = 空調_室内機未設定,
                            AcSystem = system
                        });
                        continue;
                    }

                    // 室内機
                    if (system.IsOutdoorApplianceMultiType == true)
                    {
                        // Indoor capacity checks run only for multi-type systems; under メーカー補正係数基準
                        // each indoor unit is judged on its own, otherwise the zone's combined
                        // capacity is judged against the zone load.
                        if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                        {
                            foreach (var info in zoneApp.Infos.Where(x => x.IsAcAppliance))
                            {
                                var capacity = info.AcIndoorUnitCapacity; // 室内機の能力

                                // Units without capacity data are skipped.
                                if (capacity != null)
                                {
                                    // 必要能力計算結果
                                    if (!IsNecessaryCapacity(acZone.AirConditionCalcType, capacity.RequiredRatedCapacityCooling, capacity.RequiredRatedCapacityHeating))
                                    {
                                        // Entries here are keyed by the appliance info rather than
                                        // the zone, so each one points at a single unit.
                                        items.Add(new ErrorInfo(info.ApplianceInfoUid, info)
                                        {
                                            Level = ErrorInfo.Levels.情報,
                                            Description = 空調_必要能力計算結果,
                                            AcSystem = system
                                        });
                                    }

                                    // 4-2-3 室内最大最小
                                    if (capacity.RatedCapacityCooling < capacity.RequiredRatedCapacityCooling)
                                    {
                                        items.Add(new ErrorInfo(info.ApplianceInfoUid, info)
                                        {
                                            Level = ErrorInfo.Levels.注意,
                                            Description = 空調_室内機冷房能力下限,
                                            AcSystem = system
                                        });
                                    }
                                    if (capacity.RatedCapacityHeating < capacity.RequiredRatedCapacityHeating)
                                    {
                                        items.Add(new ErrorInfo(info.ApplianceInfoUid, info)
                                        {
                                            Level = ErrorInfo.Levels.注意,
                                            Description = 空調_室内機暖房能力下限,
                                            AcSystem = system
                                        });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 必要能力計算結果
                            if (!IsNecessaryCapacity(acZone.AirConditionCalcType, acZoneLoad.NecessaryCoolingCapacity, acZoneLoad.NecessaryHeatingCapacity))
                            {
                                items.Add(new ErrorInfo(acZone.Uid, acZone)
                                {
                                    Level = ErrorInfo.Levels.情報,
                                    Description = 空調_必要能力計算結果,
                                    AcSystem = system
                                });
                            }

                            // 4-2-3 室内最大最小
                            // 室内機の空調機能力
                            var appInfos = zoneApp.Infos.Where(x => x.IsAcAppliance).Select(x => x.ApplianceInfo);
                            // Combined capacity of the zone's AC appliances, computed by
                            // AcSystem.GetTotalCapacity as for the outdoor units.
                            var appCountCapacity = AcSystem.GetTotalCapacity(appInfos);
                            // 冷房
                            if (acZoneLoad.NecessaryCoolingCapacity != null)
                            {
                                // A null necessary value skips the comparison, as in the outdoor
                                // checks.
                                if (appCountCapacity.Cooling < acZoneLoad.NecessaryCoolingCapacity)
                                {
                                    items.Add(new ErrorInfo(acZone.Uid, acZone)
                                    {
                                        Level = ErrorInfo.Levels.注意,
                                        Description = 空調_室内機冷房能力下限,
                                        AcSystem = system
                                    });
                                }
                            }
                            // 暖房
                            if (acZoneLoad.NecessaryHeatingCapacity != null)
                            {
                                if (appCountCapacity.Heating < acZoneLoad.NecessaryHeatingCapacity)
                                {
                                    items.Add(new ErrorInfo(acZone.Uid, acZone)
                                    {
                                        Level = ErrorInfo.Levels.注意,
                                        Description = 空調_室内機暖房能力下限,
                                        AcSystem = system
                                    });
                                }
                            }
                        }

                    }

                }
            }

            return items;
        }

        /// <summary>
        /// 室内機の室内温度比較
        /// </summary>
        /// <param name="indoorConditionList"></param>
        /// <param name="indoorCondition"></param>
        /// <returns></returns>
        private bool IsEqualIndoorConditionValues(IEnumerable<RoomIndoorCondition> indoorConditionList, RoomIndoorCondition indoorCondition)
        {
            // Starts true, so an empty list counts as equal; the first member that differs in any
            // summer or winter DB, WB, RH, H or X value makes the result false.
            bool result = true;
            foreach (var room in indoorConditionList)
            {
                if (room.Summer.DB == indoorCondition.Summer.DB &&
                    room.Summer.DB == indoorCondition.Summer.DB &&
                    room.Summer.WB == indoorCondition.Summer.WB &&
                    room.Summer.RH == indoorCondition.Summer.RH &&
                    room.Summer.H == indoorCondition.Summer.H &&
                    room.Summer.X == indoorCondition.Summer.X &&
                    room.Winter.DB == indoorCondition.Winter.DB &&
                    room.Winter.WB == indoorCondition.Winter.WB &&
                    room.Winter.RH == indoorCondition.Winter.RH &&
                    room.Winter.H == indoorCondition.Winter.H &&
                    room.Winter.X == indoorCondition.Winter.X)
                {
                    // 同じ設計用屋内条件
                    continue;
                }
                else
                {
                    // 違う設計用屋内条件
                    result = false;
                    break;
                }
            }

            return result;
        }


        /// <summary>
        /// 必要能力（定格）が条件を満たしているか
        /// </summary>
        /// <param name="type"></param>
        /// <param name="necessaryCoolingCapacity">必要能力計算結果.必要能力（定格）-冷房</param>
        /// <param name="necessaryHeatingCapacity">必要能力計算結果.必要能力（定格）-暖房</param>
        /// <returns></returns>
        private bool IsNecessaryCapacity(ModelConstants.AirConditionCalcTypes type, decimal? necessaryCoolingCapacity, decimal? necessaryHeatingCapacity)
        {
            // Cooling-only needs just the cooling value, heating-only just the heating value, and
            // every other type needs both, so heating-only with cooling null and heating 5 returns
            // true.
            if (type == ModelConstants.AirConditionCalcTypes.冷房負荷のみ)
                return necessaryCoolingCapacity != null;
            else if (type == ModelConstants.AirConditionCalcTypes.暖房負荷のみ)
                return necessaryHeatingCapacity != null;
            else 
                return necessaryCoolingCapacity != null && necessaryHeatingCapacity != null;
        }
        #endregion 室外機ベースの不備情報リスト



        #region 換気選定の不備情報

        /// <summary>
        /// Holds the ventilation selection list last stored by GetVSelectionErrorInfos, cached the
        /// same way as the other two lists.
        /// </summary>
        IEnumerable<ErrorInfo> vSelectionErrorInfos;
        bool vSelectionErrorInfosUpdated;

        IEnumerable<ErrorInfo> CreateVSelectionErrorInfos()
        {

            // Every ventilation system is checked whether or not it has an appliance; the number
            // dictionary covers all systems, so duplicated numbers are found across the whole
            // project.
            List<ErrorInfo> items = new List<ErrorInfo>();

            // 全ノードのVApp番号リスト
            var vAppNumberDic = CreateVAppNumberDicVSelection();

            //不備情報を収集
            foreach (var system in Project.Current.VContainer.Systems)
            {
                // 機器
                var app = Project.Current.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == system.Uid);
                
                // 換気系統の不備情報リストを追加する
                items.AddRange(GetVSystemErrorInfos(system, app, vAppNumberDic));
            }

            return items;
        }

        /// <summary>
        /// 機器
        /// </summary>
        /// <param name="system"></param>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        IList<ErrorInfo> GetVSystemErrorInfos(VSystem system, ApplianceInfo appInfo, Dictionary<string, List<VSystem>> vAppNumberDic)
        {
            List<ErrorInfo> items = new List<ErrorInfo>();

            Room room = null;
            // The target room only supplies FloorUid for the entries; an unset or unknown target
            // room leaves it null.
            if (system != null) if (system.TargetRoomUid != null) room = Project.Current.RoomContainer.Items.TryItem((Guid)system.TargetRoomUid);

            // 未選定
            if (appInfo == null)
            {
                // The entry is keyed by the system's Uid while its object is the null appInfo;
                // Source and SourceString point back at the system.
                items.Add(new ErrorInfo(system.Uid, appInfo)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気_機器未選定,
                    FloorUid = room?.FloorUid,
                    Source = system,
                    SourceString = system.AppNumber, //換気機器番号。
                });
            }

            // Vノード番号重複エラーリストを追加する
            AddDuplicationVAppNumberErrorInfo(items, system, room, vAppNumberDic);

            // 機器が選定されていない場合以下の確認を行わず、終了する
            if (appInfo == null) return items;

            // 風量不足
            var supply = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.定格風量_給).GetValueOrDefault();
            // Missing rated air volumes and counts become 0, so an appliance with no supply rating
            // fails whenever the system needs any supply air.
            var exhaust = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.定格風量_排).GetValueOrDefault();
            // Flagged when rating times count is below the design total for a direction the system
            // uses, for example 150 × 2 = 300 against a supply total of 350.
            if ((system.IsSupply && ((supply * appInfo.Count.GetValueOrDefault()) < system.TotalSupplyAirVolume.GetValueOrDefault())) ||
                (system.IsExhaust && ((exhaust * appInfo.Count.GetValueOrDefault()) < system.TotalExhaustAirVolume.GetValueOrDefault())))
            {
                items.Add(new ErrorInfo(system.Uid, appInfo)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気_機器風量,
                    FloorUid = room?.FloorUid,
                    Source = system,
                    SourceString = system.AppNumber //換気機器番号。
                });
            }

            // 静圧不足
            var supplyPressure = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.機外静圧_給).GetValueOrDefault();
            // Static pressure is compared per unit, without the count, against one design value
            // shared by supply and exhaust.
            var exhaustPressure = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.機外静圧_排).GetValueOrDefault();
            if ((system.IsSupply && (supplyPressure < system.DesigningStaticPressure.GetValueOrDefault())) ||
                (system.IsExhaust && (exhaustPressure < system.DesigningStaticPressure.GetValueOrDefault())))
            {
                items.Add(new ErrorInfo(system.Uid, appInfo)
                {
                    Level = ErrorInfo.Levels.情報,
                    Description = 換気_機器機外静圧,
                    FloorUid = room?.FloorUid,
                    Source = system,
                    SourceString = system.AppNumber //換気機器番号。
                });
            }

            // 温度交換・エンタルピー交換
            foreach (var linkRoom in Project.Current.VContainer.SystemLinkRooms.Where(item => item.SystemUid == system.Uid))
            {
                // リンクしている室
                var linkedRoom = Project.Current.RoomContainer.Items.TryItem(linkRoom.RoomUid);

                // Linked room ids that resolve to no room are skipped.
                if (linkedRoom != null)
                {
                    // エンタルピー交換
                    if (ApplianceGroup.HasTotalHeatExchangeFunction(appInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        // Enthalpy efficiencies are checked only for total heat exchange groups;
                        // either season below its design value adds one entry per linked room.
                        var cooling = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.ｴﾝﾀﾙﾋﾟｰ交換効率_冷).GetValueOrDefault();
                        var heating = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.ｴﾝﾀﾙﾋﾟｰ交換効率_暖).GetValueOrDefault();
                        if (cooling < linkedRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency.GetValueOrDefault() || heating < linkedRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency.GetValueOrDefault())
                        {
                            items.Add(new ErrorInfo(system.Uid, appInfo)
                            {
                                Level = ErrorInfo.Levels.情報,
                                Description = 換気_エンタルピー交換効率,
                                FloorUid = linkedRoom.FloorUid,
                                Source = system,
                                SourceString = system.AppNumber //換気機器番号。
                            });
                        }
                    }
                    // 温度交換
                    if (ApplianceGroup.HasHeatExchangeFunction(appInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        // Sensible efficiencies are checked only for heat exchange groups,
                        // following the same per-room, either-season rule.
                        var cooling = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.顕熱交換効率_冷).GetValueOrDefault();
                        var heating = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.顕熱交換効率_暖).GetValueOrDefault();
                        if (cooling < linkedRoom.Ventilation.DesigningCoolingSensibleExchangeEfficiency.GetValueOrDefault() || heating < linkedRoom.Ventilation.DesigningHeatingSensibleExchangeEfficiency.GetValueOrDefault())
                        {
                            items.Add(new ErrorInfo(system.Uid, appInfo)
                            {
                                Level = ErrorInfo.Levels.情報,
                                Description = 換気_温度交換効率,
                                FloorUid = linkedRoom.FloorUid,
                                Source = system,
                                SourceString = system.AppNumber //換気機器番号。
                            });
                        }
                    }

                }
            }

            return items;
        }

        /// <summary>
        /// 重複している換気機器番号の情報を作成し、情報リストに追加します。
        /// </summary>
        /// <param name="items">エラー情報リスト</param>
        /// <param name="system">換気系統</param>
        /// <param name="room">対象室</param>
        /// <param name="vAppNumberDic">機器番号辞書(key:機器番号,value:換気系統リスト)</param>
        public void AddDuplicationVAppNumberErrorInfo(List<ErrorInfo> items, VSystem system, Room room, Dictionary<string, List<VSystem>> vAppNumberDic)
        {
            // 換気機器
            if (vAppNumberDic.ContainsKey(system.AppNumber))
            {
                // Every system in a group of two or more gets its own entry; unlike the node
                // overload, there is no filter by kind.
                if (vAppNumberDic[system.AppNumber].Count >= 2)
                {
                    items.Add(new ErrorInfo(system.Uid, system)
                    {
                        Level = ErrorInfo.Levels.注意,
                        Description = 換気_機器番号重複,
                        SourceString = system.AppNumber,
                        FloorUid = room?.FloorUid
                    });
                }
            }
        }

        #endregion 換気選定の不備情報リスト
        


        /// <summary>
        /// 不備情報リストを得る処理をタスク（スレッド）に登録するクラスを表します。
        /// </summary>
        public TaskCallBack<IEnumerable<ErrorInfo>> VAirflowErrorInfosTask { get; }
        /// <summary>
        /// Wraps GetVSelectionErrorInfos; like the other two task properties, it is set once in the
        /// constructor.
        /// </summary>
        public TaskCallBack<IEnumerable<ErrorInfo>> VSelectionErrorInfosTask { get; }
        public TaskCallBack<IEnumerable<ErrorInfo>> AcSelectionErrorInfosTask { get; }

        /// <summary>
        /// ErrorInfoContainerクラスのインスタンスを初期化します。
        /// </summary>
        public ErrorInfoContainer()
        {
            // Each callback calls the caching Get method, so running a task after a build returns
            // the stored list until ClearCache is called.
            VAirflowErrorInfosTask = new TaskCallBack<IEnumerable<ErrorInfo>>(() => GetVAirflowErrorInfos());
            VSelectionErrorInfosTask = new TaskCallBack<IEnumerable<ErrorInfo>>(() => GetVSelectionErrorInfos());
            AcSelectionErrorInfosTask = new TaskCallBack<IEnumerable<ErrorInfo>>(() => GetAcSelectionErrorInfos());
        }

        /// <summary>
        /// このオブジェクトの使用を終了する時に、リソースを解放するのに使用します。
        /// </summary>
        public void TaskClose()
        {
            // All three wrappers are closed together.
            VAirflowErrorInfosTask.Close();
            VSelectionErrorInfosTask.Close();
            AcSelectionErrorInfosTask.Close();
        }

        /// <summary>
        /// 不備情報リストを取得します。
        /// </summary>
        /// <returns>不備情報リスト</returns>
        IEnumerable<ErrorInfo> GetVAirflowErrorInfos()
        {
            // The flag is set before the build, so a build that throws is not retried until
            // ClearCache, and the previously stored list, or null, is returned.
            if (!vAirflowErrorInfosUpdated)
            {
                vAirflowErrorInfosUpdated = true;
                try
                {
                    var list = CreateVAirflowErrorInfos();
                    // Numbering is done before the list is stored in the field, so callers never
                    // see an unnumbered list.
                    SetNumber(list);

                    vAirflowErrorInfos = list;
                }
                catch
                {
                }
            }
            return vAirflowErrorInfos;
        }
        public IEnumerable<ErrorInfo> GetVSelectionErrorInfos()
        {
            // Uses the same once-per-cache-cycle scheme as the airflow list.
            if (!vSelectionErrorInfosUpdated)
            {
                vSelectionErrorInfosUpdated = true;
                try
                {
                    var list = CreateVSelectionErrorInfos();
                    SetNumber(list);

                    vSelectionErrorInfos = list;
                }
                catch
                {
                }
            }
            return vSelectionErrorInfos;
        }
        public IEnumerable<ErrorInfo> GetAcSelectionErrorInfos()
        {
            // Uses the same once-per-cache-cycle scheme as the airflow list.
            if (!acSelectionErrorInfosUpdated)
            {
                acSelectionErrorInfosUpdated = true;
                try
                {
                    var list = CreateAcSelectionErrorInfos();
                    SetNumber(list);

                    acSelectionErrorInfos = list;
                }
                catch
                {
                }
            }
            return acSelectionErrorInfos;
        }

        /// <summary>
        /// 不備情報リストのキャッシュを消去します。
        /// </summary>
        public void ClearCache()
        {
            // Only the flags are reset; the stored lists stay in place until the next successful
            // build replaces them.
            vAirflowErrorInfosUpdated = false;
            vSelectionErrorInfosUpdated = false;
            acSelectionErrorInfosUpdated = false;
        }

        /// <summary>
        /// 最も重要度が高いエラーレベルを取得します。
        /// </summary>
        /// <returns>エラーレベル</returns>
        public static ErrorInfo.Levels GetMaxErrorLevel(IEnumerable<ErrorInfo> infos)
        {
            // Returns None for null or empty input, 注意 if any entry is 注意, and 情報 otherwise; the
            // levels 情報, 注意, 情報 give 注意 after two items are scanned.
            var maxErrorLevel = ErrorInfo.Levels.None;
            if ((infos != null) && infos.Any())
            {
                // Any non-empty list is at least 情報, whatever levels its other entries hold.
                maxErrorLevel = ErrorInfo.Levels.情報;
                foreach (var info in infos)
                {
                    if (info.Level == ErrorInfo.Levels.注意)
                    {
                        maxErrorLevel = info.Level;
                        break;
                    }
                }
            }
            return maxErrorLevel;
        }

        /// <summary>
        /// 番号の設定処理を行います。
        /// </summary>
        public static void SetNumber(IEnumerable<ErrorInfo> infos)
        {
            // Numbers the entries from 1 in enumeration order; the Create methods return Lists, so
            // the numbers stay on the same ErrorInfo objects that are then stored.
            int n = 1;
            foreach (var info in infos)
            {
                info.Number = n;
                n++;
            }
        }
    }
}
