/*
 * Builds the rows of the Garari table as soon as the report is constructed. GetGarariList pairs
 * each airflow node flagged IsGarari with its Garari and with every room node linked to it.
 * GenerateTable then walks floors and rooms in container order and lists each room's supply Garari
 * followed by its exhaust Garari, each group sorted by number. Every row is a dictionary keyed by
 * HeaderCols, and the finished list is stored in the inherited tableRecordList.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Belnedex.Seacd.Model;
using Belnedex.ExBook.EC;
using Belnedex.Utilities;

namespace Belnedex.Seacd.Report {
    /// <summary>
    /// ガラリ表
    /// </summary>
    public class GarariListReport : SummaryReportBase {

        /// <summary>
        /// Pairs a Garari with one room it serves; a Garari linked to several rooms yields one item
        /// per room.
        /// </summary>
        public class GarariItem {
            /// <summary>
            /// ガラリ
            /// </summary>
            public Garari Garari { get; set; }

            /// <summary>
            /// 室
            /// </summary>
            public Room Room { get; set; }
        }
                
        /// <summary>
        /// 表の列の定義
        /// </summary>
        private enum HeaderCols {
            /// <summary>
            /// 階
            /// </summary>
            階 = 0,

            /// <summary>
            /// 室名
            /// </summary>
            室名 = 1,

            /// <summary>
            /// 器具番号
            /// </summary>
            器具番号 = 2,

            /// <summary>
            /// 全風量
            /// </summary>
            全風量 = 3,

            /// <summary>
            /// 幅
            /// </summary>
            幅 = 4,

            /// <summary>
            /// 高さ
            /// </summary>
            高さ = 5,

            /// <summary>
            /// 実面積
            /// </summary>
            実面積 = 6,

            /// <summary>
            /// 個数
            /// </summary>
            個数 = 7,

            /// <summary>
            /// 風量
            /// </summary>
            風量 = 8,

            /// <summary>
            /// 有効開口風速
            /// </summary>
            有効開口風速 = 9,

            /// <summary>
            /// 有効開口率
            /// </summary>
            有効開口率 = 10,

            /// <summary>
            /// 有効開口面積
            /// </summary>
            有効開口面積 = 11,
        } 

        /// <summary>
        /// The table is built here from Project.Current, so later project changes are not seen
        /// unless a new report is created.
        /// </summary>
        public GarariListReport(PageNumber pageNumber, IReport reportBase, string templateFileName) : base(pageNumber, reportBase, templateFileName) {
            GenerateTable();
        }

        private void GenerateTable() {
            List<IDictionary<int, object>> recordList = new List<IDictionary<int, object>>();

            // Gathered once; each room then filters this list by its own Uid.
            IList<GarariItem> allGarari = GetGarariList(Project.Current);
            
            // Reset to true for every room that has Garari, so only that room's first row carries
            // the floor and room names, whichever type comes first. Later rows simply lack those
            // keys.
            bool isNeedFloorRoom = true;
            foreach (Floor floor in Project.Current.FloorContainer.Items) {
                foreach (Room room in floor.Rooms) {
                    IEnumerable<GarariItem> garariList = allGarari.Where(item => item.Room.Uid == room.Uid);
                    if (garariList.Any()) {
                        isNeedFloorRoom = true;
                        
                        // 給気、排気の順番に並び替えて表示するため garariType を この順番で記載する
                        Garari.GarariTypes[] order = {
                            Garari.GarariTypes.給気用ガラリ,
                            Garari.GarariTypes.排気用ガラリ
                        };

                        // Only these two types are listed, so any Garari of another type is left
                        // out of the table.
                        foreach (var garariType in order) {
                            var sortedGarari = garariList.Where(item => item.Garari.GarariType == garariType).ToList();
                            // AppNumber is compared with TextTools.CompareNumberTo, and a null
                            // number is compared as an empty string.
                            sortedGarari.Sort((GarariItem item1, GarariItem item2) => {
                                return TextTools.CompareNumberTo(item1.Garari.AppNumber ?? "", item2.Garari.AppNumber ?? "");
                            });

                            // For example, a room with one exhaust and two supply Garari gives the
                            // two supply rows first, the first of them holding the floor and room
                            // names, and then the exhaust row.
                            foreach (GarariItem kanalityItem in sortedGarari) {
                                Dictionary<int, object> oColumn = new Dictionary<int, object>();
                                if (isNeedFloorRoom) {
                                    oColumn.Add((int)HeaderCols.階, room.Floor.Name);
                                    oColumn.Add((int)HeaderCols.室名, room.Name);
                                    isNeedFloorRoom = false;
                                }
                                oColumn.Add((int)HeaderCols.器具番号, kanalityItem.Garari.AppNumber);
                                oColumn.Add((int)HeaderCols.全風量, kanalityItem.Garari.AirVolume);
                                oColumn.Add((int)HeaderCols.幅, kanalityItem.Garari.Width);
                                oColumn.Add((int)HeaderCols.高さ, kanalityItem.Garari.Height);
                                oColumn.Add((int)HeaderCols.実面積, kanalityItem.Garari.Area);
                                oColumn.Add((int)HeaderCols.個数, kanalityItem.Garari.UnitCount);
                                oColumn.Add((int)HeaderCols.風量, kanalityItem.Garari.AirVolumePerUnit);
                                oColumn.Add((int)HeaderCols.有効開口風速, kanalityItem.Garari.WindSpeed);
                                oColumn.Add((int)HeaderCols.有効開口率, kanalityItem.Garari.OpeningRatio);
                                oColumn.Add((int)HeaderCols.有効開口面積, kanalityItem.Garari.OpeningArea);
                                recordList.Add(oColumn);
                            }
                        }
                    }
                }
            }
            // The inherited record list is replaced in one assignment, after every row has been
            // built.
            this.tableRecordList = recordList;
        }

        /// <summary>
        /// Inner join: nodes whose GarariUid matches no Garari are dropped, and so is any Garari
        /// that no node refers to.
        /// </summary>
        public IList<GarariItem> GetGarariList(Project project) {
            List<GarariItem> garariList = new List<GarariItem>();

            var nodeGarari =
                from node in project.VAirflowContainer.Nodes.Where(item => item.IsGarari == true)
                join garari in project.VContainer.Gararis
                on node.GarariUid equals garari.Uid
                select new { Node = node, Garari = garari };

            foreach (var nodeAndGarari in nodeGarari) {
                // Finds the room-type nodes linked to this node with GateTypes.None. Only links
                // marked IsRoom whose room exists in RoomContainer become items, so a Garari with
                // no such link is not listed.
                var links = project.VAirflowContainer.GetLinkNodes(nodeAndGarari.Node, VAirflowJunction.GateTypes.None, VAirflowNode.NodeTypes.室);
                foreach (var link in links) {
                    if (link.IsRoom) {
                        var room = project.RoomContainer.Items.TryItem(link.RoomUid.Value);
                        if (room != null) {
                            garariList.Add(new GarariItem() { Garari = nodeAndGarari.Garari, Room = room });
                        }
                    }
                }
            }

            // The order follows the join and then the link order; GenerateTable regroups the items
            // by floor, room, type and number.
            return garariList;
        }
    }
}
