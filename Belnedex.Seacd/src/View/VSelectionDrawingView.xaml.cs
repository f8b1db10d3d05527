/*
 * Shows the active selection drawing page, binds editing and drawing commands to the view model,
 * and handles dragging appliance selections from a list onto the page. On the first Loaded with a
 * DataContext, it attaches to the view model and page events. On every Loaded, it restores the
 * saved zoom rectangle from the project view state, rebuilds the group submenu and registers
 * command bindings; Unloaded clears them. During a drag, DragOver draws WPF guide shapes onto the
 * canvas, Drop marks whether a valid guide exists, and the list's Dragged event commits the drop
 * through the view model and clears the guides. Nearly every Executed handler calls
 * WorkViewLogic.Validation before forwarding to the matching view model method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.VDiagramDrawing;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Point = System.Windows.Point;
using Message = Belnedex.Seacd.Logic.MessengerMessage;

namespace Belnedex.Seacd.View
{
	/// <summary>
	///   空調/換気機器選定図面ビュー
	/// </summary>
	public partial class VSelectionDrawingView
	{
		/// <summary>
		/// Taken from DataContext on the first Loaded where DataContext is non-null. It stays null
		/// before that, and handlers other than Loaded and the focus handlers use it without a null
		/// check.
		/// </summary>
		private VSelectionDrawingViewModel vm;
		/// <summary>
		/// WPF guide shapes added to drawingPageView.canvas during a drag. The list is passed by
		/// ref to WpfShapeTools.ClearWpfGuideShape to remove them, and Drop inspects it to decide
		/// whether the drop hit a target.
		/// </summary>
		private List<object> wpfItems;
		/// <summary>
		/// Set by Drop when a filled guide exists. ListViewDrag_Dragged reads it to commit the
		/// dropped data, and vm_PropertyChanged reads it to draw the selection as focused, then
		/// resets it to false.
		/// </summary>
		private bool isDrop;
		/// <summary>
		/// Keeps ListViewDrag_Dragged attached only once per drag; DragOver sets it and
		/// ListViewDrag_Dragged clears it after detaching.
		/// </summary>
		private bool isListViewItemDragdEvents;

		/// <summary>
		/// 空調機器情報表示ツールチップ
		/// </summary>
		private ToolTip appInfoToolTip;

		/// <summary>
		///   コンストラクタ
		/// </summary>
		public VSelectionDrawingView()
		{
			InitializeComponent();

			// スクロールバー表示
			this.drawingPageView.IsScrollBarVisible = true;

			// 矩形選択の解放
			this.drawingPageView.IsRectSelection = true;
		}

		/// <summary>
		///   ビューがロードされた時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// メンバ初期化
			if (vm == null && this.DataContext != null)
			{
				// The cast throws if DataContext is not this view model type. Because vm stays set
				// afterwards, the event subscriptions below happen only once even if Loaded fires
				// again.
				vm = (VSelectionDrawingViewModel)this.DataContext;
				vm.PropertyChanged += vm_PropertyChanged;
				vm.Messenger.ShowMessage += messenger_ShowMessage;
				// SystemInfoTag is the only tag type the Enter handler below reads from the
				// hovered shapes.
				drawingPageView.TagExistShapeTypeFilters = new[] { typeof(SystemInfoTag) };
				drawingPageView.TagExistShapeEnter += drawingPageView_TagExistShapeEnter;
				drawingPageView.TagExistShapeLeave += drawingPageView_TagExistShapeLeave;
			}

			if( vm != null )
			{
				// Runs on every Loaded, not only the first, so the drawing is re-initialized each
				// time the view is shown again.
				vm.InitDrawingView();

				// 図面ページ有りの場合
				if( vm.ActivePageInfo.IsPageUpdated )
				{
					// ビュー記憶位置を図面欄へ渡す
					double? viewX1 = Project.Current.ViewState.VViewX1;
					// Only viewX1 is null-checked below, so the other three saved coordinates are
					// assumed to be present whenever X1 is.
					double? viewX2 = Project.Current.ViewState.VViewX2;
					double? viewY1 = Project.Current.ViewState.VViewY1;
					double? viewY2 = Project.Current.ViewState.VViewY2;
					drawingPageView.ActivePage = vm.ActivePageInfo.Page;
					if( viewX1 == null )
					{
						// With no saved rectangle, the view model's initial zoom is used instead.
						vm.SetInitZoom();
					}
					else
					{
						// Restores the saved visible rectangle in page coordinates, then zooms and
						// redraws before the view refreshes.
						var view = new SdoRectRegion( viewX1.Value, viewY1.Value, viewX2.Value, viewY2.Value );
						vm.ActivePageInfo.Page.ZoomArea( view );
						vm.ActivePageInfo.Page.Draw();
					}

					this.drawingPageView.UpdateView();
					this.drawingPageView.Focus();
				}
				// 図面ページ無しの場合
				else
				{
					// Without an updated page, the view shows no page at all.
					this.drawingPageView.ActivePage = null;
				}

				// 空調機グループ構成コマンドのメニューの配置
				this.SetGroupConfigMenu();

				// コマンド設定
				CommandBindings.Add(new CommandBinding(EditCommands.Delete, delete_Executed, delete_CanExecute));

				// If.116対応コマンド設定
				CommandBindings.Add(new CommandBinding(EditCommands.MoveFront, moveFront_Executed, moveFront_CanExecute));
				CommandBindings.Add(new CommandBinding(EditCommands.MoveBack, moveBack_Executed, moveBack_CanExecute));
				CommandBindings.Add(new CommandBinding(EditCommands.MoveLeft, moveLeft_Executed, moveLeft_CanExecute));
				CommandBindings.Add(new CommandBinding(EditCommands.MoveRight, moveRight_Executed, moveRight_CanExecute));

				// Unloaded clears CommandBindings and InputBindings, so these bindings and the
				// Delete key gesture are added again on each Loaded without piling up duplicates.
				CommandBindings.Add(new CommandBinding(ViewCommands.VApplianceChange, vAppChange_Executed, vAppChange_CanExecute));
				CommandBindings.Add(new CommandBinding(ViewCommands.VApplianceReSelection, vAppReSelection_Executed, vAppReSelection_CanExecute));
				CommandBindings.Add(new CommandBinding(ViewCommands.DuctConfiguration, ductConfiguration_Executed, ductConfiguration_CanExecute));
				CommandBindings.Add(new CommandBinding(MasterDataCommands.AddUserVAppliance, addUserVAppliance_Executed, addUserVAppliance_CanExecute));

				CommandBindings.Add(new CommandBinding(DrawingCommands.AddNodeDuct, addNodeDuct_Executed, addNodeDuct_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.PassDuctEdit, passDuct_Executed, passDuct_CanExecute));

				CommandBindings.Add(new CommandBinding(DrawingCommands.VGroup, group_Executed, group_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.VGroupCreate, groupCreate_Executed, groupCreate_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.VGroupReleace, groupReleace_Executed, groupReleace_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.VGroupEdit, groupEdit_Executed, groupEdit_CanExecute));

				CommandBindings.Add(new CommandBinding(DrawingCommands.UpSizeRoomHeight, upSizeRoomHeight_Executed, upSizeRoomHeight_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.DownSizeRoomHeight, downSizeRoomHeight_Executed, downSizeRoomHeight_CanExecute));

				CommandBindings.Add(new CommandBinding(DrawingCommands.NaturalSupplyConfiguration, naturalSupplyConfiguration_Executed, naturalSupplyConfiguration_CanExecute));
				CommandBindings.Add(new CommandBinding(DrawingCommands.NaturalExhaustConfiguration, naturalExhaustConfiguration_Executed, naturalExhaustConfiguration_CanExecute));

				// キーボードによるコマンド起動の設定
				InputBindings.Add(new InputBinding(EditCommands.Delete, EditCommands.DeleteKeyGesture));
			}
		}

		/// <summary>
		///   ビューがアンロードされた時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			// コマンド解除
			CommandBindings.Clear();
			// This also removes the Delete key gesture; Loaded adds it back.
			InputBindings.Clear();
		}

		/// <summary>
		///   メッセージ表示事象発生時刻の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			// The button the user chose is written back into the event args, so the code that sent
			// the message can read the answer.
			e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}

		/// <summary>
		///   ビューモデルプロパティ変更時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// 図面選択変更通知の場合はグラフィックを再描画
			if( e.PropertyName == "this" )
			{
				// A change to the property named "this" means the selected drawing changed. The
				// view model redraws first, and the view then re-attaches the page.
				vm.DrawingView();

				// 図面ページ有りの場合
				if( this.vm.ActivePageInfo.IsPageUpdated )
				{
					// 図面を選択状態に再表示させる
					bool focus = isDrop || WpfTools.IsKeyboardFocus(this);
					// Right after a drop, the selection is drawn in its focused colour even if
					// keyboard focus is still on the source list. The drop flag is consumed here.
					this.vm.ChangeSelectedColor(this.vm.ActivePageInfo.SelectedShapes, focus);
					isDrop = false;

					// ビュー記憶位置を図面欄へ渡す
					double? viewX1 = Project.Current.ViewState.VViewX1;
					this.drawingPageView.ActivePage = this.vm.ActivePageInfo.Page;
					// Only when no saved rectangle exists is the initial zoom applied; otherwise
					// the page keeps its current zoom.
					if( viewX1 == null )
					{
						vm.SetInitZoom();
						drawingPageView.UpdateView();
					}

					// 再描画させてScrollバーの再表示
					var context = this.DataContext;
					// Setting DataContext to null and back makes every binding re-evaluate, which
					// refreshes the scroll bars.
					this.DataContext = null;
					this.DataContext = context;

					// 追加の可能性も有ると思い処理
					this.SetGroupConfigMenu();
				}
				// 図面ページ無しの場合
				else
				{
					// No page: the view is emptied.
					this.drawingPageView.ActivePage = null;
				}

                // コマンドの使用可否
                CommandManager.InvalidateRequerySuggested();
			}
		}


		/// <summary>
		/// 空調機のタグ、ツールチップを表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void drawingPageView_TagExistShapeEnter(object sender, MouseEventArgs e)
		{
			// 図面が開いているときは情報を表示する。
			if (!Project.IsCurrent)
				return;

            // Only the first hovered shape carrying a SystemInfoTag is examined. Room appliances
            // are then searched for an info whose VSystemUid equals that tag's system Uid.
            ApplianceInfo info = null;
            foreach (SdoShape tagShape in this.drawingPageView.TagExistShapes)
            {
                SystemInfoTag tag = tagShape.Tag as SystemInfoTag;
                if (tag != null)
                {
                    foreach (RoomAppliance roomApp in Project.Current.ApplianceContainer.RoomApps)
                    {
                        // The first matching info in the first room appliance that has one
                        // supplies the appliance shown in the tooltip.
                        RoomApplianceInfo roomAppInfo = roomApp.Infos.FirstOrDefault(info2 => info2.VSystemUid == tag.VSystem.Uid);
                        if (roomAppInfo != null)
                        {
                            info = roomAppInfo.ApplianceInfo;
                            break;
                        }
                    }
                    // This leaves the outer loop whether or not an appliance was found, so later
                    // tagged shapes are never checked.
                    break;
                }
            }

			if (info != null)
			{
				string content = AppInfoContents.GetToolTipContent(Project.Current, info);
				// The tooltip is created lazily, once, with this view's font, and reused for every
				// later hover.
				if (appInfoToolTip == null)
				{
					appInfoToolTip = new ToolTip();
					appInfoToolTip.FontFamily = FontFamily;
					appInfoToolTip.FontSize = FontSize;
					appInfoToolTip.Visibility = Visibility.Visible;
				}
				appInfoToolTip.Content = content;
				// Attaching it to drawingPageView.ToolTip is what lets the Leave handler find it
				// and close it.
				this.drawingPageView.ToolTip = appInfoToolTip;
				appInfoToolTip.IsOpen = true;
			}
		}

		/// <summary>
		/// 空調機のタグ、ツールチップを表示解除
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void drawingPageView_TagExistShapeLeave(object sender, MouseEventArgs e)
		{
			// Closes and detaches whatever ToolTip is on drawingPageView; if there is none,
			// nothing happens.
			var toolTip = this.drawingPageView.ToolTip as ToolTip;
			if (toolTip != null)
			{
				toolTip.IsOpen = false;
				this.drawingPageView.ToolTip = null;
			}
		}

		/// <summary>
		/// グループ構成メニューを設定する
		/// </summary>
		private void SetGroupConfigMenu()
		{
			// グループ構成可能郡の取得
			ItemCollection items = this.menuItemGroupConfig.Items;
			// Items before the first Separator are kept, and everything from it onward is removed
			// as output of an earlier call. Example: [A, B, Sep, G1, G2] gives index 2, and
			// indexes 4, 3 and 2 are removed, leaving [A, B]. With no Separator, index stays 0 and
			// every item is removed.
			if (items.Count > 1)
			{
				int index = 0;
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] is Separator)
					{
						index = i;
						break;
					}
				}
				// Removing from the end keeps the lower indexes valid while the loop runs.
				for (int i = items.Count - 1; i >= index; i--)
				{
					items.Remove(items[i]);
				}
			}

			// Floor groups are excluded. The query is lazy and is evaluated by both Any and
			// foreach.
			var groups = Project.Current.VContainer.Groups.Where(group => !group.IsFloorGroup);

			// グループ構成可能郡の存在時の場合
			if (groups.Any())
			{
				// SEPARATOR追加
				var separator = new Separator();
				items.Add(separator);

				// コマンド作成
				var command = new RoutedCommand(Guid.Empty.ToString(), typeof(DrawingCommands));
				// A single command and binding are shared by every group item, so the items differ
				// only by Tag, which groupAdd_Executed reads.
				var binding = new CommandBinding(command, groupAdd_Executed, groupAdd_CanExecute);
				foreach (VGroup group in groups)
				{
					// メニュー作成
					var item = new MenuItem();
					string name = group.Name;
					if (string.IsNullOrWhiteSpace(name))
					{
						// Unnamed or blank-named groups get a fixed placeholder header.
						name = "(名称なしグループ)";
					}
					item.Header = name; 
					// The group Uid is carried here; groupAdd_Executed passes Guid.Empty if the
					// Tag is not a Guid.
					item.Tag = group.Uid;
					item.Command = command;
					item.CommandBindings.Add(binding);
					items.Add(item);
				}
			}
		}

		/// <summary>
		///   ドラッグオーバー時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_DragOver(object sender, DragEventArgs e)
		{
			// The drag is accepted only when it carries ControlDragData, a selection page is
			// cached and the active page is updated. Any other drag gets Effects None.
			ControlDragData data = e.Data.GetData(typeof(ControlDragData)) as ControlDragData;
			if( data != null && Project.Current.ViewCache.VSelectionPageInfo != null && vm.ActivePageInfo.IsPageUpdated )
			{
				e.Effects = DragDropEffects.Move;
				e.Handled = true;
				// Converts the mouse position to page world coordinates for the view model's hit
				// test.
				SdoPoint current = WpfShapeTools.ConvertWorldPoint( vm.ActivePageInfo.Page, (Visual)sender, e );

				// Only the first dragged item's group is used, and the cast assumes that item is
				// an ApplianceSelectionInfo.
				Belnedex.EqDataModel.ApplianceGroup group = ((ApplianceSelectionInfo)data.DragItems[0]).Group;
				bool hittest = vm.ShapeDragSystems( current, group );

				if( !isListViewItemDragdEvents )
				{
					// Removing before adding keeps exactly one subscription even if the flag and
					// the actual subscription disagree.
					data.Sender.Dragged -= ListViewDrag_Dragged;
					data.Sender.Dragged += ListViewDrag_Dragged;
					isListViewItemDragdEvents = true;
				}

				// When the page holds front shapes, the old guides are replaced with new WPF
				// guides built from them. The shapes are then cleared, so the next DragOver
				// redraws only if front shapes appear again.
				if( vm.ActivePageInfo.Page.ViewFrontShapes.Count > 0 )
				{
					WpfShapeTools.ClearWpfGuideShape( drawingPageView, ref wpfItems );

					Size size = this.drawingPageView.canvas.RenderSize;
					ShapeWPF((Visual)sender, size, group.IsHEX);
					vm.ActivePageInfo.Page.ViewFrontShapes.Clear();
				}
				else if( !hittest )
				{
					WpfShapeTools.ClearWpfGuideShape( this.drawingPageView, ref wpfItems );
				}
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		///   ドラッグリーブ時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_DragLeave(object sender, DragEventArgs e)
		{
			// Effects None means the drag was refused, so guides and window mode are reset at
			// once. Otherwise, when a saved zoom rectangle exists, the cursor is tested against
			// the visible area.
			if( vm.ActivePageInfo != null )
			{
				if( e.Effects == DragDropEffects.None )
				{
					WpfShapeTools.ClearWpfGuideShape( this.drawingPageView, ref wpfItems );
					vm.ChangeWindowModeNone();
				}
				// ズームエリアを超えた場合はドラッグガイドを消す
				// ズームエリアがない場合はnullのまま
				else if( Project.Current.ViewState.VViewX1 != null )
				{
					// The saved view corners are converted from world coordinates to WPF points
					// relative to this view.
					SdoPoint pt1 = new SdoPoint( (double)Project.Current.ViewState.VViewX1.Value, (double)Project.Current.ViewState.VViewY1.Value );
					SdoPoint pt2 = new SdoPoint( (double)Project.Current.ViewState.VViewX2.Value, (double)Project.Current.ViewState.VViewY2.Value );
					Point pos1 = WpfShapeTools.ConvertWpfPoint( vm.ActivePageInfo.Page, this, pt1 );
					Point pos2 = WpfShapeTools.ConvertWpfPoint( vm.ActivePageInfo.Page, this, pt2 );

					SdoRectRegion view = new SdoRectRegion( pos1.X, pos1.Y, pos2.X, pos2.Y );

					// Only the far corner is scaled by DPI/96. Example: at 144 DPI, X2 of 800
					// becomes 1200, while X1 and Y1 are unchanged.
					Point dpi = WpfTools.GetDpi((Visual)sender);
					view.X2 = view.X2 * dpi.X / 96.0;
					view.Y2 = view.Y2 * dpi.Y / 96.0;

					// The WinForms cursor position is in screen pixels. It is converted to world
					// coordinates and then to WPF coordinates of drawingPageView.
					Point org = new Point(System.Windows.Forms.Cursor.Position.X, (double)System.Windows.Forms.Cursor.Position.Y);
					SdoPoint current = WpfShapeTools.ConvertWorldPoint( vm.ActivePageInfo.Page, (Visual)sender, org );
					Point screen = WpfShapeTools.ConvertWpfPoint( vm.ActivePageInfo.Page, drawingPageView, current );

					Point location = this.drawingPageView.PointToScreen( new Point( 0, 0 ) );
					// Subtracting the view's screen origin makes the cursor position relative to
					// drawingPageView, the same frame as the rectangle.
					SdoPoint position = new SdoPoint( screen.X - location.X, screen.Y - location.Y );

					// When the scroll bar has an explicit height, the bottom edge is extended by
					// it, so a cursor over the scroll bar still counts as inside.
					if( !double.IsNaN(drawingPageView.hScrollBar.Height) )
					{
						view.Y2 = view.Y2 + drawingPageView.hScrollBar.Height;
					}
					
					// A cursor outside the visible area removes the guides and leaves the
					// system-select mode.
					if( !view.InPoint( position ) )
					{
						WpfShapeTools.ClearWpfGuideShape( this.drawingPageView, ref wpfItems );
						vm.ChangeWindowModeNone();
					}
				}
			}

			// Marked handled on every path, including when no page is active.
			e.Handled = true;
		}

		/// <summary>
		///   ドラッグのエンター処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_DragEnter(object sender, DragEventArgs e)
		{
			// Every drag entry switches to system-select mode; DragLeave and ListViewDrag_Dragged
			// switch back with ChangeWindowModeNone.
			vm.ChangeWindowModeSystemSelect();
		}

		/// <summary>
		///   ドロップ時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_Drop(object sender, DragEventArgs e)
		{
			// Reset on each drop, so an earlier successful drop never carries over.
			isDrop = false;

			// ドロップガイド描画処理を行う。
			if( vm.ActivePageInfo.IsPageUpdated )
			{
				if( this.wpfItems != null )
				{
					bool isFix = false;
					foreach( object item in this.wpfItems )
					{
						// Only a guide Path whose Fill is set and differs from its Stroke counts
						// as a valid target; other guides do not make the drop count.
						if( item is Path && ((Path)item).Fill != null && ((Path)item).Fill != ((Path)item).Stroke )
						{
							isFix = true; 
							break;
						}
					}

					if( isFix )
					{
						isDrop = true;
					}
				}
			}
		}

		/// <summary>
		///   リストビュードラッグ終了時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void ListViewDrag_Dragged(object sender, DraggingEventArgs e)
		{
			// Runs when the list drag ends. Data is added only if guides exist and Drop set
			// isDrop; otherwise the drag ends without changes.
			if( this.wpfItems != null && this.wpfItems.Count > 0 )
			{
				// ドロップ判定
				if( this.isDrop )
				{
					// Only the first dragged item is added; focus moves to the page only when the
					// view model reports that it added it.
					ApplianceSelectionInfo selections = (ApplianceSelectionInfo)e.DragItems[0];
					if( vm.AddDropedSystemData( selections ) )
					{
						this.drawingPageView.Focus();
					}
				}

				// Guides and window mode are reset whenever guides existed, whether the drag was
				// dropped or cancelled.
				WpfShapeTools.ClearWpfGuideShape( this.drawingPageView, ref wpfItems );
				vm.ChangeWindowModeNone();
			}

			// 後始末
			var provider = (ControlDrag)sender;
			// Detaching here lets DragOver attach the handler again on the next drag.
			provider.Dragged -= ListViewDrag_Dragged;
			this.isListViewItemDragdEvents = false;
		}

		/// <summary>
		///   フォーカスを得た場合の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_GotFocus(object sender, RoutedEventArgs e)
		{
			// Redraws the selection in its focused colour; LostFocus does the same with the
			// unfocused colour.
			if( Project.Current != null && vm != null && vm.ActivePageInfo != null )
			{
				vm.ChangeSelectedColor( vm.ActivePageInfo.SelectedShapes, true );
				vm.ActivePageInfo.Page.Draw();
				drawingPageView.UpdateView();
			}
		}

		/// <summary>
		///   フォーカスを失った場合の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void this_LostFocus(object sender, RoutedEventArgs e)
		{
			if( Project.Current != null && vm != null && vm.ActivePageInfo != null )
			{
				vm.ChangeSelectedColor( vm.ActivePageInfo.SelectedShapes, false );
				vm.ActivePageInfo.Page.Draw();
				drawingPageView.UpdateView();
			}
		}

		/// <summary>
		/// ビューをダブルクリックした場合の処理
		/// （ダクト属性変更／機器変更）
		/// </summary>
		private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Double-click prefers duct configuration; appliance change runs only when duct
			// configuration is unavailable. With null, RoutedCommand checks against the element
			// with keyboard focus.
			if (ViewCommands.DuctConfiguration.CanExecute(null))
			{
				ViewCommands.DuctConfiguration.Execute(null);
			}
			else if (ViewCommands.VApplianceChange.CanExecute(null))
			{
				ViewCommands.VApplianceChange.Execute(null);
			}
		}

		/// <summary>
		/// ビューでキーを押した場合の処理（スクロールを防止）
		/// </summary>
		private void this_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// スクロールを防止
			switch (e.Key)
			{
				case Key.Left:
				case Key.Right:
				case Key.Up:
				case Key.Down:
					// Marking arrow keys handled in the preview phase keeps them from scrolling
					// the view.
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// 削除コマンドの使用可否を決定する
		/// </summary>
		private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The originating element is passed so the view model can judge the command by where
			// it was raised.
			e.CanExecute = vm.DeleteCanExecute(e.OriginalSource);
		}

		/// <summary>
		///   削除コマンド実行時の処理
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void delete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// The validation step always runs before the view model deletes.
			vm.DeleteExecuted(e.OriginalSource);
		}

		#region If.116対応メソッド

		/// <summary>
		/// 最前面に移動コマンドの使用可否を決定する
		/// </summary>
		private void moveFront_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Each move handler pair follows the delete pattern: availability comes from the view
			// model using OriginalSource, and execution validates first.
			e.CanExecute = vm.MoveFrontCanExecute(e.OriginalSource);
		}

		/// <summary>
		///   最前面に移動コマンド実行時の処理
		/// </summary>
		private void moveFront_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			vm.MoveFrontExecuted(e.OriginalSource);
		}

		/// <summary>
		/// 最背面に移動コマンドの使用可否を決定する
		/// </summary>
		private void moveBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.MoveBackCanExecute(e.OriginalSource);
		}

		/// <summary>
		///   最背面に移動コマンド実行時の処理
		/// </summary>
		private void moveBack_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			vm.MoveBackExecuted(e.OriginalSource);
		}

		/// <summary>
		/// 左に移動コマンドの使用可否を決定する
		/// </summary>
		private void moveLeft_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.MoveLeftCanExecute(e.OriginalSource);
		}

		/// <summary>
		///   左に移動コマンド実行時の処理
		/// </summary>
		private void moveLeft_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			vm.MoveLeftExecuted(e.OriginalSource);
		}

		/// <summary>
		/// 右に移動コマンドの使用可否を決定する
		/// </summary>
		private void moveRight_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.MoveRightCanExecute(e.OriginalSource);
		}

		/// <summary>
		///   右に移動コマンド実行時の処理
		/// </summary>
		private void moveRight_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			vm.MoveRightExecuted(e.OriginalSource);
		}

		#endregion

		#region Contextメニューコマンドハンドラ

		/// <summary>
		///   図面全体表示コマンドの使用可否を決定する
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		public void zoomAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Availability is decided entirely by the view model.
			e.CanExecute = vm.ZoomAllCanExecute();
		}

		/// <summary>
		///   図面全体表示コマンド実行時の処理
		/// </summary>
		public void zoomAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			vm.ZoomAllExecuted();
		}

		/// <summary>
		///   ダクト情報変更コマンドの使用可否を決定する
		/// </summary>
		public void ductConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.DuctConfigurationCanExecuted();
		}

		/// <summary>
		///   ダクト情報変更コマンド実行時の処理
		/// </summary>
		public void ductConfiguration_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

            // Called after validation; double-click also reaches this handler through the command.
            vm.DuctConfigurationExecuted();
		}

		/// <summary>
		///   空調機変更コマンドの使用可否を決定する
		/// </summary>
		private void vAppChange_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.VAppChangeCanExecuted();
		}

		/// <summary>
		///   空調機変更コマンド実行時の処理
		/// </summary>
		private void vAppChange_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            WorkViewLogic.Validation();

			// Validation first, then the view model runs the appliance change.
			vm.VAppChangeViewExecute();
		}

		/// <summary>
		///   ユーザ指定空調機追加コマンドの使用可否を決定する
		/// </summary>
		private void addUserVAppliance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.AddUserVApplianceCanExecuted();
		}

		/// <summary>
		///   ユーザ指定空調機追加コマンド実行時の処理
		/// </summary>
		private void addUserVAppliance_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model adds the user-specified appliance.
			vm.AddUserVApplianceViewExecute();
		}

		/// <summary>
		///   空調機選定コマンドの使用可否を決定する
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		public void vAppReSelection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.VAppReSelectionCanExecute();
		}

		/// <summary>
		///   空調機選定コマンド実行時の処理
		/// </summary>
		public void vAppReSelection_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model runs the appliance re-selection.
			vm.VAppReSelectionExecute();
		}
		#endregion

		/// <summary>
		///   ノード追加コマンドの使用可否を決定する
		/// </summary>
		private void addNodeDuct_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.AddNodeDuctCanExecuted();
		}

		/// <summary>
		///   ノード追加コマンド実行時の処理
		/// </summary>
		private void addNodeDuct_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model adds the node.
			vm.AddNodeDuctExecuted();
		}

		/// <summary>
		///   透過ダクト編集コマンドの使用可否を決定する
		/// </summary>
		private void passDuct_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.PassDuctCanExecute();
		}

		/// <summary>
		///   透過ダクト編集コマンド実行時の処理
		/// </summary>
		private void passDuct_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model edits the pass-through duct.
			vm.PassDuctExecuted();
		}

		/// <summary>
		/// 制気口/吹出口グループ実行可能判定です
		/// </summary>
		private void group_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Uses the same availability test as group creation; the Executed handler for this
			// command is empty.
			e.CanExecute = vm.GroupCreateCanExecute();
		}

		/// <summary>
		/// 制気口/吹出口グループ空メソッドです
		/// </summary>
		private void group_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// ここには何もしない
		}

		/// <summary>
		///   グループ構成()コマンドの使用可否を決定する
		/// </summary>
		private void groupCreate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.GroupCreateCanExecute();
		}

		/// <summary>
		///   グループ構成()コマンド実行時の処理
		/// </summary>
		private void groupCreate_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model creates the group.
			vm.GroupCreateExecuted();
		}

		/// <summary>
		///   グループ解除コマンドの使用可否を決定する
		/// </summary>
		private void groupReleace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.GroupReleaseCanExecute();
		}

		/// <summary>
		///   グループ解除コマンド実行時の処理
		/// </summary>
		private void groupReleace_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model releases the group.
			vm.GroupReleaseExecuted();
		}

		/// <summary>
		///   グループ編集コマンドの使用可否を決定する
		/// </summary>
		private void groupEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.GroupEditCanExecute();
		}

		/// <summary>
		///   グループ編集コマンド実行時の処理
		/// </summary>
		private void groupEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model edits the group.
			vm.GroupEditExecuted();
		}

		/// <summary>
		///   グループ構成(追加分)コマンドの使用可否を決定する
		/// </summary>
		private void groupAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Applies to every dynamic group menu item, since they all share one command.
			e.CanExecute = vm.GroupAddCanExecute();
		}

		/// <summary>
		///   グループ構成(追加分)コマンド実行時の処理
		/// </summary>
		private void groupAdd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

		    // Stays Guid.Empty when the sender is not a MenuItem or its Tag is not a Guid, and the
		    // view model receives that value.
		    var guid = Guid.Empty;
			if( sender is MenuItem )
			{
				MenuItem menu = (MenuItem)sender;
				if( menu.Tag is Guid )
				{
					guid = (Guid)menu.Tag;
				}
			}

			vm.GroupAddExecuted(guid);
		}

		/// <summary>
		///   天井高さ拡大コマンドの使用可否を決定する
		/// </summary>
		private void upSizeRoomHeight_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.UpSizeRoomHeightCanExecuted();
		}

		/// <summary>
		///   天井高さ拡大コマンド実行時の処理
		/// </summary>
		private void upSizeRoomHeight_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model raises the ceiling height.
			vm.UpSizeRoomHeightExecuted();
		}

		/// <summary>
		///   天井高さ縮小コマンドの使用可否を決定する
		/// </summary>
		private void downSizeRoomHeight_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.DownSizeRoomHeightCanExecuted();
		}

		/// <summary>
		///   天井高さ縮小コマンド実行時の処理
		/// </summary>
		private void downSizeRoomHeight_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model lowers the ceiling height.
			vm.DownSizeRoomHeightExecuted();
		}


		/// <summary>
		///   自然給気構成ボタンコマンドの使用可否を決定する
		/// </summary>
		private void naturalSupplyConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.NaturalSupplyConfigurationCanExecuted();
		}

		/// <summary>
		///   自然給気構成ボタンコマンド実行時の処理
		/// </summary>
		private void naturalSupplyConfiguration_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model runs the natural supply configuration.
			vm.NaturalSupplyConfigurationExecuted();
		}

		/// <summary>
		///   自然排気構成ボタンコマンドの使用可否を決定する
		/// </summary>
		private void naturalExhaustConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.NaturalExhaustConfigurationCanExecuted();
		}

		/// <summary>
		///   自然排気構成ボタンコマンド実行時の処理
		/// </summary>
		private void naturalExhaustConfiguration_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			WorkViewLogic.Validation();

			// Validation first, then the view model runs the natural exhaust configuration.
			vm.NaturalExhaustConfigurationExecuted();
		}

		/// <summary>
		/// 自然換気ダクト自動生成ボタンコマンドの使用可否を決定する
		/// </summary>
		public void naturalDuct_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm.NaturalDuctCanExecuted();
		}

		/// <summary>
		/// 自然換気ダクト自動生成ボタンコマンド実行時の処理
		/// </summary>
		public void naturalDuct_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The user is asked to confirm first; validation and the automatic layout run only on
			// Yes.
			var message = new Message("自然換気を自動配置しますか?", "換気選定", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
			if (vm.Messenger.Send(message) == MessageBoxResult.Yes)
			{
				WorkViewLogic.Validation();

				vm.NaturalDuctExecuted();
			}
		}

		/// <summary>
		/// Turns the page's front shapes into WPF guides on the canvas: lines and rectangles one by
		/// one, polylines together as a single arrow path, then clears the shapes.
		/// </summary>
		private void ShapeWPF(Visual sender, Size viewArea, bool isHEX)
		{
			SdoShapeCollection shapes = vm.ActivePageInfo.Page.ViewFrontShapes;

			SdoPoint p1 = new SdoPoint( shapes.Max( value => value.RectRegion.X1 ), shapes.Max( value => value.RectRegion.Y1 ) );
			SdoPoint p2 = new SdoPoint( shapes.Max( value => value.RectRegion.X2 ), shapes.Max( value => value.RectRegion.Y2 ) );
			Point pt1 = WpfShapeTools.ConvertWpfPoint( vm.ActivePageInfo.Page, sender, p1 );
			Point pt2 = WpfShapeTools.ConvertWpfPoint( vm.ActivePageInfo.Page, sender, p2 );

			bool isFillSystems = true;
			// For an IsHEX group, filled rectangles are drawn only when exactly two filled
			// rectangles exist; with one or three, no fill guides are drawn.
			if( isHEX )
			{
				int count = shapes.Count( shape => shape.ShapeType == SdoShapeTypes.sdoRect && shape.FillDraw );
				if( count != 2 )
				{
					isFillSystems = false;
				}
			}

			foreach( SdoShape item in shapes )
			{
				ShapeWpfItems( sender, item, isFillSystems );
			}

			// 方向矢印を引く処理の追加
			List<SdoShape> polylines = new List<SdoShape>( shapes.Where( shape => shape.ShapeType == SdoShapeTypes.sdoPolyline ).OrderBy( shape => shape.RectRegion.X2 ) );
			// Polylines are ordered by right edge X2 before being merged into one arrow geometry.
			if( polylines.Count > 0 )
			{
				ShapeWpfPolyline( sender, polylines );
				polylines.Clear();
			}

			// Clearing the shapes means each set of front shapes is turned into guides only once.
			shapes.Clear();
		}

		private void ShapeWpfItems( Visual sender, SdoShape item, bool isFillSystems  )
		{
			Point pt1 = WpfShapeTools.ConvertWpfPointIntoX1Y1( vm.ActivePageInfo.Page, sender, item);
			Point pt2 = WpfShapeTools.ConvertWpfPointIntoX2Y2( vm.ActivePageInfo.Page, sender, item);

			Size size = this.drawingPageView.canvas.RenderSize;
			// A shape is drawn only if it lies strictly inside the canvas vertically and overlaps
			// it horizontally. Example on an 800x600 canvas: y 10 to 590 with x -50 to 20 is
			// drawn, but a top at y -5 is skipped.
			if( pt1.Y > 0 && pt2.Y < size.Height 
				&& pt2.X > 0 && pt1.X < size.Width )
			{
				Point point1 = new Point(pt1.X, pt1.Y);
				Point point2 = new Point(pt2.X, pt2.Y);

				UIElement wpfItem = null;

				// 線引く
				if( item.ShapeType == SdoShapeTypes.sdoLine )
				{
					wpfItem = WpfShapeTools.CreateWpfLine( vm.ActivePageInfo.Page, point1, point2 );
				}
				else if( item.ShapeType == SdoShapeTypes.sdoRect )
				{
					Rect rect = new Rect( point1, point2 );

					Path path = null;
					// An outline rectangle is drawn when LineDraw is set; otherwise a fill-only
					// rectangle when fills are allowed and FillDraw is set; otherwise nothing.
					if( item.LineDraw )
					{
						path = WpfShapeTools.CreateWpfRectangle( vm.ActivePageInfo.Page, rect, false );
					}
					else if( isFillSystems && item.FillDraw )
					{
						path = WpfShapeTools.CreateWpfNoLineRectangle( vm.ActivePageInfo.Page, rect, true );
					}
					wpfItem = path;
				}

				if( wpfItem != null )
				{
					// Each guide is both added to the canvas and recorded, so ClearWpfGuideShape
					// can remove it later.
					this.drawingPageView.canvas.Children.Add( wpfItem );
					wpfItems.Add( wpfItem );
				}
			}
		}

		/// <summary>
		///   ポリライン描き処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="polylines"></param>
		private void ShapeWpfPolyline(Visual sender, List<SdoShape> polylines)
		{
			// Overwritten for each visible polyline with its vertical midpoint; for example, y 100
			// to 140 gives 120.
			double arrowPt = -1;

			PathGeometry pathGeometry = new PathGeometry();

			for( int i = 0; i < polylines.Count; i++ )
			{
				SdoShape item = polylines[i];
				Point pt1 = WpfShapeTools.ConvertWpfPointIntoX1Y1( vm.ActivePageInfo.Page, sender, item);
				Point pt2 = WpfShapeTools.ConvertWpfPointIntoX2Y2( vm.ActivePageInfo.Page, sender, item);

				// 図面枠内のみ処理
				Size size = drawingPageView.canvas.RenderSize;
				if( pt1.Y > 0 && pt2.Y < size.Height 
					&& pt2.X > 0 && pt1.X < size.Width )
				{
					Point point1 = new Point(pt1.X, pt1.Y);
					Point point2 = new Point(pt2.X, pt2.Y);

					arrowPt = point1.Y + (point2.Y - point1.Y) / 2;
					// Each polyline's arrow is appended to the shared geometry, and the returned
					// geometry feeds the next iteration.
					pathGeometry = WpfShapeTools.CreateWpfArrow(point1, point2, arrowPt, item.FillDraw, pathGeometry);
				}
			}

			// A single arrow Path is added even when no polyline was inside the bounds, in which
			// case its geometry is empty.
			Path arrow = WpfShapeTools.CreateWpfArrowPath( vm.ActivePageInfo.Page );
			arrow.Data = pathGeometry;
			drawingPageView.canvas.Children.Add( arrow );
			wpfItems.Add( arrow );
		}
	}
}
