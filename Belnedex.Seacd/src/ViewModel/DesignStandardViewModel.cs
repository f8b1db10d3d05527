/*
 * Backs a dialog that sets a project's standard number, selection mode and power supply frequency
 * through pairs of boolean properties that read and write the project's BuildingInfo, so each
 * option can bind to a radio button. A setter writes only when given true, then calls OnBindReset.
 * The setters change the Project as soon as they run. OK also stores the three choices in
 * AppConfig and closes; Cancel closes without touching AppConfig.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Windows.Input;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    public class DesignStandardViewModel : ViewModelBase
    {
        public DesignStandardViewModel(Project project, bool isReadOnly, StabroNumbers isStabroImport = StabroNumbers.None)
        {
            // With no project given, a new one is built from Root.Current and MasterData.Current,
            // so Project is never null after this.
            if (project == null) project = Project.CreateProject(Root.Current, MasterData.Current);

            Project = project;
            IsReadOnly = isReadOnly;

            // Only the two named import values are handled; None or any other value leaves the
            // project's existing standard number as it is.
            if (isStabroImport != StabroNumbers.None)
            {
                if (isStabroImport == StabroNumbers.令和06年版)
                {
                    IsStabroNumberR06 = true;
                }
                else if (isStabroImport == StabroNumbers.令和03年版)
                {
                    IsStabroNumberR03 = true;
                }
            }

            // Both commands can always run; neither has a condition for being disabled.
            this.OkCommand = new DelegateCommand(() => true, () => this.OkExecute());
            this.CancelCommand = new DelegateCommand(() => true, () => this.CloseView());
        }

        public Project Project { get; private set; }
        public bool IsReadOnly { get; }
        /// <summary>
        /// A radio group sends false to the old option and true to the new one, so a false value is
        /// ignored and only the true setter writes the enum.
        /// </summary>
        public bool IsStabroNumberR06 { get { return (Project.BuildingInfo.StabroNumber == StabroNumbers.令和06年版); } set { if (value) { Project.BuildingInfo.StabroNumber = StabroNumbers.令和06年版; OnBindReset(); } } }
        public bool IsStabroNumberR03 { get { return (Project.BuildingInfo.StabroNumber == StabroNumbers.令和03年版); } set { if (value) { Project.BuildingInfo.StabroNumber = StabroNumbers.令和03年版; OnBindReset(); } } }
        public bool IsSelectionMode1 { get { return (Project.BuildingInfo.SelectionMode == SelectionModes.簡易選定モード); } set { if (value) { Project.BuildingInfo.SelectionMode = SelectionModes.簡易選定モード; OnBindReset(); } } }
        public bool IsSelectionMode2 { get { return (Project.BuildingInfo.SelectionMode == SelectionModes.簡易選定モード_熱負荷); } set { if (value) { Project.BuildingInfo.SelectionMode = SelectionModes.簡易選定モード_熱負荷; OnBindReset(); } } }
        public bool IsSelectionMode3 { get { return (Project.BuildingInfo.SelectionMode == SelectionModes.詳細選定モード); } set { if (value) { Project.BuildingInfo.SelectionMode = SelectionModes.詳細選定モード; OnBindReset(); } } }
        public bool IsPowerSupplyFrequency50Hz { get { return (Project.BuildingInfo.PowerSupplyFrequency == PowerSupplyFrequencys.Value50Hz); } set { if (value) { Project.BuildingInfo.PowerSupplyFrequency = PowerSupplyFrequencys.Value50Hz; OnBindReset(); } } }
        public bool IsPowerSupplyFrequency60Hz { get { return (Project.BuildingInfo.PowerSupplyFrequency == PowerSupplyFrequencys.Value60Hz); } set { if (value) { Project.BuildingInfo.PowerSupplyFrequency = PowerSupplyFrequencys.Value60Hz; OnBindReset(); } } }
        /// <summary>
        /// These text properties give the display names of the current enum values, for read-only
        /// display of the choices.
        /// </summary>
        public string StabroNumber { get { return Project.BuildingInfo.StabroNumber.DisplayName(); } }
        public string SelectionMode { get { return Project.BuildingInfo.SelectionMode.DisplayName(); } }
        public string PowerSupplyFrequensy { get { return Project.BuildingInfo.PowerSupplyFrequency.DisplayName(); } }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        private void OkExecute()
        {
            // The settings are saved before the view is closed.
            SaveUserData();
            this.EnterCloseView();
        }

        private void SaveUserData()
        {
            // Each enum is stored as its int value under a fixed key, and SaveFile writes the file
            // once after all three are set.
            AppConfig.Current.SetValue("StabroNumber", (int)Project.BuildingInfo.StabroNumber);
            AppConfig.Current.SetValue("SelectionMode", (int)Project.BuildingInfo.SelectionMode);
            AppConfig.Current.SetValue("PowerSupplyFrequency", (int)Project.BuildingInfo.PowerSupplyFrequency);
            AppConfig.Current.SaveFile();
        }
    }
}
