/*
 * Hosts the air-conditioning selection drawing: a user control whose code-behind connects a view
 * model taken from DataContext to the drawing page view. It also routes edit, drawing and
 * master-data commands to that view model and handles drag-and-drop of rooms and appliance entries
 * from a list onto zones. On Loaded it subscribes to the view model's property-change and message
 * events, draws the page and registers command bindings, which Unloaded clears again. While an
 * appliance is dragged, DragOver asks the view model for a guide shape and copies it onto the
 * canvas as WPF shapes kept in WpfGuideShapeList. DragLeave, Drop, the drag-end handler and the
 * context menu remove those shapes. Drop changes the model inside a DoRecordServer record, redraws
 * and reselects, and sets isDrop so that the next full refresh skips recolouring the selection.
 */
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.AcDiagramDrawing;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Cursor = System.Windows.Input.Cursor;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using ListView = System.Windows.Controls.ListView;


namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 空調機器選定
    /// </summary>
    public partial class AcSelectionDrawingView : System.Windows.Controls.UserControl
    {
        // ViewModel
        private AcSelectionDrawingViewModel vm;

        /// <summary>
        /// ドラッグイベント
        /// </summary>
        private bool isListViewItemDragdEvents = false;

        #region クラスフィールド
        /// <summary>
        /// キャンバスに描いているガイド図形リスト
        /// </summary>
        public List<object> WpfGuideShapeList;
        /// <summary>
        /// Set to true by this_Drop once it has selected the added objects. On the next "this"
        /// refresh, vm_PropertyChanged reads it to skip ChangeSelectedColor once, then sets it back
        /// to false.
        /// </summary>
        public bool isDrop = false;

        //空調機器の値をtooltipに表示する 2014/3/4
        private ToolTip appInfoToolTip;
        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="AcSelectionDrawingView"/> class.
        /// </summary>
        public AcSelectionDrawingView()
        {
            // InitializeComponent builds the XAML tree, including drawingPageView, so it has to
            // run before the two settings below touch that element.
            this.InitializeComponent();

            //============================================
            // 初期化
            //============================================
            this.drawingPageView.IsScrollBarVisible = true;         //スクロールバー
            // Both flags are set once here and are not changed anywhere else in this class.
            this.drawingPageView.IsRectSelection = true;            //四角形選択図形
        }

        //============================================================
        // メソッド
        //============================================================

        /// <summary>
        /// Called when <see cref="View.Loaded"/> event occurred.
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {

            // The view model and the event subscriptions are attached once. Loaded can fire again
            // after the control has been unloaded and reloaded, and the null check on vm keeps the
            // handlers from being added a second time.
            if (this.vm == null && this.DataContext != null)
            {
                // A direct cast, so a DataContext of any other type throws InvalidCastException
                // instead of leaving vm null.
                this.vm = (AcSelectionDrawingViewModel)this.DataContext;
                // Both subscriptions stay in place for the life of the control; this_Unloaded
                // clears the command bindings but does not remove these handlers.
                this.vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                this.vm.Messenger.ShowMessage += new Belnedex.Seacd.Logic.Messenger.ShowMessageEventHandler(messenger_ShowMessage);

                // The Enter handler below looks for tags of exactly these two types when it
                // searches TagExistShapes for appliance info.
                this.drawingPageView.TagExistShapeTypeFilters = new Type[] { 
                    typeof(AcShapeTag)
                    ,typeof(AcOutdoorShapeTag)
                };
                this.drawingPageView.TagExistShapeEnter += new System.Windows.Input.MouseEventHandler(drawingPageView_TagExistShapeEnter);
                this.drawingPageView.TagExistShapeLeave += new System.Windows.Input.MouseEventHandler(drawingPageView_TagExistShapeLeave);
            }
            // This block runs on every Loaded, unlike the one above. It redraws, points
            // drawingPageView at the active page (or at null when there is none), and adds back
            // the bindings that this_Unloaded cleared.
            if (this.vm != null)
            {

                this.vm.DrawingView();
                // ActivePageInfo can be null before any page exists; the drawing view then gets no
                // page instead of failing.
                this.drawingPageView.ActivePage = (this.vm.ActivePageInfo == null) ? (SdoPage)null : this.vm.ActivePageInfo.Page;
                this.drawingPageView.Focus();

                //コマンドをインスタンス化する。
                this.InputBindings.Add(new InputBinding(Belnedex.Seacd.Command.EditCommands.Delete, Belnedex.Seacd.Command.EditCommands.DeleteKeyGesture));
                // Each routed command is paired with an Executed handler and a CanExecute handler
                // defined further down. Delete is also reachable through the key gesture bound on
                // the line above.
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.ViewCommands.AcApplianceChange, acAppChange_Executed, acAppChange_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.MasterDataCommands.AddUserAcAppliance, addUserAcAppliance_Executed, addUserAcAppliance_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.Delete, delete_Executed, delete_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.MoveLeft, moveToLeft_Executed, moveToLeft_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.EditCommands.MoveRight, moveToRight_Executed, moveToRight_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.ShowCeiling, showCeiling_Executed, showCeiling_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.HideCeiling, hideCeiling_Executed, hideCeiling_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.IndoorLocationTypeCeiling, indoorLocationTypeCeiling_Executed, indoorLocationTypeCeiling_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.IndoorLocationTypeWall, indoorLocationTypeWall_Executed, indoorLocationTypeWall_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.IndoorLocationTypeFloor, indoorLocationTypeFloor_Executed, indoorLocationTypeFloor_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.IndoorLocationType, indoorLocationType_Executed, indoorLocationType_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.JoinZone, joinZone_Executed, joinZone_CanExecute));
                this.CommandBindings.Add(new CommandBinding(Belnedex.Seacd.Command.DrawingCommands.UnjoinZone, unjoinZone_Executed, unjoinZone_CanExecute));

                //表示も含めて再描画
                if (this.vm.ActivePageInfo != null)
                {
                    // Selection processing runs only when a page is active, because it works on
                    // that page's selected shapes.
                    this.vm.ExecuteOnObjectSelected();
                }
            }

        }
        /// <summary>
        /// Called when <see cref="View.Unloaded"/> event occurred.
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="e">イベント引数</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {

            //コマンドをクリアする。
            this.InputBindings.Clear();
            // Clear removes every binding on this control, not only those added in this_Loaded.
            // The next Loaded adds the full set again, so the bindings are never doubled across
            // reloads.
            this.CommandBindings.Clear();
        }

        /// <summary>
        /// The view model raises ShowMessage and gets the user's answer back through the event
        /// arguments.
        /// </summary>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The button the user clicks is stored in e.Result. The event is raised synchronously,
            // so the view model can read the result as soon as the raise returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }


        /// <summary>
        /// Only the property name "this" is handled. The view model uses it to ask for a full
        /// refresh of the view, and every other property change is ignored here.
        /// </summary>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this") {
                var currentProject = Project.Current;
                // Setting DataContext to null and then back to the same object makes every binding
                // in the control re-evaluate against the current view model state.
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
                // When the container has no systems left, UserLayoutBlockInfos is emptied before
                // the page is redrawn.
                if (!currentProject.AcContainer.Systems.Any()) {
                    currentProject.AcContainer.UserLayoutBlockInfos.Clear();
                }
                this.vm.DrawingView();

                //ReSelectShapesはDrawingView()の後に呼び出す必要がある。
                //DrawingView()の中でSelectedShapes.Clear()が呼ばれるため。
                this.vm.ReSelectShapes();

                // Recolouring is skipped once right after a drop, because this_Drop has already
                // selected the new objects. isDrop is reset only inside this active-page branch,
                // so it stays set while no page is active.
                if (this.vm.ActivePageInfo != null) {
                    //ライトアップ
                    if (this.isDrop == false) {
                        // The second argument tells ChangeSelectedColor whether this control
                        // currently has keyboard focus, the same choice the focus handlers make
                        // with true and false.
                        this.vm.ChangeSelectedColor(this.vm.ActivePageInfo.SelectedShapes,
                            WpfTools.IsKeyboardFocus(this));
                    }
                    this.isDrop = false;
                    // The page is assigned again after the redraw so the drawing view shows the
                    // page that is active now, which may have changed.
                    this.drawingPageView.ActivePage = this.vm.ActivePageInfo.Page;
                }
                else {
                    this.drawingPageView.ActivePage = null;
                }

                // Makes WPF query every CanExecute handler again, because the view model state
                // those handlers read may have changed during the refresh.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        ///////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Called when <see cref="View.DragOver"/> event occurred.
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="e">イベント引数</param>
        private void this_DragOver(object sender, DragEventArgs e)
        {
            //============================================
            // ドロップ効果を設定
            //============================================
            e.Effects = DragDropEffects.None;

            //============================================
            // ドラッグ＆ドロップしているアイテムを取得
            //============================================
            List<object> dragItems = null;
            // Only data packaged as ControlDragData is recognised. Anything else leaves dragItems
            // null and the effect at None, so no drop is offered.
            ControlDragData dragData = e.Data.GetData(typeof(ControlDragData)) as ControlDragData;
            if (dragData != null) {
                dragItems = dragData.DragItems;
                // The source's Dragged event is subscribed once per drag, and ListViewDrag_Dragged
                // unsubscribes it and clears the flag when the drag ends. The -= before += keeps a
                // single subscription even if the flag was reset while a handler was still
                // attached.
                if (this.isListViewItemDragdEvents == false) {     //ドラッグ＆ドロップ最後に選択解除するために
                                                                   //ドラッグ＆ドロップし終わったら、イベント
                    dragData.Sender.Dragged -= new DraggedEventHandler(ListViewDrag_Dragged);
                    dragData.Sender.Dragged += new DraggedEventHandler(ListViewDrag_Dragged);
                    this.isListViewItemDragdEvents = true;
                }

            }

            //============================================
            // ドラッグ＆ドロップ可能な項目ソースの場合
            //============================================
            if (dragItems != null) {
                // The kind of drag is decided from the first item alone. A room drag is accepted
                // whenever an active system exists, with no check on position.
                var currentAcSystem = Project.Current.AcContainer.ActiveSystem;
                if (dragItems[0] is Room) {
                    //室をドラッグ＆ドロップの場合
                    if (currentAcSystem != null) {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                    }
                }
                else if (dragItems[0] is ApplianceSelectionInfo) {
                    //空調機器をドラッグ＆ドロップの場合
                    //------------------------------
                    // ドラッグ＆ドロップ対象のゾーンを取得
                    //------------------------------
                    SdoShapeList dropShapeList = null;
                    // GetDropZone returns null when the cursor is not over a zone shape. The shape
                    // list it outputs is not used further in DragOver.
                    var dropZone = GetDropZone(sender, e, out dropShapeList);

                    //------------------------------
                    //ドラッグ＆ドロップ可能かチェック
                    //------------------------------
                    var project = Project.Current;

                    // Three tests must all pass: an active system exists, no room in the drop zone
                    // has IsAirCondition false, and some zone appliance belongs to the active
                    // system. A null dropZone does not by itself reject the drag; the room test
                    // then compares ZoneUid with null.
                    if (currentAcSystem != null
                        && !project.AcContainer.Rooms.Any(item => item.ZoneUid == dropZone?.Uid && item.Room.IsAirCondition == false)
                        && project.ApplianceContainer.ZoneApps.Any(item => item.SystemUid == currentAcSystem.Uid)) {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;

                        //ガイド表示
                        var activePage = vm.ActivePageInfo.Page;
                        // The drag position relative to sender is converted into drawing world
                        // coordinates, which DrawGuide and DrawWpfGuide both take.
                        var worldPoint = WpfShapeTools.ConvertWorldPoint(activePage, (Visual)sender, e);
                        // The guide shapes from the previous DragOver are removed first, so the
                        // canvas shows only the guide for the current position.
                        WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);
                        // The result tells whether the guide is at the right end, and DrawWpfGuide
                        // uses that to decide whether to add the connecting line. The guide itself
                        // is read back from ViewFrontShapes.
                        var isRightEnd = vm.DrawGuide(worldPoint);
                        if (activePage.ViewFrontShapes.Count > 0) {
                            // Only the first front shape is turned into WPF shapes.
                            var guideShape = activePage.ViewFrontShapes.FirstOrDefault();
                            this.DrawWpfGuide((Visual)sender, guideShape, worldPoint, isRightEnd);
                        }
                        // ViewFrontShapes is emptied after the copy, so the guide remains only as
                        // the WPF shapes listed in WpfGuideShapeList and not as page shapes.
                        activePage.ViewFrontShapes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Called when <see cref="View.DragLeave"/> event occurred.
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="e">イベント引数</param>
        private void this_DragLeave(object sender, DragEventArgs e)
        {

            // ドロップ可能項目以外のドラッグ
            if (this.vm.ActivePageInfo != null) {
                // With Effects at None the guide is cleared at once. Otherwise it is cleared only
                // if the cursor has left the visible drawing area, which the code below computes.
                if (e.Effects == DragDropEffects.None) {
                    //ドラッグ＆ドロップと無関係
                    WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);
                    
                }
                else {
                    //------------------------
                    //図面表示範囲内かどうか
                    //------------------------
                    var activePage = vm.ActivePageInfo.Page;
                    // The two corners of the visible world rectangle are converted to WPF points
                    // relative to this control and together form the test rectangle.
                    var viewWorldRectRegion = activePage.ScreenDevice.ViewWorldRectRegion;
                    //図面表示範囲内のオリジン座標を取得
                    var viewWorldX1Y1Point = new SdoPoint(viewWorldRectRegion.X1, viewWorldRectRegion.Y1);
                    var viewWorldX2Y2Point = new SdoPoint(viewWorldRectRegion.X2, viewWorldRectRegion.Y2);
                    var viewX1Y1Point = WpfShapeTools.ConvertWpfPoint(activePage, this, viewWorldX1Y1Point);
                    var viewX2Y2Point = WpfShapeTools.ConvertWpfPoint(activePage, this, viewWorldX2Y2Point);
                    var viewWpfRectRegion = new SdoRectRegion(viewX1Y1Point.X, viewX1Y1Point.Y,
                        viewX2Y2Point.X, viewX2Y2Point.Y);

                    //図面表示領域からはみ出した場合は、ガイド表示をクリア
                    var cursorPoint = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                    // The screen cursor position is taken into world coordinates and back into a
                    // WPF point, then offset by the drawing view's screen origin. Example: with
                    // the view's top-left at screen (100, 50) and drageWpfPoint at (340, 250),
                    // dragPoint is (240, 200).
                    var worldPoint = WpfShapeTools.ConvertWorldPoint(activePage, this.drawingPageView, cursorPoint);
                    var drageWpfPoint = WpfShapeTools.ConvertWpfPoint(activePage, this.drawingPageView, worldPoint);
                    var basePoint = this.drawingPageView.PointToScreen(new System.Windows.Point(0, 0));
                    var dragPoint = new SdoPoint(drageWpfPoint.X - basePoint.X, drageWpfPoint.Y - basePoint.Y);
                    // Height is NaN when no explicit height is set. Otherwise the rectangle's
                    // bottom grows by the scrollbar height: a Y2 of 500 with a height of 17
                    // becomes 517, so a cursor over the horizontal scrollbar still counts as
                    // inside.
                    if (!this.drawingPageView.hScrollBar.Height.Equals(Double.NaN)){
                        //スクロールバーの分だけテストを検証領域を拡大
                        viewWpfRectRegion.Y2 += drawingPageView.hScrollBar.Height;
                    }
                    // The guide is cleared only when the cursor point lies outside the test
                    // rectangle; inside it, the guide is left as drawn.
                    if (!viewWpfRectRegion.InPoint(dragPoint)) {
                        WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);
                    }
                }
            }

            // Handled is set on every path, including when no page is active.
            e.Handled = true;
        }

        /// <summary>
        /// ドラッグした項目がドロップされた時にコールされます。
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void this_Drop(object sender, DragEventArgs e)
        {
            // Everything happens inside the active-system check. With no active system the drop is
            // ignored, and the guide is left for ListViewDrag_Dragged to remove when the drag
            // ends.
            var project = Project.Current;
            var currentAcSystem = project.AcContainer.ActiveSystem;
            //============================================
            // アクティブな系統がある場合のみ
            //============================================
            if (currentAcSystem != null)
            {

                //============================================
                // ドラッグ＆ドロップしているアイテムを取得
                //============================================
                ControlDragData dragData = e.Data.GetData(typeof(ControlDragData)) as ControlDragData;
                // A drop of data that is not ControlDragData does nothing, matching DragOver,
                // which never offered a drop for it.
                if (dragData != null)
                {
                    List<object> dragItems = dragData.DragItems;
                    if (dragItems != null)
                    {
                        // activePage is captured before the model changes and is used later for
                        // ZoomAll after the redraw.
                        var activePage = vm.ActivePageInfo.Page;
                        DoRecorder recode;
                        Belnedex.Seacd.Model.AcZone dropZone = null;
                        SdoShapeList dropShapeList = null;
                        //============================================
                        // ドロップした項目が室かどうか
                        //============================================
                        int dropPositionIndex = -1;
                        // For a room drop, the room is added, the project is updated and the
                        // record is closed, all between BeginRecord and EndRecord, so the changes
                        // form one recorded unit. dropZone stays null and dropPositionIndex stays
                        // -1 on this path.
                        if (dragItems[0] is Room)
                        {
                            //ドラッグした項目が室の場合は、
                            //ドロップ位置が含むゾーンに室を追加する。
                            recode = project.DoRecordServer.BeginRecord("空調機器選定: 室ドロップ");
                            vm.AddDroppedRoom(dragItems);
                            project.Update();
                            project.DoRecordServer.EndRecord(recode);
                        }
                        //============================================
                        // ドロップした項目が空調機器かどうか
                        //============================================
                        else if (dragItems[0] is ApplianceSelectionInfo)
                        {
                            //ドラッグした項目が空調機器の場合は、
                            //ドロップ位置が含むゾーンに空調機器を追加する。

                            //============================================
                            // ドロップ対象のゾーンを取得
                            //============================================
                           dropZone = GetDropZone(sender, e, out dropShapeList);


                            //============================================
                            // ドロップした項目の追加
                            //============================================
                            project = Project.Current;
                            // An appliance is added only over a zone in which no room has
                            // IsAirCondition false. Otherwise no record is opened and
                            // dropPositionIndex stays -1.
                            if (dropZone != null && !project.AcContainer.Rooms.Any(item => item.ZoneUid == dropZone.Uid && item.Room.IsAirCondition == false))
                            {
                                // The record is opened before the world point is computed and
                                // before the insertion, so every model change made by
                                // AddDroppedAppliance falls inside it.
                                recode = project.DoRecordServer.BeginRecord("空調機器選定: 機器ドロップ");
                                //------------------------------
                                //ドロップ点をワールド座標で取得
                                //------------------------------
                                var worldPoint = WpfShapeTools.ConvertWorldPoint(activePage, (Visual)sender, e);
                                // 追加処理を実行する
                                dropPositionIndex = AddDroppedAppliance(worldPoint, dragItems, dropShapeList, dropZone);
                                // An index of 0 or more means at least one appliance was inserted:
                                // the project is updated and the record is ended. A result of -1
                                // means nothing was inserted, and the record is cancelled without
                                // an update.
                                if (dropPositionIndex > -1)
                                {
                                    // project.Update runs after the insert and before EndRecord,
                                    // as in the room branch, so the update is part of the same
                                    // record.
                                    project.Update();
                                    project.DoRecordServer.EndRecord(recode);
                                }
                                else
                                {
                                    // The second argument to CancelRecord is false on this path.
                                    project.DoRecordServer.CancelRecord(recode, false);
                                }
                            }
                        }

                        //============================================
                        // 再描画
                        //============================================
                        var isViewAll = this.vm.DrawingView();
                        // Redraw and reselection run for every recognised drop, even one that
                        // added nothing. For room drops SelectAddedObjects receives -1 and a null
                        // zone.
                        this.vm.SelectAddedObjects(dropPositionIndex, dragItems, dropZone);
                        // Tells the next "this" refresh in vm_PropertyChanged not to recolour the
                        // selection that SelectAddedObjects just set.
                        this.isDrop = true;
                        // The page zooms to show everything only for room drops, and only when
                        // DrawingView returned true.
                        if (isViewAll && (dragItems[0] is Room))
                        {
                            //作成時に全体表示
                            activePage.ZoomAll();
                        }

                        //============================================
                        // ガイド表示削除
                        //============================================
                        WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);

                        //============================================
                        // パフォーマンス改善 2014/4/27
                        //============================================
                        this.drawingPageView.Focus();
                        // Focus is moved back to the drawing view before the bindings are reset
                        // and the selection is processed again, so the drawing keeps keyboard
                        // input after the drop.
                        this.vm.OnBindReset();
                        // Selection processing runs last, after the redraw, the reselection and
                        // the binding reset.
                        this.vm.ExecuteOnObjectSelected();
                    }
                }
            }
        }

        /// <summary>
        ///項目のドラッグを終了した時にコールされます
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void ListViewDrag_Dragged(object sender, EventArgs e)
        {
            //============================================
            // 図面に描いてあるガイドを削除と
            // WpfGuideShapeListクリア
            //============================================
            if (this.WpfGuideShapeList != null && this.WpfGuideShapeList.Count > 0)
            {
                // ClearWpfGuideShape is called only when guide shapes are listed, so a drag that
                // never drew a guide does not touch the canvas.
                WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);
            }

            //ドラッグ＆ドロップ最後に選択解除するために
            //ドラッグイベント削除
            ControlDrag control = (ControlDrag)sender;
            // Unsubscribing here and resetting the flag mirrors the subscription in this_DragOver,
            // so the next drag subscribes afresh. The cast assumes the sender is a ControlDrag.
            control.Dragged -= this.ListViewDrag_Dragged;
            this.isListViewItemDragdEvents = false;
        }

        /// <summary>
        /// Called when Opened event occurred.
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="e">イベント引数</param>
        private void this_Opened(object sender, RoutedEventArgs e)
        {
            //============================================
            //コンテキストメニューが開いたらガイド表示を削除する
            //============================================
            WpfShapeTools.ClearWpfGuideShape(this.drawingPageView.canvas, ref this.WpfGuideShapeList);

            //============================================
            //屋内機器位置を設定するメニュー
            //============================================
            this.menuItemIndoorLocationTypeCeiling.IsChecked = this.vm.IsIndoorLocationTypeCeiling;
            // The check marks are copied from the view model each time the menu opens. The
            // location Executed handlers in this class do not update the menu items themselves.
            this.menuItemIndoorLocationTypeWall.IsChecked = this.vm.IsIndoorLocationTypeWall;
            this.menuItemIndoorLocationTypeFloor.IsChecked = this.vm.IsIndoorLocationTypeFloor;

        }
        //============================================
        //アクティブ画面の選択部分のライトアップ 2013/8/9
        //============================================
        private void this_GotFocus(object sender, RoutedEventArgs e)
        {
            // All three checks are needed: vm stays null until this_Loaded assigns it, and
            // ActivePageInfo can be null. The selection is recoloured with true, the page is
            // redrawn and the view is updated; this_LostFocus repeats the same steps with false.
            if (Project.Current != null && this.vm != null && this.vm.ActivePageInfo != null)
            {
                this.vm.ChangeSelectedColor(this.vm.ActivePageInfo.SelectedShapes, true);
                this.vm.ActivePageInfo.Page.Draw();
                this.drawingPageView.UpdateView();
            }
        }
        /// <summary>
        /// Mirrors this_GotFocus with the unfocused colour, so a selection is highlighted only in
        /// the view that has focus.
        /// </summary>
        private void this_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Project.Current != null && this.vm != null && this.vm.ActivePageInfo != null)
            {
                // This is the same call that vm_PropertyChanged makes, except that the focus flag
                // here is fixed instead of tested with IsKeyboardFocus.
                this.vm.ChangeSelectedColor(this.vm.ActivePageInfo.SelectedShapes, false);
                this.vm.ActivePageInfo.Page.Draw();
                this.drawingPageView.UpdateView();
            }
        }

        /// <summary>
        /// A double-click runs AcApplianceChange only when its CanExecute allows it. It goes
        /// through the command and not straight to the view model, so the same rule applies as for
        /// the menu.
        /// </summary>
        private void this_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With a null parameter the command's own CanExecute is asked first, so a double-click
            // never runs a change the command would reject.
            if (Belnedex.Seacd.Command.ViewCommands.AcApplianceChange.CanExecute(null))
            {
                Belnedex.Seacd.Command.ViewCommands.AcApplianceChange.Execute(null);
            }

        }

        /// <summary>
        /// 空調機器の図形にマウスを重ねた時に発生するイベントです｡
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">event arguments</param>
        private void drawingPageView_TagExistShapeEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // No tooltip is shown while any mouse button is held down, which covers drags and
            // rectangle selection.
            if( e.LeftButton == MouseButtonState.Pressed
                || e.MiddleButton == MouseButtonState.Pressed
                || e.RightButton == MouseButtonState.Pressed) {
                    return;
            }
            // Hovering does nothing when no project is current, since GetToolTipContent takes
            // Project.Current.
            if (Project.IsCurrent) {
                ApplianceInfo applianceInfo = null;
                
                //=========================================
                // 同じ位置に複数の図形がある場合に備えて、すべて探索
                //=========================================
                foreach (var item in this.drawingPageView.TagExistShapes) {
                    // The first visible AcShapeTag with appliance info wins, and an
                    // AcOutdoorShapeTag is accepted without a visibility check. Example: an
                    // invisible indoor tag listed before an outdoor tag yields the outdoor tag's
                    // appliance.
                    AcShapeTag item_AcShapeTag = item.Tag as AcShapeTag;
                    if ((item_AcShapeTag != null) && (item_AcShapeTag.ApplianceInfo != null) && item_AcShapeTag.IsShapeVisible) {
                        applianceInfo = item_AcShapeTag.ApplianceInfo;
                        break;
                    } else {
                        AcOutdoorShapeTag item_AcOutdoorShapeTag = item.Tag as AcOutdoorShapeTag;
                        if((item_AcOutdoorShapeTag != null) && (item_AcOutdoorShapeTag.ApplianceInfo != null)) {
                            applianceInfo = item_AcOutdoorShapeTag.ApplianceInfo;
                            break;
                        }
                    }
                }

                // When no tag holds appliance info, any tooltip already showing is left as it is.
                if (applianceInfo != null) {

                    // The content is built from the current project and the appliance found, so
                    // the values shown are read again on each hover.
                    var appInfoContents = AppInfoContents.GetToolTipContent(Project.Current,applianceInfo);

                    // A single ToolTip is created on the first hover, copying this control's font,
                    // and reused afterwards. Only its Content changes per appliance.
                    if(appInfoToolTip ==null){
                        appInfoToolTip = new ToolTip();
                        appInfoToolTip.FontFamily = this.FontFamily;
                        appInfoToolTip.FontSize = this.FontSize;
                        appInfoToolTip.Visibility = Visibility.Visible;
                    }
                    appInfoToolTip.Content = appInfoContents;
                    // The tooltip is attached to drawingPageView and IsOpen is set, so it opens at
                    // once while the cursor is over the appliance shape.
                    drawingPageView.ToolTip = appInfoToolTip;
                    appInfoToolTip.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// 空調機器の図形からマウスを外した時に発生するイベントです｡
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">event arguments</param>
        private void drawingPageView_TagExistShapeLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Closes and detaches whatever ToolTip the drawing view holds, whether or not the
            // Enter handler set it. A later Enter attaches the same cached instance again.
            var tooltip = this.drawingPageView.ToolTip as ToolTip;
            if (tooltip != null)
            {
                tooltip.IsOpen = false;
                drawingPageView.ToolTip = null;
            }
        }

        /// <summary>
        /// 矢印キーを無視するようにする
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">event arguments</param>
        private void this_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys are marked handled in the tunnelling preview phase, so child elements
            // such as drawingPageView never receive them. All other keys pass through untouched.
            switch (e.Key)
            {
                //矢印キー
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        //============================================================
        // コマンド
        //============================================================
        /// <summary>
        /// Called when the AcApplianceChange command can excute.
        /// </summary>
        /// <param name="sender">AcApplianceChangeの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void acAppChange_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every CanExecute handler here asks the view model. The bindings are added only after
            // this_Loaded has assigned vm, so vm is set whenever WPF queries a bound command.
            e.CanExecute = this.vm.AcAppChangeCanExecuted();
        }

        /// <summary>
        /// Called when the AcApplianceChange command was executed.
        /// </summary>
        /// <param name="sender">AcApplianceChangeの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void acAppChange_Executed(object sender, ExecutedRoutedEventArgs e)
        {
                // Most Executed handlers call WorkViewLogic.Validation before the view model
                // action. zoomAll_Executed, the empty indoorLocationType_Executed and the three
                // location setters do not.
                WorkViewLogic.Validation();
                this.vm.AcAppChangeExecuted();
        }

        /// <summary>
        /// Called when the AddUserAcAppliance command can excute.
        /// </summary>
        /// <param name="sender">AddUserAcApplianceの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void addUserAcAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The enabled state comes from the view model's AddUserAcApplianceCanExecuted.
            e.CanExecute = this.vm.AddUserAcApplianceCanExecuted();
        }

        /// <summary>
        /// Called when the AddUserAcAppliance command was executed.
        /// </summary>
        /// <param name="sender">AddUserAcApplianceの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void addUserAcAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
                // Validation runs first here as well, before the view model opens its add action.
                WorkViewLogic.Validation();
                this.vm.AddUserAcApplianceViewExecute();
        }

        /// <summary>
        /// Called when the Delete command can excute.
        /// </summary>
        /// <param name="sender">Deleteの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is reachable both from the key gesture bound in this_Loaded and from the
            // command, and both check this same result.
            e.CanExecute = this.vm.DeleteCanExecute();
        }

        /// <summary>
        /// Called when the Delete command was executed.
        /// </summary>
        /// <param name="sender">Deleteの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the deletion in the view model.
            WorkViewLogic.Validation();
            this.vm.DeleteExecuted();
        }

        /// <summary>
        /// Called when the ShowCeiling command can excute.
        /// </summary>
        /// <param name="sender">ShowCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void showCeiling_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.ShowCeilingCanExecute();
        }

        /// <summary>
        /// Called when the ShowCeiling command was executed.
        /// </summary>
        /// <param name="sender">ShowCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void showCeiling_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the ceiling is shown.
            WorkViewLogic.Validation();
            this.vm.ShowCeilingExecuted();
        }

        /// <summary>
        /// Called when the HideCeiling command can excute.
        /// </summary>
        /// <param name="sender">HideCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void hideCeiling_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.HideCeilingCanExecute();
        }

        /// <summary>
        /// Called when the HideCeiling command was executed.
        /// </summary>
        /// <param name="sender">HideCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void hideCeiling_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the ceiling is hidden.
            WorkViewLogic.Validation();
            this.vm.HideCeilingExecuted();
        }

        /// <summary>
        /// Called when the MoveToLeft command can excute.
        /// </summary>
        /// <param name="sender">MoveToLeftの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void moveToLeft_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.MoveToLeftCanExecute();
        }

        /// <summary>
        /// Called when the MoveToLeft command was executed.
        /// </summary>
        /// <param name="sender">MoveToLeftの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void moveToLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the move to the left.
            WorkViewLogic.Validation();
            this.vm.MoveToLeftExecuted();
        }

        /// <summary>
        /// Called when the MoveToRight command can excute.
        /// </summary>
        /// <param name="sender">MoveToRightの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void moveToRight_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.MoveToRightCanExecute();
        }

        /// <summary>
        /// Called when the MoveToRight command was executed.
        /// </summary>
        /// <param name="sender">MoveToRightの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void moveToRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the move to the right.
            WorkViewLogic.Validation();
            this.vm.MoveToRightExecuted();
        }

        /// <summary>
        /// Called when the ZoomAll command can excute.
        /// </summary>
        /// <param name="sender">ZoomAllの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // These ZoomAll handlers are public and ask the view model, but this_Loaded does not
            // add a binding for them.
            e.CanExecute = this.vm.ZoomAllCanExecute();
        }

        /// <summary>
        /// Called when the ZoomAll command was executed.
        /// </summary>
        /// <param name="sender">ZoomAllの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void zoomAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This is the only Executed handler in this group that calls the view model without
            // validating first.
            this.vm.ZoomAllExecuted();
        }

        /// <summary>
        /// Called when the IndoorLocationType command can excute.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationType_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // IndoorLocationType's Executed handler is empty, so only this CanExecute result has
            // any effect for that command.
            e.CanExecute = this.vm.IndoorLocationTypeCanExecute();
        }

        /// <summary>
        /// Called when the IndoorLocationType command was executed.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the IndoorLocationTypeCeiling command can excute.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeCeiling_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The three location setters are always enabled, whatever the selection or state of
            // the view model.
            e.CanExecute = true;
        }

        /// <summary>
        /// Called when the IndoorLocationTypeCeiling command was executed.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeCeilingの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeCeiling_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Sets the location type through the view model. this_Opened shows the check marks
            // from the view model's IsIndoorLocationType properties.
            this.vm.IndoorLocationTypeCeilingExecuted();
        }

        /// <summary>
        /// Called when the IndoorLocationTypeWall command can excute.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeWallの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeWall_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Called when the IndoorLocationTypeWall command was executed.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeWallの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeWall_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same pattern as the ceiling setter: no validation, and the action is left to the
            // view model.
            this.vm.IndoorLocationTypeWallExecuted();
        }

        /// <summary>
        /// Called when the IndoorLocationTypeFloor command can excute.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeFloorの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeFloor_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Called when the IndoorLocationTypeFloor command was executed.
        /// </summary>
        /// <param name="sender">IndoorLocationTypeFloorの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void indoorLocationTypeFloor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same pattern as the other two location setters.
            this.vm.IndoorLocationTypeFloorExecuted();
        }

        /// <summary>
        /// Called when the JoinZone command can excute.
        /// </summary>
        /// <param name="sender">JoinZoneの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void joinZone_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The enabled state of joining zones comes from the view model.
            e.CanExecute = this.vm.JoinZoneCanExecute();
        }

        /// <summary>
        /// Called when the JoinZone command was executed.
        /// </summary>
        /// <param name="sender">JoinZoneの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void joinZone_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the zones are joined.
            WorkViewLogic.Validation();
            this.vm.JoinZoneExecuted();
        }

        /// <summary>
        /// Called when the UnjoinZone command can excute.
        /// </summary>
        /// <param name="sender">UnjoinZoneの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void unjoinZone_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.vm.UnjoinZoneCanExecute();
        }

        /// <summary>
        /// Called when the UnjoinZone command was executed.
        /// </summary>
        /// <param name="sender">UnjoinZoneの実行対象となったオブジェクト</param>
        /// <param name="e">イベント引数</param>
        public void unjoinZone_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs before the zones are split, as for joining.
            WorkViewLogic.Validation();
            this.vm.UnjoinZoneExecuted();
        }

        //============================================================
        // プライベートメソッド
        //============================================================
        /// <summary>
        /// マウスカーソル位置に応じて、ガイド図形をキャンバスに描く。
        /// ゾーンガイド図形かつ右端の場合は、室面積判定ガイド線も描く。
        /// </summary>
        /// <param name="sender">イベント発火源</param>
        /// <param name="guideShape">ガイド図形</param>
        /// <param name="worldPoint">マウス位置</param>
        /// <param name="isRightEnd">ガイド図形が右端か</param>
        private void DrawWpfGuide(System.Windows.Media.Visual sender,
            SdoShape guideShape,
            SdoPoint worldPoint,
            bool isRightEnd)
        {
            // The guide's two world corners are converted to WPF points relative to sender, the
            // same frame in which the cursor point is converted below.
            var activePage = vm.ActivePageInfo.Page;
            var guideX1Y1 = WpfShapeTools.ConvertWpfPointIntoX1Y1(activePage, sender, guideShape);
            var guideX2Y2 = WpfShapeTools.ConvertWpfPointIntoX2Y2(activePage, sender, guideShape);

            //キャンバスの取得。
            var canvasSize = this.drawingPageView.canvas.RenderSize;

            // The rectangle is drawn when top Y > 0, right X > 0, left X < canvas width and bottom
            // Y < canvas height. Example: on an 800x600 canvas a guide from (700,100) to (900,150)
            // passes and is drawn even though it runs past the right edge.
            if (guideX1Y1.Y > 0 && guideX2Y2.X > 0
                && guideX1Y1.X < canvasSize.Width && guideX2Y2.Y < canvasSize.Height) {
                //ガイドを図面内に描く場合
                //--------------------------
                //ガイド矩形を描画
                //--------------------------
                var rect = new System.Windows.Rect(guideX1Y1, guideX2Y2);
                // CreateWpfRectangle may return null, and then nothing is added. Every shape that
                // is added also goes into WpfGuideShapeList so ClearWpfGuideShape can remove it
                // later.
                var guideRectShape = WpfShapeTools.CreateWpfRectangle(activePage, rect, false); //長方形
                if (guideRectShape != null) {
                    this.drawingPageView.canvas.Children.Add(guideRectShape);
                    this.WpfGuideShapeList.Add(guideRectShape);//ガイド図形リストに保存
                }

                //--------------------------
                // ガイド線（右端ガイドシェイプのみ）             
                //--------------------------
                //空調機器や室判定ガイドの表示。ガイドの右端なら表示。
                if (isRightEnd) {
                    var startPoint = WpfShapeTools.ConvertWpfPoint(activePage, sender, worldPoint);
                    // The line runs from the cursor to the centre of the guide. With corners
                    // (100,40) and (180,80) the centre is (140,60).
                    var guideCenter = new System.Windows.Point(guideX1Y1.X + (guideX2Y2.X - guideX1Y1.X) / 2,
                        guideX1Y1.Y + (guideX2Y2.Y - guideX1Y1.Y) / 2);
                    var guideLine = WpfShapeTools.CreateWpfLine(activePage, startPoint, guideCenter);
                    if (guideLine != null) {
                        this.drawingPageView.canvas.Children.Add(guideLine);
                        this.WpfGuideShapeList.Add(guideLine);//ガイド図形リストに保存
                    }
                }
            } else if (isRightEnd && guideX1Y1.Y > 0 && guideX2Y2.X > 0) {
                //空調機器の場合で、図面外で、ゾーンより上にある場合
                //--------------------------
                // ガイド線（右端ガイドシェイプのみ）             
                //--------------------------
                var startPoint = WpfShapeTools.ConvertWpfPoint(activePage, sender, worldPoint);
                // Here the guide failed the width or height test but its top Y and right X are
                // still above 0. Only a right-end guide gets a line in this case, and no rectangle
                // is drawn.
                var guideCenter = new System.Windows.Point(guideX1Y1.X + (guideX2Y2.X - guideX1Y1.X) / 2,
                    guideX1Y1.Y + (guideX2Y2.Y - guideX1Y1.Y) / 2);
                var guideLine = WpfShapeTools.CreateWpfLine(activePage, startPoint, guideCenter);
                if (guideLine != null) {
                    this.drawingPageView.canvas.Children.Add(guideLine);
                    this.WpfGuideShapeList.Add(guideLine);//ガイド図形リストに保存
                }
            }
        }

        /// <summary>
        /// ドロップ対象のゾーンを取得する。
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        /// <param name="dropShapeList">ドロップ位置にある図形リスト</param>
        /// <returns>ドロップ位置のゾーンがない場合はnull</returns>
        private Belnedex.Seacd.Model.AcZone GetDropZone(object sender, DragEventArgs e, out SdoShapeList dropShapeList)
        {
            // vm.ActivePageInfo is read without a check, so callers reach this method only while a
            // page is active.
            var activePage = vm.ActivePageInfo.Page;
            var dropPoint = WpfShapeTools.ConvertWorldPoint(activePage, (Visual)sender, e);
            // The search region is the single drop point. The resulting list is returned through
            // dropShapeList even when no zone is found, and this_Drop passes it to
            // AddDroppedAppliance.
            dropShapeList = activePage.Shapes.SearchShapeList(new SdoRectRegion(dropPoint, dropPoint));

            Belnedex.Seacd.Model.AcZone dropZone = null;
            // Returns null when no shape with an AcShapeTag lies under the point; otherwise the
            // first zone shape among them, if any, gives the zone.
            if (dropShapeList != null && dropShapeList.Any(item => item.Tag is AcShapeTag))
            {
                // When several zone shapes cover the point, the first one in the order
                // SearchShapeList returns them is used.
                var dropZoneShape = dropShapeList.FirstOrDefault(item => (item.Tag is AcShapeTag)
                    && ((AcShapeTag)item.Tag).IsZone);
                AcShapeTag acShapeTag = (AcShapeTag)dropZoneShape?.Tag;
                dropZone = acShapeTag?.Zone;
            }
            return dropZone;
        }

        /// <summary>
        /// ドロップした空調機器を追加する
        /// </summary>
        /// <param name="worldPoint">ドロップ位置</param>
        /// <param name="dragItems">ドラッグした項目群</param>
        /// <param name="dropShapeList">ドロップ位置にある図形群</param>
        /// <param name="dropZone">ドロップしたゾーン</param>
        /// <returns>空調機器を追加したインデックス。空調機器を追加しない場合は、-1を返す。</returns>
        private int AddDroppedAppliance(SdoPoint worldPoint, List<object> dragItems, SdoShapeList dropShapeList, Belnedex.Seacd.Model.AcZone dropZone)
        {
            // -1 is both the starting value and the result whenever nothing is inserted.
            int dropPositionIndex = -1;
            var project = Project.Current;

            // A null or empty shape list clears dragItems and returns -1, which makes this_Drop
            // cancel its record.
            if ((dropShapeList != null) && (dropShapeList.Count > 0))
            {
                // ZoneApps is indexed by the zone uid, and the items are inserted into that zone's
                // Infos list below.
                ZoneAppliance zoneAppliance = project.ApplianceContainer.ZoneApps[dropZone.Uid];

                // Requires at least one zone shape under the point. zoneShape below is then
                // matched to dropZone by uid.
                if (dropShapeList.Any(item => (item.Tag != null)
                    && ((AcShapeTag)item.Tag).IsZone))
                {
                    //============================================
                    // 設置位置を探すロジック
                    //============================================
                    var activePage = vm.ActivePageInfo.Page;
                    int dropIndex = -1;
                    var zoneShape = dropShapeList.FirstOrDefault(item => ((item.Tag != null)
                        && (((AcShapeTag)item.Tag).IsZone) && (((AcShapeTag)item.Tag)).Zone.Uid == dropZone.Uid));
                    // The search strip is 20 world units wide, centred on the drop X, and spans
                    // the zone's height inset by 1 at the top and bottom. Example: a drop at X=250
                    // in a zone with Y from 100 to 400 gives x 240..260 and y 101..399.
                    double x1 = worldPoint.X - 10;
                    double x2 = worldPoint.X + 10;
                    double y1 = zoneShape.RectRegion.Y1 + 1;
                    double y2 = zoneShape.RectRegion.Y2 - 1;
                    var testShape = new SdoRectRegion(x1, y1, x2, y2);
                    // Non-zone shapes found in the strip are sorted by their left edge and handed
                    // to the view model to work out the insertion index.
                    var searchShapeList = activePage.Shapes.SearchShapeList(testShape);
                    // ゾーンを除外して、X座標が小さい順に並び替える
                    var orderdShapeList = from item in searchShapeList
                                          where (item.Tag != null) && !((AcShapeTag)item.Tag).IsZone
                                          orderby item.RectRegion.X1
                                          select item;
                    // ドロップ位置から、挿入インデックスを取得する
                    dropIndex = vm.GetApplianceInstallationPosition(dropZone, orderdShapeList, worldPoint);

                    // A result of -1 becomes 0, so the appliance then goes to the front of the
                    // zone's list.
                    if (dropIndex == -1) {
                        dropIndex = 0;
                    }

                    //ドラッグした項目ごとに追加
                    foreach (var item in dragItems)
                    {

                        // Each dragged item is cast to ApplianceSelectionInfo. The object returned
                        // by AddSelectionInfo, not the dragged object, is stored in the new
                        // ZoneApplianceInfo.
                        ApplianceSelectionInfo apliSelectionInfo = (ApplianceSelectionInfo)item;

                        ZoneApplianceInfo zoneApplianceInfo = new ZoneApplianceInfo();
                        ApplianceSelectionInfo selectionInfo = project.ApplianceContainer.AddSelectionInfo(apliSelectionInfo);

                        zoneApplianceInfo.SelectionInfo = selectionInfo;
                        // Every item is inserted at the same dropIndex, so when A is dragged
                        // together with B, B ends up at dropIndex and A right after it. The index
                        // returned is dropIndex.
                        zoneAppliance.Infos.Insert(dropIndex, zoneApplianceInfo);
                        dropPositionIndex = dropIndex;
                    }
                }                
                else
                {
                    // dragItems is cleared in place, so the list that this_Drop later passes to
                    // SelectAddedObjects is empty.
                    dragItems.Clear();
                }
            }
            else
            {
                // Same handling as above: the caller's dragItems is emptied and -1 is returned.
                dragItems.Clear();
            }
            // The caller uses this value to decide between ending and cancelling the record, and
            // also passes it on to SelectAddedObjects.
            return dropPositionIndex;
        }
    }
}
