/*
 * Places natural ducts in rooms, and grows or shrinks the set of selected drawing shapes so that
 * related duct shapes follow a click. NaturalDuctCanExecuted decides whether placement is
 * possible. NaturalDuctExecuted then creates the ducts, adds them and updates the project within
 * one DoRecordServer record, and finally rebinds the duct drawings. Newly placed objects are
 * remembered as tags in the shared fillAfterTags set, which SetFillAfterTagsToSelectedShapes later
 * resolves to shapes on the active page and merges into ActivePageInfo.SelectedShapes. The mouse
 * helpers take the shapes a click added or removed and extend those sets in place with vertical,
 * pass-through and branch pieces of the same duct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;

using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.VDiagramDrawing;
using Belnedex.Seacd.Model;

using Belnedex.DoRecord;

namespace Belnedex.Seacd.ViewModel {
    public partial class VSelectionDrawingViewModel : ViewModelBase {
        /// <summary>
        /// Returns true as soon as one candidate room still lacks a natural duct on its side. It
        /// returns false when there is no current project or no candidate room.
        /// </summary>
        public bool NaturalDuctCanExecuted() {
            var result = false;
            if (Belnedex.Seacd.Model.Project.IsCurrent) {
                // Only rooms whose ventilation type is 二種 or 三種 are candidates; other rooms never
                // enable the command.
                var list = Belnedex.Seacd.Model.Project.Current.VContainer.Rooms
                            .Where(room => room.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.二種 ||
                            room.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.三種)
                            .ToList();
                foreach (var room in list) {
                    var sectionType = GetNaturalDuctAirSectionType(room.Room.Ventilation.VentilationType);
                    // Section types other than 給気 and 排気 leave result unchanged, so such a room
                    // never enables the command.
                    switch (sectionType) {
                    case ModelConstants.VDuctAirSectionTypes.給気:
                        // Both conditions must hold. The room needs fewer supply ducts than its
                        // HeightSize: with HeightSize 2, one supply duct passes and two fail. It
                        // also needs no supply duct already in its natural duct collection.
                        if ((room.VDucts.Count(duct => duct.IsSupply) < room.HeightSize) && !Belnedex.Seacd.Model.VRoom.GetNaturalDuctCollection(Belnedex.Seacd.Model.Project.Current, room).Any(duct => duct.IsSupply)) {
                            result = true;
                        }
                        break;
                    case ModelConstants.VDuctAirSectionTypes.排気:
                        // The exhaust side applies the same pair of tests to exhaust ducts, nested
                        // rather than combined with &&.
                        if (room.VDucts.Count(duct => duct.IsExhaust) < room.HeightSize) {
                            if (!Belnedex.Seacd.Model.VRoom.GetNaturalDuctCollection(Belnedex.Seacd.Model.Project.Current , room).Any(duct => duct.IsExhaust)) {
                                result = true;
                            }
                        }
                        break;
                    }
                    // Stops at the first qualifying room; the remaining rooms cannot change the
                    // answer.
                    if (result) { break; }
                }
            }
            return result;
        }
        /// <summary>
        /// Reads Project.Current without testing IsCurrent, so a current project must exist when
        /// this runs.
        /// </summary>
        public void NaturalDuctExecuted() {
            // 吸込みカーソルから戻す
            SetWindowModeNone();

            // Uses the same 二種/三種 filter as NaturalDuctCanExecuted, so the rooms passed to
            // CreateNaturalDucts match the ones that enabled the command.
            var rooms = Belnedex.Seacd.Model.Project.Current.VContainer.Rooms
                            .Where(room => room.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.二種 ||
                            room.Room.Ventilation.VentilationType == ModelConstants.VentilationTypes.三種)
                            .ToList();

            // The ducts are built before the record begins; only adding them and updating the
            // project fall between BeginRecord and EndRecord.
            var ducts = CreateNaturalDucts(rooms, ModelConstants.VDuctAirSectionTypes.None);

            var token = Belnedex.Seacd.Model.Project.Current.DoRecordServer.BeginRecord("換気選定: 自然換気の自動配置");
            AddNaturalDucts(ducts);
            // Update is called before EndRecord, so it falls inside the same record as the added
            // ducts.
            Belnedex.Seacd.Model.Project.Current.Update();

            Belnedex.Seacd.Model.Project.Current.DoRecordServer.EndRecord(token);

            // ダクト計画系図面更新
            OnBindReset();
        }

        #region ダクト配置に伴うセットアップ
        /// <summary>
        /// 新規配置したダクト情報をFillAfterタグにセットします。
        /// </summary>
        /// <remarks>ダクト選択画面でダクト配置した際に使用</remarks>
        /// <param name="ductDataList">ダクト選択画面データリスト</param>
        private void SetAddedDuctToFillAfterTags(IReadOnlyList<DuctSettingViewModel.DuctGridData> ductDataList) {
            // Produces one tag per grid row, keyed by the row's duct Uid and room connection Uid.
            foreach (var data in ductDataList) {
                SetAddedDuctToFillAfterTag(data.Duct.Uid, data.RoomConnection.Uid);
            }
        }

        /// <summary>
        /// 新規配置したダクト情報をFillAfterタグにセットします。
        /// </summary>
        /// <remarks>自然換気での自動選定</remarks>
        /// <param name="ductUid">ダクトUid</param>
        /// <param name="roomUid">室Uid</param>
        private void SetAddedDuctToFillAfterTag(Guid ductUid, Guid roomUid) {
            // Creates the shared set on first use, so callers need not initialise it.
            if (fillAfterTags == null) { fillAfterTags = new HashSet<Object>(); }

            // Only the duct and room Uids are passed here, yet SetFillAfterTagsToSelectedShapes
            // also compares IsVerticalDuct, so this tag matches only shapes whose vertical flag
            // equals this tag's.
            var tag = new DuctInfoTag(ductUid, roomUid);
            fillAfterTags.Add(tag);
        }
        /// <summary>
        /// Accepts any tag object, but SetFillAfterTagsToSelectedShapes only resolves VRoom,
        /// SystemInfoTag and DuctInfoTag tags to shapes.
        /// </summary>
        private void SetAddObjectToFillAfterTags(Object tag) {
            if (fillAfterTags == null) { fillAfterTags = new HashSet<Object>(); }
            fillAfterTags.Add(tag);
        }

        #endregion
        #region SelectedShapesオブジェクトセットアップ
        /// <summary>
        /// FillAfterタグに関連する図形オブジェクトをSelectedShapesにセットします。
        /// </summary>
        private void SetFillAfterTagsToSelectedShapes() {
            // shapes holds the matches for one tag, while list gathers the matches across all tags
            // before they are merged into the selection.
            List<SdoShape> shapes = new List<SdoShape>();
            List<SdoShape> list = new List<SdoShape>();

            // fillAfterTags must already have been created by one of the setters above; each tag
            // is compared against every shape on the active page.
            foreach (var tag in fillAfterTags) {
                // ルームオブジェクト
                if (tag is VRoom) {
                    var vRoomUid = ((VRoom)tag).Uid;
                    // Room tags match by Uid alone, so a room drawn as several shapes contributes
                    // all of them.
                    shapes = ActivePageInfo.Page.Shapes.Where(shape => 
                        shape.Tag is VRoom && ((VRoom)shape.Tag).Uid == vRoomUid).ToList();

                // ダクトシステムオブジェクト
                } else if (tag is SystemInfoTag) {
                    var systemUid = ((SystemInfoTag)tag).VSystem.Uid;
                    shapes = ActivePageInfo.Page.Shapes.Where(shape =>
                        shape.Tag is SystemInfoTag && ((SystemInfoTag)shape.Tag).VSystem.Uid == systemUid).ToList();

                // ダクトオブジェクト
                } else if (tag is DuctInfoTag) {
                    var ductTag = (DuctInfoTag)tag;
                    // Duct tags must agree on duct Uid, room Uid and vertical flag, so a duct
                    // drawn across several rooms contributes only the piece for the tagged room.
                    shapes = ActivePageInfo.Page.Shapes.Where(shape =>
                        shape.Tag is DuctInfoTag && 
                        ((DuctInfoTag)shape.Tag).DuctUid == ductTag.DuctUid &&
                        ((DuctInfoTag)shape.Tag).RoomUid == ductTag.RoomUid &&
                        ((DuctInfoTag)shape.Tag).IsVerticalDuct == ductTag.IsVerticalDuct).ToList();
                }
                // A shape matched by two tags lands in list twice; the HashSet merge below
                // collapses such duplicates.
                list.AddRange(shapes);
            }

            // 選択リストに追加
            if (ActivePageInfo.SelectedShapes == null) {
                // With no selection yet, the gathered shapes become the whole selection; otherwise
                // they are added to the existing selection without dropping anything.
                ActivePageInfo.SelectedShapes = new HashSet<SdoShape>(list);
            } else {
                foreach (var shape in list) {
                    if (ActivePageInfo.SelectedShapes.Contains(shape) == false) { ActivePageInfo.SelectedShapes.Add(shape); }
                }
            }
        }

        /// <summary>
        /// 選択された配管の関連配管を選択リストにセットします。
        /// </summary>
        /// <param name="newSelectShapes">現在選択された図形リスト</param>
        /// <param name="oldSelectShapes">古い選択された図形リスト</param>
        /// <param name="isSingleClick">シングルクリックかどうか trueの場合はシングルクリック/falseの場合はダブルクリック</param>
        private void GetMouseSelectDuctShapses(HashSet<SdoShape> newSelectShapes, HashSet<SdoShape> oldSelectShapes, bool isSingleClick) {
            // Works only on shapes that newSelectShapes gained over oldSelectShapes, and writes
            // the extra shapes straight into newSelectShapes, so the caller's set changes in
            // place.
            VContainer vContainer = Belnedex.Seacd.Model.Project.Current.VContainer;

            // 選択された図形リストから追加された図形リストを作成
            HashSet<SdoShape> selectShapes = new HashSet<SdoShape>(newSelectShapes.Except(oldSelectShapes));

            // 追加された図形リストから配管固有情報のTag情報リストを作成
            HashSet<DuctInfoTag> selectTags = new HashSet<DuctInfoTag>(selectShapes.Where(shape => shape.Tag is DuctInfoTag).Select(shape => (DuctInfoTag)shape.Tag));

            // 選択時に追加で付け加える図形
            HashSet<SdoShape> appendShapes = new HashSet<SdoShape>();
            // Each newly picked duct tag falls into one of three cases: a plain non-pass duct
            // piece, a pass-through duct, or a vertical duct.
            foreach (var selectTag in selectTags) {
                // ダクト情報を取得
                VDuct vDuct = vContainer.Ducts.TryItem(selectTag.DuctUid);

                // ダクト情報が給排気の単一ダクト（縦配管は除く）だった場合
                if (!selectTag.IsVerticalDuct && !vDuct.IsPass) {
                    // The base room connection is the duct's root; the route search below runs
                    // only when the clicked piece sits in that root room.
                    var rootRoom = vDuct.RoomConnections.FirstOrDefault(room => room.IsBase);

                    // 選択した図形の室情報とルートが同じだった場合
                    if (rootRoom.Uid == selectTag.RoomUid) {
                        // 経路上の各ダクトから縦配管を探しだし、追加図形リストに登録する
                        var subDucts = vContainer.Ducts.Where(duct => duct.AirSectionType == vDuct.AirSectionType &&
                                                                      duct.RoomConnections.Any(room => room.IsBase && room.Uid == rootRoom.Uid && room.Position == rootRoom.Position));
                        foreach (var subDuct in subDucts) {
                            var verticalDucts = vContainer.Ducts.Where(duct => duct.AirSectionType == vDuct.AirSectionType &&
                                                                               duct.RoomConnections.Any(room => room.IsBase && room.Uid == rootRoom.Uid && room.Position == rootRoom.Position));

                            // 見つかった縦配管を選択用図形オブジェクトに登録する
                            foreach (var verticalDuct in verticalDucts) {
                                DuctInfoTag verticalDuctTag = new DuctInfoTag(selectTag.DuctUid, Guid.Empty);
                                verticalDuctTag.IsVerticalDuct = true;

                                // Every duct with the same air section type whose base connection
                                // has the root's Uid and Position counts as part of the route.
                                // Shapes are matched by that duct's Uid alone, so all of its
                                // pieces are appended.
                                var vDuctObjs = ActivePageInfo.Page.Shapes.Where(shape => (shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).DuctUid == verticalDuct.Uid)); ;
                                foreach (var vDuctObj in vDuctObjs) {
                                    appendShapes.Add(vDuctObj);
                                }
                            }
                        }
                    }

                    // ダクト情報が通過ダクトだった場合
                }
                else if (!selectTag.IsVerticalDuct && vDuct.IsPass) {
                    // ルーム数が２つの場合（１スパンのみ）
                    if (vDuct.RoomConnections.Count == 2) {
                        // 両端のルームを取得
                        var rooms = ActivePageInfo.Page.Shapes.Where(shape =>
                            shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).DuctUid == selectTag.DuctUid);

                        // それぞれのルーム上の通過配管を図面オブジェクトリストに追加する
                        foreach (var room in rooms) {
                            // For a pass-through duct spanning exactly two rooms, every page shape
                            // of that duct is appended, so clicking one room's segment also
                            // selects the other. Pass ducts with any other room count add nothing.
                            appendShapes.Add(room);
                        }
                    }
                // ダクト情報が縦配管だった場合
                } else if(selectTag.IsVerticalDuct) {
                    // A single click always goes on to add the branch pieces below; a double click
                    // does so only when the check in the else branch sets isSelectBoth.
                    var isSelectBoth = isSingleClick;

                    // シングルクリック時はすべての縦配管を選択状態にする
                    if (isSingleClick) {
                        // Appends every page shape whose tag Equals the clicked vertical tag.
                        var verticalDucts = ActivePageInfo.Page.Shapes.Where(shape => shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).Equals(selectTag));

                        // 選択用図形オブジェクトに登録する
                        foreach (var verticalDuct in verticalDucts) {
                            appendShapes.Add(verticalDuct);
                        }

                    // ダブルクリック時、２個縦配管のある系統かを調べ、片方だけ選択されている場合に
                    // もうひとつを追加して２つ選択する状態をつくする
                    } else {
                        // ２つあるかを調べる。
                        DuctInfoTag verticalDuctTag = new DuctInfoTag(selectTag.DuctUid, Guid.Empty);
                        verticalDuctTag.IsVerticalDuct = true;
                        // The probe tag carries the duct Uid, an empty room Uid and the vertical
                        // flag; verticalDucts collects the matching shapes in the new selection.
                        var verticalDucts = newSelectShapes.Where(shape =>(shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).Equals(verticalDuctTag))).ToList();

                        // counts is the number of matching shapes on the whole page. Example: a
                        // duct drawn with two vertical shapes, both in newSelectShapes, gives 2 ==
                        // 2 and keeps them; with only one present, 1 != 2 and that one is removed
                        // from SelectedShapes.
                        var counts = ActivePageInfo.Page.Shapes.Count(shape => (shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).Equals(verticalDuctTag)));

                        // ２つとも縦配管だった場合は片方だけ選択されているはず
                        if (verticalDucts.Count == counts) {
                            isSelectBoth = true;
                        } else {
                            // ダブルのときは選択状態を解除
                            for (int i = verticalDucts.Count - 1; i >= 0; i--) {
                                // The loop walks an already materialized list by index, so
                                // removing from SelectedShapes cannot disturb it.
                                ActivePageInfo.SelectedShapes.Remove(verticalDucts[i]);
                            }
                        }

                    }

                    // ２つとも縦配管を選択する見込みがあるとき
                    if (isSelectBoth) {
                        // ルームの子配管を図面オブジェクトリストに追加する
                        var subRooms = ActivePageInfo.Page.Shapes.Where(shape =>
                            shape.Tag is DuctInfoTag && ((DuctInfoTag)shape.Tag).DuctUid == selectTag.DuctUid && ((DuctInfoTag)shape.Tag).IsVerticalDuct == false);
                        // Appends the non-vertical pieces of the same duct whose RoomUid is not
                        // one of the duct's base connections.
                        foreach (var subRoom in subRooms) {
                            var connectRoomdUid = ((DuctInfoTag)subRoom.Tag).RoomUid;
                            if (!vDuct.RoomConnections.Any(room => room.IsBase && room.Uid == connectRoomdUid)) {
                               appendShapes.Add(subRoom);
                            }
                        }
                    }
                }
            }
            // 選択リストに現在選択がされていない図形を追加
            foreach (SdoShape item in appendShapes) {
                // Shapes already in newSelectShapes are skipped; the rest are added so the caller
                // sees the grown selection.
                if (!newSelectShapes.Contains(item)) { newSelectShapes.Add(item); }
            }
        }

        /// <summary>
        /// 選択された配管の関連配管を削除リストにセットします。
        /// </summary>
        /// <param name="removeShapes">削除対象の図形リスト</param>
        /// <param name="isSingleClick">シングルクリックかどうか</param>
        /// <returns>削除リスト</returns>
        private HashSet<SdoShape> GetMouseRemoveDuctShapses(HashSet<SdoShape> removeShapes, bool isSingleClick) {

            // Only duct shapes are examined. They are copied to a list first because
            // AppendRelationRemoveDucts receives removeShapes and may change it while this loop
            // runs.
            List<SdoShape> list = removeShapes.Where(shape => shape.Tag is DuctInfoTag).ToList();
            // 選択した図形に関連する配管を調べる。
            foreach (var item in list) {
                DuctInfoTag ductTag = (DuctInfoTag)item.Tag;
                AppendRelationRemoveDucts(ductTag, removeShapes);
            }

            // Returns the same set instance that was passed in, including anything
            // AppendRelationRemoveDucts added to it.
            return removeShapes;
        }
        #endregion
    }

}
