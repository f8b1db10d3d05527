/*
 * Supplies the air-conditioning selection screen with its worst error level and with the
 * visibility of the system table tab. The error level is computed lazily from the project's
 * air-conditioning selection errors, narrowed to the active system, and kept in a nullable cache.
 * Update empties that cache so the next read recomputes the level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Belnedex.Seacd.Model;
using ModelConstants = Belnedex.Seacd.Model.ModelConstants;


namespace Belnedex.Seacd.ViewModel
{
    // 空調選定 ViewModel
    public class AcSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Null means not yet computed. It stays null while there is no current project, so every
        /// read retries until a project exists.
        /// </summary>
        private ErrorInfo.Levels? errorLevel = null;


        // 置換ボタンのコマンド
        public ICommand ReplaceButtonCommand { get; private set; } = new RoutedCommand("ReplaceButtonCommand", typeof(AcSelectionViewModel));
        // 全て置換ボタンのコマンド
        public ICommand ReplaceAllButtonCommand { get; private set; } = new RoutedCommand("ReplaceAllButtonCommand", typeof(AcSelectionViewModel));
        // 次を検索ボタンのコマンド
        public ICommand SearchNextButtonCommand { get; private set; } = new RoutedCommand("SearchNextButtonCommand", typeof(AcSelectionViewModel));



        // 最大エラーレベル
        public ErrorInfo.Levels ErrorLevel
        {
            get
            {
                Project project = Project.Current;
                if(project != null && errorLevel == null)
                {
                    IEnumerable<ErrorInfo> errorInfos = project.ErrorInfoContainer.GetAcSelectionErrorInfos();
                    AcSystem activeSystem = project.AcContainer.ActiveSystem;
                    // Only errors that belong to the active system count. A null list stays null
                    // rather than becoming an empty sequence.
                    IEnumerable<ErrorInfo> errorInfosFiltering = (errorInfos == null) ? null :
                        errorInfos.Where(x => x.AcSystem == activeSystem);
                    ErrorInfo.Levels maxErrorLevel = ErrorInfoContainer.GetMaxErrorLevel(errorInfosFiltering);
                    errorLevel = maxErrorLevel;
                }
                // With no current project nothing is computed, so the enum's default value is
                // returned.
                return errorLevel.GetValueOrDefault();
            }
        }



        // システム表タブ項目の可視化
        public bool IsVisibleSystemGridTabItem
        {
            get { return Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.建築設備設計基準; }
        }

        public override void Update()
        {
            errorLevel = null;
        }
    }
}
