/*
 * Edits building information through text boxes and two condition grids. The outdoor grid is one
 * of two XAML grids, chosen by the project's StabroNumber. On first load the view subscribes to
 * the view model and its messenger, picks the outdoor grid, and creates edit controls for the
 * grids it found. Each load then fills the grids and loads their settings. Once the dispatcher is
 * idle, focus goes to the subject box unless it is already inside this view. Messenger dialogs are
 * shown here, and the floor-count error texts are matched to move focus to the field at fault.
 */
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Windows.SpreadGrid;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// BuildingInfoView.xaml の相互作用ロジック
    /// </summary>
    public partial class BuildingInfoView : UserControl, IWorkView
    {
        BuildingInfoViewModel vm;
        /// <summary>
        /// Stays null when StabroNumber matches neither case in SetOutdoorConditionGcSpreadGrid. In
        /// that case no outdoor control is created and UpdateGrid skips it.
        /// </summary>
        GcSpreadGrid outdoorGrid;
        EditGridControl<BuildingInfoViewModel.OutdoorConditionBase> outdoorGridControl;
        EditGridControl<BuildingInfoViewModel.IndoorCondition> indoorGridControl;
        /// <summary>
        /// Used by textBox_PreviewTextInput. Input is accepted when it contains at least one digit.
        /// </summary>
        private static readonly Regex regex = new Regex("[\\d]"); // 数字にマッチする正規表現

        public BuildingInfoView()
        {
            InitializeComponent();
        }
        #region IClearViewable メンバー

        public void ClearView()
        {
        }

        #endregion

        #region IWorkView メンバー

        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
        }

        #endregion

        #region Event Handlers
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && DataContext != null)
            {
                vm = (BuildingInfoViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);

                // Must run before the outdoor control is created, because it sets outdoorGrid.
                this.SetOutdoorConditionGcSpreadGrid(vm);

                // コントロールの生成
                if (this.outdoorGrid != null)
                {
                    outdoorGridControl = new EditGridControl<BuildingInfoViewModel.OutdoorConditionBase>(this.outdoorGrid, vm.OutdoorConditionGrid, true);
                    outdoorGridControl.AddEventHandler();
                }
                indoorGridControl = new EditGridControl<BuildingInfoViewModel.IndoorCondition>(this.indoorGrid, vm.IndoorConditionGrid, true);
                indoorGridControl.AddEventHandler();
            }
            if (vm != null)
            {
                this.UpdateGrid(this.outdoorGrid, outdoorGridControl);
                this.UpdateGrid(this.indoorGrid, indoorGridControl);
            }
            if (outdoorGridControl != null)
            {
                outdoorGridControl.LoadSetting();
                outdoorGridControl.AddCommandBindings();
            }
            if (indoorGridControl != null)
            {
                // The indoor grid is given a rightward Enter direction, while the outdoor grid
                // keeps its default.
                indoorGridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                indoorGridControl.AddCommandBindings();
            }

            //Loadedの時は処理が走っているのでIdle時のflg追加
            ComponentDispatcher.ThreadIdle += new EventHandler(this.OnLoadedIdle);
        }

        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribes first, so this handler runs on a single idle pass after Loaded. Removal
            // works because a new delegate on the same method and target compares equal to the one
            // added.
            ComponentDispatcher.ThreadIdle -= new EventHandler(this.OnLoadedIdle);
            //ユーザーがフォーカスをどこかに持たせていればそのまま（基本、未入力なら先頭にフォーカス）
            if (Keyboard.FocusedElement != null)
            {
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                // Leaves focus alone when the focused element is not a DependencyObject, or when
                // ContaintsVisualControl returns true for it within this view.
                if (focusedElement == null || WpfTools.ContaintsVisualControl(this, focusedElement))
                {
                    return;
                }
            }
            this.subjectTextBox.Focus();
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (outdoorGridControl != null)
                outdoorGridControl.UnloadSetting();
            if (indoorGridControl != null)
                indoorGridControl.UnloadSetting();
            vm.Unloaded();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                var ds = this.DataContext;
                this.DataContext = null;
                this.DataContext = ds;
                this.UpdateGrid(this.outdoorGrid, outdoorGridControl);
                this.UpdateGrid(this.indoorGrid, indoorGridControl);
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
            // Focus is chosen by the exact message text. If the view model words a message
            // differently, the dialog still shows but no box gets focus.
            if (e.Message.MessageText == "階数が地上の上限を超えています。" || e.Message.MessageText == "地上階と地下階の合計値が1以上となるように設定してください。")
            {
                this.groundFloorCountTextBox.Focus();
            }
            else if (e.Message.MessageText == "階数が地下の上限を超えています。")
            {
                this.underGroundFloorCountTextBox.Focus();
            }
            else if (e.Message.MessageText == "階数が塔屋の上限を超えています。")
            {
                this.penthouseFloorCountTextBox.Focus();
            }
            else if (e.Message.MessageText == "階数に負の数は設定できません。")
            {
                // Checks the counts in order: ground, underground, then penthouse. Only the first
                // negative one gets focus. A null count compares as false and is skipped.
                int? groundFloorCount = this.vm.BuildingInfo.GroundFloorCount;
                int? underFloorCount = this.vm.BuildingInfo.UndergroundFloorCount;
                int? penthouseCount = this.vm.BuildingInfo.PenthouseFloorCount;

                if (groundFloorCount < 0)
                {
                    this.groundFloorCountTextBox.Focus();
                }
                else if (underFloorCount < 0)
                {
                    this.underGroundFloorCountTextBox.Focus();
                }
                else if (penthouseCount < 0)
                {
                    this.penthouseFloorCountTextBox.Focus();
                }
            }
        }
        #endregion

        #region TextBox
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text. This filters out key input without
            // digits, such as letters or a minus sign.
            e.Handled = !regex.IsMatch(e.Text);
        }
        #endregion



        #region GridControl Methods
        /// <summary>
        /// Fills every cell of each row through the edit control, passing "-" as the third
        /// argument. A null grid returns at once.
        /// </summary>
        private void UpdateGrid<T>(GcSpreadGrid grid, EditGridControl<T> gridControl)
            where T : class
        {
            if (grid == null)
            {
                return;
            }
            for (int row = 0; row < grid.RowCount; row++)
            {
                // 固定行・固定列以外の値をクリアする
                for (int col = 0; col < grid.ColumnCount; col++)
                {
                    gridControl.UpdateCellValue(row, col, "-");
                }
            }
        }
        #endregion

        private void SetOutdoorConditionGcSpreadGrid(BuildingInfoViewModel vm)
        {
            GcSpreadGrid grid = null;
            // Both grids are collapsed first, so at most one ends up visible.
            this.outdoorGridR03.Visibility = System.Windows.Visibility.Collapsed;
            this.outdoorGridR06.Visibility = System.Windows.Visibility.Collapsed;
            switch (vm.BuildingInfo.StabroNumber)
            {
                case StabroNumbers.令和03年版:
                    grid = this.outdoorGridR03;
                    this.outdoorGridR03.Visibility = System.Windows.Visibility.Visible;
                    break;
                case StabroNumbers.令和06年版:
                    grid = this.outdoorGridR06;
                    this.outdoorGridR06.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            outdoorGrid = grid;
        }
    }
}
