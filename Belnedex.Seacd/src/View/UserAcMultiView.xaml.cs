/*
 * A window holding an outdoor and an indoor child control, each with its own view model. On the
 * first load it takes its view model and wires messages and the two closing callbacks. It then
 * selects tab 0 for outdoor appliances or tab 1 for indoor ones, as given to the constructor.
 * SetChildControls registers the two children and subscribes to their view models. Until it is
 * called, ClearView and RefreshViewModel touch no children. A "this" change from this view model
 * or from either child refreshes all the others and rebinds them. The window's position is
 * restored from AppConfig as JSON when its source is initialized and saved when it closes.
 */
#pragma warning disable 1591

namespace Belnedex.Seacd.View
{
    using Belnedex.CommonEntity;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using Belnedex.Seacd.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class UserAcMultiView : Window, IWorkView, IClearViewable
    {
        UserAcMultiViewModel vm;
        bool isAcOutdoorAppliance;
        /// <summary>
        /// This list is filled only by SetChildControls. Each entry's DataContext is assumed to be
        /// a ViewModelBase.
        /// </summary>
        private List<ContentControl> childControls = new List<ContentControl>();

        public UserAcMultiView(bool isAcOutdoorAppliance)
        {
            InitializeComponent();
            this.isAcOutdoorAppliance = isAcOutdoorAppliance;
        }

        #region WorkViewインターフェース

        public void SetChildControls()
        {
            this.childControls.Add(this.outdoor);
            this.childControls.Add(this.indoor);

            AddChildPropertyChangedHandler();
        }

        public void ClearView()
        {
            // Only children that implement IClearViewable are cleared. Afterwards the first tab is
            // selected.
            foreach (ContentControl ctrl in this.childControls)
            {
                IClearViewable clr = ctrl as IClearViewable;
                if (clr != null)
                {
                    clr.ClearView();
                }
            }
            this.vm.TabSelectedIndex = 0;
        }

        public void RefreshViewModel()
        {
            ((ViewModelBase)this.DataContext).Update();
            // The window's own view model is updated first, then each child's.
            foreach (ContentControl ctrl in this.childControls)
            {
                ((ViewModelBase)ctrl.DataContext).Update();
            }
        }

        #endregion

        #region event handler

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vm == null && this.DataContext != null)
            {
                vm = (UserAcMultiViewModel)this.DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);

                vm.Messenger.ShowMessage += new Messenger.ShowMessageEventHandler(messenger_ShowMessage);

                vm.EnterCloseViewHandler = () =>
                {
                    this.DialogResult = true;
                };
                vm.CloseViewHandler = () =>
                {
                    this.Close();
                };
                // Tab index 0 is outdoor and 1 is indoor.
                vm.TabSelectedIndex = isAcOutdoorAppliance ? 0 : 1;
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The key is the type name plus "_Placement", for example "UserAcMultiView_Placement".
            // When the key is absent the value is null and the default placement stays.
            string strPlacement = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", (string)null);

            if (strPlacement != null)
            {
                WindowInitializeTools.PlacementInfo placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(strPlacement);
                WindowInitializeTools.SetPlacement(this, placement);
            }
            
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The placement is serialized to JSON and saved under the same key that
            // OnSourceInitialized reads.
            WindowInitializeTools.PlacementInfo placement = WindowInitializeTools.GetPlacement(this);
            var result = EntityBase.SerializeJson(placement);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", result);
            AppConfig.Current.SaveFile();
        }

        #endregion

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                // The sender already holds its new state, so only the view models that did not
                // raise the change are updated.
                if (!object.ReferenceEquals(sender, this.vm))
                {
                    this.vm.Update();
                }
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;

                // The child handlers are detached while the children update and reset their
                // bindings. This way any PropertyChanged they raise meanwhile does not re-enter
                // this handler, and the handlers are attached again afterwards.
                RemoveChildPropertyChangedHandler();

                foreach (ContentControl ctrl in this.childControls)
                {
                    if (!object.ReferenceEquals(sender, ctrl.DataContext))
                    {
                        ViewModelBase vmb = (ViewModelBase)ctrl.DataContext;
                        vmb.Update();
                        vmb.OnBindReset();
                    }
                }
                AddChildPropertyChangedHandler();
            }
        }

        /// <summary>
        /// ChildControlsのPropertyChangeを登録します。
        /// </summary>
        private void AddChildPropertyChangedHandler()
        {
            // This is called from SetChildControls and again after each refresh in
            // vm_PropertyChanged, always after the handlers were removed.
            foreach (ContentControl ctrl in this.childControls)
            {
                ((ViewModelBase)ctrl.DataContext).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
        }

        /// <summary>
        /// ChildControlsのPropertyChangeを解除します。
        /// </summary>
        private void RemoveChildPropertyChangedHandler()
        {
            foreach (ContentControl ctrl in this.childControls)
            {
                ((ViewModelBase)ctrl.DataContext).PropertyChanged -= vm_PropertyChanged;
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // Passing this window as owner makes the message box modal to it.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
