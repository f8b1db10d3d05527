/*
 * Provides WPF commands that move the current project to a later design-standard edition, switch
 * it to detailed selection mode, or change its power supply frequency. Each command pairs a
 * CanExecute check with an Execute method. Execute first commits pending shape-view edits through
 * WorkViewLogic.Validation and returns early when nothing would change. The edition and mode
 * conversions then ask whether to save a backup copy first; in data-link mode they only ask
 * whether to proceed. After Project.Current is changed, ResetProject clears undo and redo history,
 * marks the project unsaved, refreshes and rebinds the views, and shows a completion message.
 * Edition conversion also carries user-defined outdoor and indoor condition master entries into
 * the target edition's containers and writes them back with SaveUserJson.
 */
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.Command {
    /// <summary>
    /// 旧SEACDパート変換コマンド
    /// </summary>
    public static class ConvertCommands {

        /// <summary>
        /// 建築設備設計基準の変換（バックアップファイルチェック用）
        /// </summary>
        private static readonly IDictionary<ModelConstants.StabroNumbers, string> backUpFileName = new Dictionary<ModelConstants.StabroNumbers, string>() {
            { ModelConstants.StabroNumbers.平成27年版, "設備設計基準平成27年_" },
            { ModelConstants.StabroNumbers.平成30年版, "設備設計基準平成30年_" },
            { ModelConstants.StabroNumbers.令和03年版, "設備設計基準令和3年_" },
            { ModelConstants.StabroNumbers.令和06年版, "設備設計基準令和6年_" }
        };

        /// <summary>
        /// 建築設備設計基準変換「令和06年版」
        /// </summary>
        public static ICommand ToStabroNumberR06 { get; }
            = new DelegateCommand(ToStabroNumberR06CanExecute, ToStabroNumberR06Execute);
        /// <summary>
        /// Enabled while a project is open and its edition is at or below 令和06年版, so it stays
        /// enabled on a project already at that edition, and Execute then returns early. The
        /// comparison relies on the declaration order of the StabroNumbers enum.
        /// </summary>
        private static bool ToStabroNumberR06CanExecute()
        {
            return Project.IsCurrent && Project.Current.BuildingInfo.StabroNumber <= ModelConstants.StabroNumbers.令和06年版;
        }
        private static void ToStabroNumberR06Execute()
        {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();

            // The old edition is captured before anything changes it, because it is needed later
            // both as the key for the backup file prefix and as the source edition for master data
            // migration.
            var oldStabroNumber = Project.Current.BuildingInfo.StabroNumber;
            var stabroNumber = ModelConstants.StabroNumbers.令和06年版;
            // CanExecute allows the equal case, so this guard is what makes the command a no-op on
            // a project already at 令和06年版.
            if (oldStabroNumber >= stabroNumber)
            {
                // 変更する必要なし
                return;
            }

            // 変更先のマスタファイルに編集中のものがあったら変換できない
            if (!CanConvertMasterData(stabroNumber))
            {
                // CanConvertMasterData has already shown the reason and rebound the main view, so
                // nothing else is needed here.
                return;
            }

            // マッピングデータライン処理中は問い合わせをやめる
            var result = MessageBoxResult.Cancel;
            // In data-link mode the dialog is YesNo with no save option. A Yes answer is mapped to
            // No, which the switch below treats as "convert without saving". Any other answer
            // leaves Cancel, so nothing is converted.
            if (Root.Current.StartParam.IsDataLinkMode)
            {
                var data = MessageBox.Show(string.Format("「{0}」に変更しますか? ", stabroNumber.DisplayName())
                    , "建築設備設計基準の変換", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (data == MessageBoxResult.Yes)
                {
                    result = MessageBoxResult.No;
                }
            }
            else
            {
                // In normal mode Yes means save a backup and then convert, No means convert
                // without saving, and Cancel or closing the dialog aborts.
                result =  MessageBox.Show(string.Format("保存してから「{0}」に変更しますか? \n\n「はい」選択すると保存後に変換します。\n「いいえ」を選択すると保存なしの変換になります。", stabroNumber.DisplayName())
                    , "建築設備設計基準の変換", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
            }

            var isConvert = false;
            // Only Yes and No set isConvert; Cancel and any other result fall through with
            // isConvert still false.
            switch (result)
            {
                case MessageBoxResult.Yes:
                    // プロジェクト保存する
                    var backUpFileName2 = backUpFileName[oldStabroNumber];
                    // The backup name is the old edition's prefix from backUpFileName plus the
                    // project's FileTitle; for example, old edition 令和03年版 with FileTitle "A"
                    // gives "設備設計基準令和3年_A". The indexer throws KeyNotFoundException if the old
                    // edition is not one of the four keys in the dictionary.
                    var fileName = backUpFileName2 + Project.Current.FileTitle;
                    // Conversion continues only when SaveFile returns a non-null result, so a save
                    // that yields null leaves the project unconverted.
                    isConvert = ProjectFileLogic.SaveFile(fileName, true) != null;
                    break;
                case MessageBoxResult.No:
                    isConvert = true;
                    break;
            }

            // The order is: set the edition, clear per-room values, close the calculation dialog,
            // migrate master data, and finally reset the project. ConvertMasterData reads the
            // project's current condition Uids, so it must run before ResetProject refreshes the
            // views.
            if (isConvert)
            {
                // 建築設備設計基準を更新する
                Project.Current.BuildingInfo.StabroNumber = stabroNumber;
                Project.Current.Properties.IsOutdoorAirLoadCoolingAnotherTime = true;

                // Each room's cooling and heating ventilation counts and wind volumes are set to
                // null, so no value set under the old edition remains on the draft.
                foreach (var room in Project.Current.RoomContainer.Items) {
                    room.Draft.VentilationCountCooling = null;
                    room.Draft.VentilationCountHeating = null;
                    room.Draft.WindVolumeCooling = null;
                    room.Draft.WindVolumeHeating = null;
                }
                
                // 外調機計算書を閉じる
                var dlg = Project.Current.ViewCache.DialogCaches.FirstOrDefault(item => item is View.VentilationCountView);
                // FirstOrDefault yields null when no VentilationCountView is cached, and the
                // null-conditional call then skips Close.
                dlg?.Close();

                // エアコンパート以外のマスタデータの変更を適用する
                ConvertMasterData(Project.Current, stabroNumber, oldStabroNumber);

                // プロジェクトのリセット
                ResetProject("建築設備設計基準の変換");
            }
        }

        /// <summary>
        /// 建築設備設計基準変換「令和03年版」
        /// </summary>
        public static ICommand ToStabroNumberR03 { get; }
            = new DelegateCommand(ToStabroNumberR03CanExecute, ToStabroNumberR03Execute);
        /// <summary>
        /// Same rule as the 令和06年版 command with a 令和03年版 bound, so this command is disabled once a
        /// project reaches 令和06年版.
        /// </summary>
        private static bool ToStabroNumberR03CanExecute() {
            return Project.IsCurrent && Project.Current.BuildingInfo.StabroNumber <= ModelConstants.StabroNumbers.令和03年版;
        }
        /// <summary>
        /// Follows the same prompt and save flow as ToStabroNumberR06Execute. The difference is
        /// that the calculation dialog is closed before the edition is changed, and the data
        /// changes are done by ConvertToR03.
        /// </summary>
        private static void ToStabroNumberR03Execute() {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();

            var oldStabroNumber = Project.Current.BuildingInfo.StabroNumber;
            var stabroNumber = ModelConstants.StabroNumbers.令和03年版;
            if (oldStabroNumber >= stabroNumber) {
                // 変更する必要なし
                return;
            }

            // 変更先のマスタファイルに編集中のものがあったら変換できない
            if (!CanConvertMasterData(stabroNumber)) {
                return;
            }

            // マッピングデータライン処理中は問い合わせをやめる
            var result = MessageBoxResult.Cancel;
            if (Root.Current.StartParam.IsDataLinkMode) {
                var data = MessageBox.Show(string.Format("「{0}」に変更しますか? ", stabroNumber.DisplayName())
                    , "建築設備設計基準の変換", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (data == MessageBoxResult.Yes) {
                    result = MessageBoxResult.No;
                }
            }
            else {
                result = MessageBox.Show(string.Format("保存してから「{0}」に変更しますか? \n\n「はい」選択すると保存後に変換します。\n「いいえ」を選択すると保存なしの変換になります。", stabroNumber.DisplayName())
                    , "建築設備設計基準の変換", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
            }

            var isConvert = false;
            switch (result) {
                case MessageBoxResult.Yes:
                    // プロジェクト保存する
                    var backUpFileName2 = backUpFileName[oldStabroNumber];
                    var fileName = backUpFileName2 + Project.Current.FileTitle;
                    isConvert = ProjectFileLogic.SaveFile(fileName, true) != null;
                    break;
                case MessageBoxResult.No:
                    isConvert = true;
                    break;
            }

            if (isConvert) {
                // 外調機計算書を閉じる
                var dlg = Project.Current.ViewCache.DialogCaches.FirstOrDefault(item => item is View.VentilationCountView);
                dlg?.Close();

                // エアコンパート以外のマスタデータの変更を適用する
                ConvertToR03(Project.Current, stabroNumber, oldStabroNumber);

                // プロジェクトのリセット
                ResetProject("建築設備設計基準の変換");
            }
        }

        /// <summary>
        /// Applies newStabroNumber to the given project, whatever edition that is. It sets the
        /// outdoor-air flag, nulls each room's ventilation counts and wind volumes, and then
        /// migrates master data. It shows no dialog and does not call ResetProject, so the caller
        /// handles any view refresh.
        /// </summary>
        public static void ConvertToR03(Project project, ModelConstants.StabroNumbers newStabroNumber, ModelConstants.StabroNumbers oldStabroNumber)
        {
            // 建築設備設計基準を更新する
            project.BuildingInfo.StabroNumber = newStabroNumber;
            project.Properties.IsOutdoorAirLoadCoolingAnotherTime = true;

            foreach (var room in project.RoomContainer.Items)
            {
                room.Draft.VentilationCountCooling = null;
                room.Draft.VentilationCountHeating = null;
                room.Draft.WindVolumeCooling = null;
                room.Draft.WindVolumeHeating = null;
            }

            // エアコンパート以外のマスタデータの変更を適用する
            ConvertMasterData(project, newStabroNumber, oldStabroNumber);
        }

        /// <summary>
        /// 「建築設備設計基準の変換」で変換するマスターファイルが編集中でないかをチェックする
        /// </summary>
        /// <param name="stabroNumber">変換先の設備基準バージョン</param>
        /// <returns>true:変換可能; false:変換不可能</returns>
        private static bool CanConvertMasterData(ModelConstants.StabroNumbers stabroNumber)
        {
            // The outdoor master file of the target edition is checked before the indoor one.
            // Because of the else-if, only the first locked file is named in the message.
            bool canConvert = true;
            string whichEditing = null;
            
            if (IsFileLocked(OutdoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber))) {
                whichEditing = "設計用屋外条件";
                canConvert = false;
            }
            else if (IsFileLocked(IndoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber))) {
                whichEditing = "設計用内条件";
                canConvert = false;
            }
            if (!canConvert)
            {
                // The format string uses {0} twice, so the same master name appears in both
                // sentences of the message.
                MessageBox.Show(string.Format("同ソフトの{0}が編集中のため変換できません。 \n\n{0}を閉じてから変換してください。", whichEditing)
                    , "建築設備設計基準の変換", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                // The main view is rebound with refocus after a refused conversion, in the same
                // way ResetProject does after a successful one.
                WorkViewLogic.ResetMainViewBind(reFocus: true);
            }
            
            return canConvert;
        }

        /// <summary>
        /// ファイルがロックされているかどうかを判定します
        /// </summary>
        private static bool IsFileLocked(string filePath) {
            //正常にロックできたらロックされていない
            bool isLocked = false;
            // The file counts as locked when FileLockSet.Lock returns null. A lock that succeeds
            // is released at once, so the result reflects only the moment of the check.
            var fileLock = FileLockSet.Lock(filePath);
            if (fileLock == null) {
                isLocked = true;
            }
            else {
                fileLock.Unlock();
            }
            return isLocked;
        }

        /// <summary>
        /// 外部のマスタデータを使用する部分に関して、旧バージョン参照UIDから新バージョンの参照UIDに変換する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="newStabroNumber"></param>
        /// <param name="oldStabroNumber"></param>
        private static void ConvertMasterData(Project project, ModelConstants.StabroNumbers newStabroNumber, ModelConstants.StabroNumbers oldStabroNumber)
        {
            // 屋外条件の変換
            ConvertOutdoorConditionData(project, newStabroNumber, oldStabroNumber);

            // 室内条件の変換
            ConvertIndoorConditionData(project, newStabroNumber, oldStabroNumber);

            // 照明器具の変換
            ConvertRoomLightingData(project);

            // その他内部発熱の変換
            ConvertRoomOtherInnerHeatData(project);
        }

        /// <summary>
        /// 屋外条件マスタのデータの引き継ぎ処理を実行します。
        /// </summary>
        /// <param name="project">解析中のプロジェクト</param>
        /// <param name="newStabroNumber">新バージョン</param>
        /// <param name="oldStabroNumber">変換前バージョン</param>
        private static void ConvertOutdoorConditionData(Project project, ModelConstants.StabroNumbers newStabroNumber, ModelConstants.StabroNumbers oldStabroNumber)
        {
            // 変換前のマスタデータ群
            var oldOutdoorConditionMasterContainer = MasterData.GetOutdoorConditionMasterContainer(MasterData.Current, oldStabroNumber);
            // A missing old container is replaced by an empty one, so nothing is inherited but the
            // target container is still rebuilt and saved.
            if (oldOutdoorConditionMasterContainer == null) {
                oldOutdoorConditionMasterContainer = new OutdoorConditionMasterContainer();
            }

            // 変換後のマスタデータ群
            var newOutdoorConditionMasterContainer = MasterData.GetOutdoorConditionMasterContainer(MasterData.Current, newStabroNumber);
            // The same path is passed to RecreateMastarData and later to SaveUserJson, so the
            // merged container is written back to the target edition's outdoor master location.
            // Unlike the old container, the new container is not checked for null.
            var path = OutdoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, newStabroNumber);
            newOutdoorConditionMasterContainer.RecreateMastarData(path, newStabroNumber);

            // 変換前の独自のマスタデータ(自治体名を含んだもの)から新規データを作成する
            var inheritTarget = oldOutdoorConditionMasterContainer.Items
                .Where(item => !item.IsReadOnly)
                .Where(old => !newOutdoorConditionMasterContainer.Items.Contains(old.Uid));
            // inheritTarget is a lazy query: each non-read-only old item is tested against the new
            // container as it is at that moment, including items added earlier in this loop. An
            // old Uid is therefore added at most once.
            foreach (var data in inheritTarget) {
                // 新規に作成するマスタデータ
                var newData = data.DeepClone<OutdoorConditionMaster>();

                //冷房の日最多を想定される室使用時間帯で最大の気温を利用
                decimal? maxDb = null;
                // For every time slot, the cooling WB, RH, H and X values are copied into that
                // slot's value, and the highest DB is tracked. A null DB counts as 0. For example,
                // DB values 30.1, null and 32.4 give 30.1, then no change, then 32.4. If every DB
                // is null or not above 0, maxDb stays null.
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes))) {
                    var at = newData.GetValue(timeType);
                    at.WB = newData.Cooling.WB;                //00版ではT時間毎値の設定が無い為、これを補充
                    at.RH = newData.Cooling.RH;                //00版ではT時間毎値の設定が無い為、これを補充
                    at.H = newData.Cooling.H;                  //00版ではT時間毎値の設定が無い為、これを補充
                    at.X = newData.Cooling.X;                  //00版ではT時間毎値の設定が無い為、これを補充
                    if (maxDb.GetValueOrDefault() < at.DB.GetValueOrDefault()) {
                        maxDb = at.DB;
                    }
                }
                // The daily maximum for cooling takes the highest DB found over the time slots, or
                // null when none was found.
                newData.CoolingDailyMax.DB = maxDb;

                newOutdoorConditionMasterContainer.Items.Add(newData);
            }

            // プロジェクトファイル上で使っていた屋外条件マスタに関する情報を探し出し
            // 有ったらプロジェクトファイル情報を新規作成したマスタデータで更新する
            // 見つからなかったら変換前のマスタデータが必要になるしコピーしておく
            var oldOutdoorCondition = newOutdoorConditionMasterContainer.Items
                .FirstOrDefault(item => item.Uid == project.BuildingInfo.OutdoorCondition.Uid);
            // If the project's outdoor condition Uid is not in the merged container, the project's
            // own copy is kept. In both cases a deep clone is assigned, so the project never
            // shares an instance with the container.
            if (oldOutdoorCondition == null) {
                oldOutdoorCondition = project.BuildingInfo.OutdoorCondition;
            }
            project.BuildingInfo.OutdoorCondition = oldOutdoorCondition.DeepClone<OutdoorConditionMaster>();

            // 変換を反映しておく
            newOutdoorConditionMasterContainer.SaveUserJson(path);
        }

        /// <summary>
        /// 室内条件マスタのデータの引き継ぎ処理を実行します。
        /// </summary>
        /// <param name="project">解析中のプロジェクト</param>
        /// <param name="newStabroNumber">新バージョン</param>
        /// <param name="oldStabroNumber">変換前バージョン</param>
        private static void ConvertIndoorConditionData(Project project, ModelConstants.StabroNumbers newStabroNumber, ModelConstants.StabroNumbers oldStabroNumber)
        {
            // 変換前のマスタデータ群
            var oldIndoorConditionMasterContainer = MasterData.GetIndoorConditionMasterContainer(MasterData.Current, oldStabroNumber);
            // As with outdoor conditions, a missing old container becomes an empty one so the
            // merge and save still run.
            if (oldIndoorConditionMasterContainer == null) {
                oldIndoorConditionMasterContainer = new IndoorConditionMasterContainer();
            }

            // 変換後のマスタデータ群
            var newIndoorConditionMasterContainer = MasterData.GetIndoorConditionMasterContainer(MasterData.Current, newStabroNumber);
            var path = IndoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, newStabroNumber);
            // The indoor container for the target edition is rebuilt from its own path, which also
            // receives SaveUserJson at the end.
            newIndoorConditionMasterContainer.RecreateMastarData(path, newStabroNumber);

            // 変換前の独自のマスタデータ(自治体名を含んだもの)から新規作成のみ実行する
            // 上書きはしない
            var inheritTarget = oldIndoorConditionMasterContainer.Items
                .Where(item => !item.IsReadOnly && !item.IsDirectInput && item.Uid != null)
                .Where(old => !newIndoorConditionMasterContainer.Items.Any(item => item.Uid == old.Uid));
            // Old entries are inherited only when they are not read-only, not direct input, and
            // have a non-null Uid that is absent from the new container. Existing entries are
            // never overwritten.
            foreach (var data in inheritTarget) {
                // 新規に作成するマスタデータ
                var newData = data.DeepClone<IndoorConditionMaster>();

                newIndoorConditionMasterContainer.Items.Add(newData);
            }

            // プロジェクトファイル上で使っていた室内条件マスタに関する情報を探し出し
            // 有ったらプロジェクトファイル情報を新規作成したマスタデータで更新する
            // 見つからなかったら変換前のマスタデータが必要になるしコピーしておく
            var oldBuildingIndoorCondition = newIndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Uid == project.BuildingInfo.IndoorCondition.Uid);
            // The building-level indoor condition falls back to the project's own copy when its
            // Uid is not in the merged container, and it is then deep-cloned.
            if (oldBuildingIndoorCondition == null) {
                oldBuildingIndoorCondition = project.BuildingInfo.IndoorCondition;
            }
            project.BuildingInfo.IndoorCondition = oldBuildingIndoorCondition.DeepClone<IndoorConditionMaster>();

            //室毎
            foreach (var room in project.RoomContainer.Items) {

                // プロジェクトファイル上で使っていた室内条件マスタに関する情報を探し出し
                // 有ったらそれを使い，無かったらプロジェクトファイルの情報を使う．
                var data = project.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Uid == room.IndoorCondition.Uid);
                // The room's Uid is looked up in the project's
                // BuildingInfo.IndoorConditionMasterContainer, not in the merged edition
                // container. When it is not found, a master is built from the room's own
                // condition.
                if (data == null) {
                    data = IndoorConditionMaster.GetIndoorConditionMaster(room.IndoorCondition);
                }
                room.IndoorCondition.Uid = data.Uid;
                room.IndoorCondition.Name = data.Name;
                room.IndoorCondition.IsDirectInput = data.IsDirectInput;
                // Summer and Winter temperatures are replaced only for master-managed conditions,
                // so direct-input rooms keep their own temperatures while still taking the Uid,
                // Name and flag.
                if (!data.IsDirectInput) {
                    room.IndoorCondition.Summer = data.Summer.DeepClone<AirTemperature>();
                    room.IndoorCondition.Winter = data.Winter.DeepClone<AirTemperature>();
                }

                // T時間ごとSH/LH
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes))) {

                    var indoorCoolingLH = room.LoadValue.IndoorCoolingLHTime.GetValue(timeType);
                    room.LoadValue.IndoorCoolingLHTime.SetValue(timeType, indoorCoolingLH);
                }
            }

            // 変換を反映しておく
            newIndoorConditionMasterContainer.SaveUserJson(path);
        }

        /// <summary>
        /// 室照明、器具表面積マスタのデータの引き継ぎ処理を実行します。
        /// </summary>
        /// <param name="project">解析中のプロジェクト</param>
        private static void ConvertRoomLightingData(Project project)
        {
            // Rooms whose lighting master is direct input or IsClacByPower are skipped. The other
            // rooms take the master's standard illumination and the standard power for their
            // LightingFormType.
            foreach (var room in project.RoomContainer.Items) {
                var data = RoomLightingMaster.GetLightingMaster(project, room.Lighting);
                if (data.IsDirectInput || data.IsClacByPower) {
                    continue;
                }

                room.Lighting.StandardIllumination = data.StandardIllumination;
                room.Lighting.StandardPower = data.GetStandardPower(room.Lighting.LightingFormType);
            }
        }

        /// <summary>
        /// 室内その他機器・用途、機器表面積マスタのデータの引き継ぎ処理を実行します。
        /// </summary>
        /// <param name="project">解析中のプロジェクト</param>
        private static void ConvertRoomOtherInnerHeatData(Project project)
        {
            // IsDirectInput is always copied from the master. Direct-input rooms then take the
            // master's Name, and master-managed rooms have AppPower replaced by the master's
            // StandardPower.
            foreach (var room in project.RoomContainer.Items) {
                var data = RoomOtherInnerHeatMaster.GetOtherInnerHeatMaster(project, room.OtherInnerHeat);

                room.OtherInnerHeat.IsDirectInput = data.IsDirectInput;

                //マスタ管理している場合は、プロジェクトに保存されている用途を破棄して
                //マスタデータを入れ直す
                if (data.IsDirectInput) {
                    room.OtherInnerHeat.Name = data.Name;
                }
                else {
                    room.OtherInnerHeat.AppPower = data.StandardPower;
                }
            }
        }


       /// <summary>
       /// Enabled only while the project is in 簡易選定モード. Execute only commits pending shape-view
       /// edits.
       /// </summary>
       public static ICommand ToSelectionSimpleMode { get; }
            = new DelegateCommand(ToSelectionSimpleModeCanExecute, ToSelectionSimpleModeExecute);
        
        private static bool ToSelectionSimpleModeCanExecute() {
            var result = false;
            if (Project.IsCurrent && Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード) {
                result = true;
            }

            return result;
        }

        private static void ToSelectionSimpleModeExecute() {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();
        }

        public static ICommand ToSelectionSimpleModeType2 { get; }
            = new DelegateCommand(ToSelectionSimpleModeType2CanExecute, ToSelectionSimpleModeType2Execute);
        
        /// <summary>
        /// Enabled only while the project is in 簡易選定モード_熱負荷. Execute likewise only commits pending
        /// shape-view edits.
        /// </summary>
        private static bool ToSelectionSimpleModeType2CanExecute()
        {
            var result = false;
            if (Project.IsCurrent && Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード_熱負荷) {
                result = true;
            }
            return result;
        }

        private static void ToSelectionSimpleModeType2Execute()
        {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();
        }

        /// <summary>
        /// 負荷計算方法の変換「詳細選定モード」
        /// </summary>
        public static ICommand ToSelectionDetailMode { get; }
           = new DelegateCommand(ToSelectionDetailModeCanExecute, ToSelectionDetailModeExecute);
        /// <summary>
        /// Enabled whenever a project is open. Execute returns early if the project is already in
        /// 詳細選定モード.
        /// </summary>
        private static bool ToSelectionDetailModeCanExecute() {
            var result = false;
            if (Project.IsCurrent) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Uses the same prompt, data-link mapping and save-before-convert flow as the edition
        /// conversion. The backup name here is the fixed prefix "簡易計算_" plus FileTitle.
        /// </summary>
        private static void ToSelectionDetailModeExecute()
        {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();

            if (Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.詳細選定モード) {
                return;
            }

            // マッピングデータライン処理中は問い合わせをやめる
            var result = MessageBoxResult.Cancel;
            if (Root.Current.StartParam.IsDataLinkMode)
            {
                var data = MessageBox.Show(string.Format("「{0}」に変更しますか? ", ModelConstants.SelectionModes.詳細選定モード.DisplayName())
                    , "負荷計算方法の変換", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (data == MessageBoxResult.Yes)
                {
                    result = MessageBoxResult.No;
                }
            }
            else
            {
                result = MessageBox.Show(string.Format("保存してから「{0}」に変更しますか? \n\n「はい」選択すると保存後に変換します。\n「いいえ」を選択すると保存なしの変換になります。", ModelConstants.SelectionModes.詳細選定モード.DisplayName())
                    , "負荷計算方法の変換", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
            }

            var isConvert = false;
            switch (result) {
                case MessageBoxResult.Yes:
                    // プロジェクト保存する
                    var fileName = "簡易計算_" + Project.Current.FileTitle;
                    isConvert = ProjectFileLogic.SaveFile(fileName, true) != null;
                    break;
                case MessageBoxResult.No:
                    isConvert = true;
                    break;
            }
            // The mode is set before ConvertIndoorLoadValue runs, so the per-room Calculation call
            // sees the project already in 詳細選定モード.
            if (isConvert)
            {
                // 詳細選定モードを更新する
                Project.Current.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.詳細選定モード;

                // 熱負荷計算を実行する
                ConvertIndoorLoadValue(Project.Current);

                // プロジェクトのリセット
                ResetProject("負荷計算方法の変換");
            }
        }

        /// <summary>
        /// T時間ごと顕熱負荷・潜熱負荷
        /// </summary>
        private static void ConvertIndoorLoadValue(Project project)
        {
            // For each room, the cooling SH and LH values for every time slot and the heating
            // value are copied from LocalLoad into LoadValue. LoadValue.Calculation then runs with
            // those copied figures already in place.
            foreach (var room in project.RoomContainer.Items)
            {
                // 簡易計算時の室熱負荷計算結果を保持
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes))) {
                    var indoorCoolingSH = room.LocalLoad.IndoorCoolingSHTime.GetValue(timeType);
                    room.LoadValue.IndoorCoolingSHTime.SetValue(timeType,indoorCoolingSH);

                    var indoorCoolingLH = room.LocalLoad.IndoorCoolingLHTime.GetValue(timeType);
                    room.LoadValue.IndoorCoolingLHTime.SetValue(timeType,indoorCoolingLH);
                }
                
                // 簡易計算時の暖房負荷計算結果を保持
                room.LoadValue.IndoorHeating = room.LocalLoad.IndoorHeating;

                // エアコンの熱負荷計算を実行する
                room.LoadValue.Calculation(project);
            }
        }

        /// <summary>
        /// 電源周波数の変換「50Hz」
        /// </summary>
        public static ICommand ToPowerSupplyFrequency50 { get; }
           = new DelegateCommand(ToPowerSupplyFrequency50CanExecute, PowerSupplyFrequency50Execute);

        /// <summary>
        /// Enabled when the project is already at 50Hz or no appliance has a frequency other than
        /// Common, which includes the case of no appliances at all. For example, a 60Hz project
        /// with one appliance set to a specific frequency is disabled, while one with only Common
        /// appliances is enabled.
        /// </summary>
        private static bool ToPowerSupplyFrequency50CanExecute() {
            var result = false;
            if (Project.IsCurrent) {
                if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz ||
                    !Project.Current.ApplianceContainer.AppInfos.Any(item => item.Spec.PowerSupplyFrequency != EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Common)) {
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// No save prompt is shown. If the frequency differs, it is set to 50Hz and the project is
        /// reset, which also clears undo history.
        /// </summary>
        private static void PowerSupplyFrequency50Execute()
        {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();

            if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz) {
                // 変更する必要なし
                return;
            }

            // 電源周波数を更新する
            Project.Current.BuildingInfo.PowerSupplyFrequency = ModelConstants.PowerSupplyFrequencys.Value50Hz;

            // プロジェクトのリセット
            ResetProject("電源周波数の変換");
        }

        /// <summary>
        /// 電源周波数の変換「60Hz」
        /// </summary>
        public static ICommand ToPowerSupplyFrequency60 { get; }
            = new DelegateCommand(ToPowerSupplyFrequency60CanExecute, ToPowerSupplyFrequency60Execute);

        /// <summary>
        /// Mirrors the 50Hz rule: enabled when already at 60Hz or when every appliance uses the
        /// Common frequency.
        /// </summary>
        private static bool ToPowerSupplyFrequency60CanExecute() {
            var result = false;
            if (Project.IsCurrent) {
                if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz ||
                    !Project.Current.ApplianceContainer.AppInfos.Any(item => item.Spec.PowerSupplyFrequency != EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Common)) {
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Sets 60Hz and resets the project only when the frequency actually changes, with no save
        /// prompt.
        /// </summary>
        private static void ToPowerSupplyFrequency60Execute()
        {
            // 形状ビュー上の操作を確定
            WorkViewLogic.Validation();

            if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz) {
                // 変更する必要なし
                return;
            }

            // 電源周波数を更新する
            Project.Current.BuildingInfo.PowerSupplyFrequency = ModelConstants.PowerSupplyFrequencys.Value60Hz;

            // プロジェクトのリセット
            ResetProject("電源周波数の変換");
        }

        /// <summary>
        /// 「変換が完了しました」メッセージを表示する
        /// </summary>
        /// <param name="caption">表示するキャプション</param>
        private static void ShowConversionCompleteMessage(string caption)
        {
            MessageBox.Show("変換が完了しました。",
                caption,
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Clearing both undo and redo stacks stops a conversion from being partly reverted.
        /// IsSaved is set to false so the converted project must be saved again. The view is then
        /// refreshed, rebound, moved to the 建物概要 view, and a completion message is shown last.
        /// </summary>
        private static void ResetProject(string caption)
        {
            // Undoを無効にする
            Project.Current.DoRecordServer.UndoRecorders.Clear();
            Project.Current.DoRecordServer.RedoRecorders.Clear();

            // 未保存にする
            Project.Current.IsSaved = false;

            // 表示を更新する
            Project.Current.Update();

            // 面タブの設定を初期化する
            WorkViewLogic.ResetMainViewBind(reFocus: true);

            // 建物概要ビューに遷移する
            var targetView = WorkViewLogic.ExchangeWorkViewExecute(Belnedex.Seacd.View.MainView.Current.WorkArea,
                ModelConstants.WorkViewKeys.建物概要, true) as Belnedex.Seacd.View.RoomElementView;

			// SEAC-1426：ビューに残っているデータを解放
			targetView?.ClearView();
			
			// ExchangeWorkViewExecute may return a view that is not a RoomElementView, in which
			// case targetView is null and both ClearView and OnBindReset are skipped.
			var vm = targetView?.DataContext as ViewModel.ViewModelBase;
            vm?.OnBindReset();

            // 完了メッセージを表示する
            ShowConversionCompleteMessage(caption);
        }

    }
}
