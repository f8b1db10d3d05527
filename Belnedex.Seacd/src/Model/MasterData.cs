/*
 * Loads the program's master data and holds it for later lookup. Load first loads the equipment
 * data, then runs ten independent loads in parallel: the per-edition condition, lighting and
 * other-heat containers for 令和06年版 and 令和03年版, human heat, the user-defined table, the V duct
 * master, the user-data conversion and the per-edition room groups. Each parallel task writes
 * different fields of the one shared result, so the tasks need no locking. The static Get… helpers
 * then pick a field by StabroNumbers value. Load returns a populated instance, or null if any step
 * threw.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Windows;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 各種マスターデータ
    /// </summary>
    public class MasterData
    {
        /// <summary>
        /// サポートするＥＱデータのフォーマットバージョン
        /// </summary>
        public static readonly Version SupportEqDataFormatVersion = new Version(2, 0, 0, 0);

        /// <summary>
        /// カレントマスター(ユーザーが最後に読込んだマスター)
        /// </summary>
        public static MasterData Current { get; set; } = null;

        /// <summary>
        /// 保存済みかどうか
        /// </summary>
        public bool IsSaved { get; set; }

        /// <summary>
        /// 外気条件一時的な保存用変数 (令和06年版)
        /// </summary>
        private OutdoorConditionMasterContainer outdoorConditionMasterContainerR06;
        /// <summary>
        /// 内部発熱条件一時的な保存用変数 (令和06年版)
        /// </summary>
        private IndoorConditionMasterContainer indoorConditionMasterContainerR06;
        /// <summary>
        /// 照明器具発熱量 (令和06年版)
        /// </summary>
        private RoomLightingMasterContainer roomLightingMasterContainerR06;
        /// <summary>
        /// 照明器具以外の内部発熱条件一時的な保存用変数 (令和06年版)
        /// </summary>
        private RoomOtherInnerHeatMasterContainer roomOtherInnerHeatMasterContainerR06;

        /// <summary>
        /// 外気条件一時的な保存用変数 (令和03年版)
        /// </summary>
        private OutdoorConditionMasterContainer outdoorConditionMasterContainerR03;
        /// <summary>
        /// 内部発熱条件一時的な保存用変数 (令和03年版)
        /// </summary>
        private IndoorConditionMasterContainer indoorConditionMasterContainerR03;
        /// <summary>
        /// 照明器具発熱量 (令和03年版)
        /// </summary>
        private RoomLightingMasterContainer roomLightingMasterContainerR03;
        /// <summary>
        /// 照明器具以外の内部発熱条件一時的な保存用変数 (令和03年版)
        /// </summary>
        private RoomOtherInnerHeatMasterContainer roomOtherInnerHeatMasterContainerR03;

        /// <summary>
        /// 人体発熱量
        /// </summary>
        public RoomHumanMasterContainer RoomHumanMasterContainer { get; private set; }

        /// <summary>
        /// ＥＱ機器データ
        /// </summary>
        public Belnedex.EqDataModel.EqData EqData { get; private set; }

        /// <summary>機器メーカー（EqData のもの）</summary>
        public Belnedex.EqDataModel.ApplianceMakerContainer ApplianceMakerContainer => EqData?.MakerContainer;

        /// <summary>機器図形（EqData のもの）</summary>
        public Belnedex.EqDataModel.ApplianceFigureEntityContainer ApplianceFigureEntityContainer => EqData?.FigureEntityContainer;

        /// <summary>
        /// 扌主薢長出機表ユーザ定義
        /// </summary>
        public ApplianceTableCustomContainer ApplianceTableCustomContainer { get; private set; }

        /// <summary>
        /// ＶダクトR値/等価直径マスター
        /// </summary>
        public VDuctResistanceMaster VDuctResistanceMaster { get; set; }

        /// <summary>
        /// 室グループ保存変数 (令和03年版)
        /// </summary>
        public RoomGroupContainer RoomGroupContainerR03 { get; set; }
        /// <summary>
        /// 室グループ保存変数 (令和06年版)
        /// </summary>
        public RoomGroupContainer RoomGroupContainerR06 { get; set; }

        /// <summary>
        /// The constructor and OnDeserializing both go through Initialize, so construction and
        /// deserialization share one setup step. Serializers that honour [OnDeserializing] usually
        /// create the object without running this constructor.
        /// </summary>
        public MasterData()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズをする前に呼ばれます
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// デシリアライズをした直後に呼ばれます
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// Returns the number of progress reports Load makes: the equipment-data loader's own count
        /// plus one for the single "各種マスターデータ" report that Load sends itself. A caller can use it
        /// to size a progress bar before calling Load.
        /// </summary>
        public static int GetLoadProgressCallCount()
        {
            return EqDataModel.EqData.GetLoadProgressCallCount() + 1;
        }

        /// <summary>
        /// マスターデータ読み込み
        /// </summary>
        public static MasterData Load(System.Drawing.Point updateDialogShowScreenInPoint, IProgress<string> progress)
        {
            // A freshly loaded set starts out marked as saved. If loading fails, this object is
            // thrown away and null is returned instead.
            var result = new MasterData()
            {
                IsSaved = true
            };

            string generalDirPath = Root.Current.GeneralMasterDirPath;
            // Switches the current culture to invariant for the whole load. The previous culture
            // is returned here and restored after the try block, on success and on failure alike.
            var culture = Logic.CultureTools.SetCurrentCulture(CultureInfo.InvariantCulture);
            Exception exp = null;
            string eqDataError = null;
            try
            {
                // The Uri constructor throws on a malformed or missing URL string. That exception
                // is caught below, so a bad web setting makes Load return null.
                var eqReleaseUrl = new Uri(Root.WebConfig.EqDataReleaseUrl);
                var eqReleaseInfosUrl = new Uri(Root.WebConfig.EqDataReleaseInfosFileUrl);
                var eqReleaseNoteUrl = new Uri(Root.WebConfig.EqDataReleaseNoteUrl);
                // Equipment data must be loaded before the parallel block, because case 7 passes
                // result.EqData to LoadUserData. The loader reports non-fatal problems through
                // eqDataError rather than by throwing.
                result.EqData = EqDataModel.EqData.Load(SupportEqDataFormatVersion, Root.InstallEqDataDirPath, Root.EqDataDirPath, eqReleaseUrl, eqReleaseInfosUrl, eqReleaseNoteUrl, updateDialogShowScreenInPoint, progress, out eqDataError);

                progress?.Report("各種マスターデータ");

                // Each index 0–9 runs one fixed group of loads, and the groups run in no fixed
                // order. If any group throws, Parallel.For waits for the others to finish and then
                // throws an AggregateException, which the catch below stores in exp.
                Parallel.For(0, 10, (int index) =>
                {
                    switch (index)
                    {
                        case 0:
                            // Cases 0 and 1 mirror each other, one per edition. The two helpers
                            // write straight into result's private fields, and the other two calls
                            // assign them here.
                            LoadOutdoorConditionMasterContainer(result, ModelConstants.StabroNumbers.令和06年版);
                            LoadIndoorConditionMasterContainer(result, ModelConstants.StabroNumbers.令和06年版);
                            result.roomLightingMasterContainerR06 = RoomLightingMasterContainer.LoadData(ModelConstants.StabroNumbers.令和06年版);
                            result.roomOtherInnerHeatMasterContainerR06 = RoomOtherInnerHeatMasterContainer.LoadData(ModelConstants.StabroNumbers.令和06年版);
                            break;

                        case 1:
                            LoadOutdoorConditionMasterContainer(result, ModelConstants.StabroNumbers.令和03年版);
                            LoadIndoorConditionMasterContainer(result, ModelConstants.StabroNumbers.令和03年版);
                            result.roomLightingMasterContainerR03 = RoomLightingMasterContainer.LoadData(ModelConstants.StabroNumbers.令和03年版);
                            result.roomOtherInnerHeatMasterContainerR03 = RoomOtherInnerHeatMasterContainer.LoadData(ModelConstants.StabroNumbers.令和03年版);
                            break;

                        case 2:
                            result.RoomHumanMasterContainer = RoomHumanMasterContainer.LoadData();
                            break;

                        case 3:
                            // 相当外気温度マスター作成
                            Logic.AcCoefficientLogicR06.InitData();
                            break;

                        case 4:
                            // 相当外気温度マスター作成
                            Logic.AcCoefficientLogicR03.InitData();
                            break;

                        case 5:
                            // The container is created first and then filled in place from the
                            // general master directory read before the try block.
                            result.ApplianceTableCustomContainer = new ApplianceTableCustomContainer();
                            result.ApplianceTableCustomContainer.LoadData(generalDirPath);
                            break;

                        case 6:
                            result.VDuctResistanceMaster = VDuctResistanceMaster.LoadData(VDuctResistanceMaster.GetFilePath(generalDirPath));
                            break;

                        case 7:
                            // Converts the user data held in the equipment data loaded above.
                            // Conversion errors are shown and swallowed inside LoadUserData, so
                            // they never fail Load.
                            LoadUserData(result.EqData);
                            break;

                        case 8:
                            result.RoomGroupContainerR06 = RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(generalDirPath, ModelConstants.StabroNumbers.令和06年版));
                            break;

                        case 9:
                            result.RoomGroupContainerR03 = RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(generalDirPath, ModelConstants.StabroNumbers.令和03年版));
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                exp = ex;
            }

            // Restores the culture saved before loading. It runs unconditionally because the catch
            // block swallows every exception.
            Logic.CultureTools.SetCurrentCulture(culture);

            // A thrown exception takes priority over an equipment-data error. For example, if
            // eqDataError is set and nothing threw, only a warning is shown and result is still
            // returned. If something threw, eqDataError is ignored, an error is shown and null is
            // returned.
            if(exp == null && !String.IsNullOrEmpty(eqDataError))
            {
                Logic.ExceptionLogic.Show(new Exception("機器データが読み込めませんでした。", new Exception(eqDataError)), MessageBoxImage.Exclamation);
            }
            else if (exp != null)
            {
                // Callers must expect null from Load when any step threw.
                result = null;
                Logic.ExceptionLogic.Show(new Exception("マスターデータが読み込めませんでした。", exp), MessageBoxImage.Error);
            }
            
            return result;
        }

        /// <summary>
        /// 外気条件マスター読込
        /// </summary>
        /// <param name="master">マスターデータ</param>
        /// <param name="stabroNumber">版</param>
        public static void LoadOutdoorConditionMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            // Reads Root.Current.GeneralMasterDirPath at call time. An edition not listed here
            // leaves master unchanged.
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    master.outdoorConditionMasterContainerR03 = OutdoorConditionMasterContainer.LoadData(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和03年版);
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    master.outdoorConditionMasterContainerR06 = OutdoorConditionMasterContainer.LoadData(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和06年版);
                    break;
            }
        }

        /// <summary>
        /// 内部発熱条件マスター読込
        /// </summary>
        /// <param name="master">マスターデータ</param>
        /// <param name="stabroNumber">版</param>
        public static void LoadIndoorConditionMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            // Same pattern as the outdoor loader, filling the edition's indoor-condition field.
            // Unlisted editions are ignored.
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    master.indoorConditionMasterContainerR03 = IndoorConditionMasterContainer.LoadData(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和03年版);
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    master.indoorConditionMasterContainerR06 = IndoorConditionMasterContainer.LoadData(Root.Current.GeneralMasterDirPath, ModelConstants.StabroNumbers.令和06年版);
                    break;
            }
        }
        /// <summary>
        /// For an edition not listed, returns null rather than falling back. The lighting,
        /// other-heat and room-group getters fall back to the 令和06年版 data instead. A null master
        /// throws NullReferenceException in every getter.
        /// </summary>
        public static OutdoorConditionMasterContainer GetOutdoorConditionMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    return master.outdoorConditionMasterContainerR03;
                case ModelConstants.StabroNumbers.令和06年版:
                    return master.outdoorConditionMasterContainerR06;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns the field filled by LoadIndoorConditionMasterContainer. It is null until that
        /// method has run for the edition, or if it was never loaded.
        /// </summary>
        public static IndoorConditionMasterContainer GetIndoorConditionMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    return master.indoorConditionMasterContainerR03;
                case ModelConstants.StabroNumbers.令和06年版:
                    return master.indoorConditionMasterContainerR06;
                default:
                    return null;
            }
        }
        /// <summary>
        /// An unlisted edition falls back to the 令和06年版 lighting data.
        /// </summary>
        public static RoomLightingMasterContainer GetRoomLightingMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    return master.roomLightingMasterContainerR03;
                case ModelConstants.StabroNumbers.令和06年版:
                    return master.roomLightingMasterContainerR06;
                default:
                    return master.roomLightingMasterContainerR06;
            }
        }
        /// <summary>
        /// An unlisted edition falls back to the 令和06年版 other-heat data.
        /// </summary>
        public static RoomOtherInnerHeatMasterContainer GetRoomOtherInnerHeatMasterContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    return master.roomOtherInnerHeatMasterContainerR03;
                case ModelConstants.StabroNumbers.令和06年版:
                    return master.roomOtherInnerHeatMasterContainerR06;
                default:
                    return master.roomOtherInnerHeatMasterContainerR06;
            }
        }
        /// <summary>
        /// Room groups are public settable properties, so this returns whatever is currently
        /// assigned, including replacements made after Load. An unlisted edition falls back to
        /// 令和06年版.
        /// </summary>
        public static RoomGroupContainer GetRoomGroupContainer(MasterData master, ModelConstants.StabroNumbers stabroNumber)
        {
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    return master.RoomGroupContainerR03;
                case ModelConstants.StabroNumbers.令和06年版:
                    return master.RoomGroupContainerR06;
                default:
                    return master.RoomGroupContainerR06;
            }
        }

        /// <summary>
        /// ユーザーマスターの古いバージョンを最新のバージョンに変換する
        /// </summary>
        /// <param name="eqData">ＥＱ機器データ</param>
        public static void LoadUserData(EqDataModel.EqData eqData)
        {
            // Any conversion failure is turned into a warning holding only the original message;
            // the inner exception is not attached. Control then returns normally, so the parallel
            // load in Load carries on.
            try
            {
                // 最新バージョンに変換
                Logic.UserMasterVersionUp.Convert(eqData);
            }
            catch (Exception ex)
            {
                string message = "ユーザーデータの最新バージョン変換に失敗しました。\n(" + ex.Message + ")";
                var exp = new Exception(message);
                Logic.ExceptionLogic.Show(exp, MessageBoxImage.Warning);
            }
        }
    }
}
