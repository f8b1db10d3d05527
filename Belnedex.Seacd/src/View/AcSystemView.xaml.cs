/*
 * A WPF window that shows a wait cursor from construction until its first activation, then takes
 * its AcSystemViewModel from DataContext on Loaded and gives it delegates for closing and
 * focusing. It also relays property changes from that view model and from two child controls' view
 * models. When SelectedApplianceMakerUid changes, it pushes the maker into the catalog child's
 * view model and resets the model-number child's view model. Window placement is read from
 * AppConfig when the source is initialized and written back on closing. SetChildControls must run
 * only after both children have a ViewModelBase as DataContext.
 */
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AcSystemView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcSystemView : Window
    {
        /// <summary>
        /// Stays null until the first Loaded with a non-null DataContext, and is assigned only
        /// once.
        /// </summary>
        AcSystemViewModel vm;

        /// <summary>
        /// Makes sure the saved cursor is put back only on the first activation, not on every later
        /// one.
        /// </summary>
        bool isActivated;

        /// <summary>
        /// The override cursor that was in effect before the constructor replaced it with the wait
        /// cursor.
        /// </summary>
        readonly Cursor preOverrideCursor;

        /// <summary>
        /// Filled by SetChildControls and read by both the handler registration and the maker
        /// propagation, in the order the controls were added.
        /// </summary>
        readonly List<ContentControl> childControls = new List<ContentControl>();

        public AcSystemView()
        {
            this.isActivated = false;
            this.preOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            InitializeComponent();
        }

        /// <summary>
        /// 外部から子ユーザーコントロールを指定する
        /// </summary>
        public void SetChildControls()
        {
            this.childControls.Add(this.acSystemCatalogView);
            this.childControls.Add(this.acSystemModelNumberView);

            // Each child's DataContext is cast to ViewModelBase, so a missing or differently typed
            // view model throws here. Child events go to the same vm_PropertyChanged, which
            // matches on property name only.
            this.AddChildPropertyChangedHandler();
        }

        #region イベントハンドラ
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check on vm keeps a repeated Loaded from subscribing the same handlers
            // twice.
            if ((this.vm == null) && (this.DataContext != null))
            {
                // A direct cast, so a DataContext of any other type throws InvalidCastException.
                this.vm = (AcSystemViewModel)this.DataContext;

                this.vm.PropertyChanged += this.vm_PropertyChanged;
                this.vm.Messenger.ShowMessage += this.messenger_ShowMessage;

                this.vm.EnterCloseViewHandler = () =>
                {
                    // Setting DialogResult closes a window opened with ShowDialog, which returns
                    // true.
                    this.DialogResult = true;
                };

                this.vm.CloseViewHandler = () =>
                {
                    this.Close();
                };

                this.vm.SetOkButtonFocusHandler = () =>
                {
                    this.okButton.Focus();
                };

                // IsProcessingReentryAsyncがfalseになってしまうことを防ぐために再設定する
                if (this.vm.SetSystemNumberAndDefaultPineLength() == true)
                {
                    // Assigning the same object again would not change anything, so clearing
                    // DataContext first makes every binding re-evaluate.
                    this.DataContext = null;
                    this.DataContext = this.vm;
                }
            }
        }
        #endregion

        #region ViewModelプロパティ変更イベントハンドラ
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model raises "this" to ask the view to reload its bindings.
            if (e.PropertyName == "this")
            {
                // DataContext を変更した時は View を リロードする

                // IsProcessingReentryAsyncがfalseになってしまうことを防ぐために再設定する
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;

                return;
            }
            else if (e.PropertyName == nameof(this.vm.SelectedApplianceMakerUid))
            {
                // 室外機メーカーが変わった時は、
                // 子にも室外機メーカーを伝えて
                // 子の状態をリセットする

                foreach (var childControl in this.childControls)
                {
                    // Children whose DataContext is neither view model type are passed over by
                    // both as-casts.
                    var catalogVm =
                        childControl.DataContext as AcSystemCatalogViewModel;

                    if (catalogVm != null)
                    {
                        // Update runs before the new maker is set, and OnBindReset runs after it.
                        catalogVm.Update();

                        catalogVm.SelectedApplianceMakerUid =
                            this.vm.SelectedApplianceMakerUid;

                        catalogVm.OnBindReset();

                        continue;
                    }

                    var modelNumberVm =
                        childControl.DataContext as AcSystemModelNumberViewModel;

                    if (modelNumberVm != null)
                    {
                        modelNumberVm.Update();

                        // The model number is cleared before the search, so the search starts from
                        // its initial value.
                        modelNumberVm.ModelNumber = null;

                        // 型式番号初期値で型式番号を検索する
                        modelNumberVm.SearchModelNumberExecute();

                        modelNumberVm.OnBindReset();
                    }
                }

                return;
            }
            else if (e.PropertyName == nameof(this.vm.SelectedTreeNode))
            {
                // 現在選択しているタブが変わった時は
                // 表題符号初期値とポンプ配管長さ初期値をセットする

                this.vm.SetSystemNumberAndDefaultPineLength();

                return;
            }
            else if (e.PropertyName == nameof(this.vm.ShowOutdoorMessage))
            {
                // メッセージ表示処理を実行する

                this.vm.ShowOutdoorMessage();

                return;
            }
        }
        #endregion

        #region ViewModelメッセージ要求イベントハンドラ
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // The MessageBoxResult goes back to the requester through e.Result.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);

            // The text must match exactly; if the message wording changes, the focus move stops
            // happening.
            if (e.Message.MessageText == "接続容量比の最小が最大を超えています。変更してください。")
            {
                this.outdoorApplianceCapacityRatioMinTextBox.Focus();
            }
        }
        #endregion

        #region Windowプロパティ変更イベントハンドラ
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // GetType().Nameで各ウィンドウ固有の値が取れ、
            // プレースメント情報保存キーの接尾辞は変更されない
            // 各ウィンドウでこの形式にすることでビューごとにウィンドウの位置・サイズ
            // を記憶するようにしている
            string placementInfoStr = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            // Null when nothing has been saved yet, so the window keeps its XAML size and
            // position.
            if (placementInfoStr != null)
            {
                WindowInitializeTools.PlacementInfo placementInfo =
                    EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementInfoStr);

                WindowInitializeTools.SetPlacement(this, placementInfo);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }
        #endregion

        #region Windowイベント呼び出し処理
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // For example, if the window loses focus and is activated again, the cursor is left
            // alone.
            if (!this.isActivated)
            {
                Mouse.OverrideCursor = this.preOverrideCursor;

                this.isActivated = true;
            }
        }
        #endregion

        /// <summary>
        /// 子ビューのViewModelにPropertyChangedHandlerを登録する
        /// </summary>
        private void AddChildPropertyChangedHandler()
        {
            foreach (var childControl in this.childControls)
            {
                ((ViewModelBase)childControl.DataContext).PropertyChanged +=
                        this.vm_PropertyChanged;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Placement is saved even if another Closing handler sets e.Cancel, because this code
            // does not check it.
            WindowInitializeTools.PlacementInfo placementInfo = WindowInitializeTools.GetPlacement(this);

            var placementInfoString = EntityBase.SerializeJson(placementInfo, null);

            // This must be the same key that OnSourceInitialized reads, or the saved placement is
            // never restored.
            string key = this.GetType().Name + "_Placement";

            AppConfig.Current.SetValue(key, placementInfoString);

            // Writes the settings file on every close, not only when the application exits.
            AppConfig.Current.SaveFile();
        }
    }
}
