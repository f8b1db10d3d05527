/*
 * Holds the contents of a case file: the root entity with its floor, room, ventilation,
 * air-conditioning and appliance containers. Properties, BuildingInfo and ApplianceTableCustom
 * route every assignment through DoRecordServer so changes can be undone, and the server's change
 * event is re-raised as DoRecordChanged. Construction and deserialization both run Initialize,
 * which reads AppConfig.Current and MasterData.Current, so both must be set first; OnDeserialized
 * then repairs duplicate room rows and merges table columns with the defaults. Update clears
 * caches and recalculates containers in a fixed order, and SaveFileEx saves with unused selection
 * infos pruned from a temporary copy.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 案件ファイルの内容データを保持するクラス
    /// </summary>
    [DataContract()]
    public class Project : RootEntity<
        InformationEntity,
        BuildingInfo,
        Floor, DoRecordUidList<Floor>, FloorContainer,
        Room, DoRecordUidList<Room>, RoomContainer,
        GlassEntity, EntityCollection<GlassEntity>, EntityContainer<EntityCollection<GlassEntity>, GlassEntity>,
        WallMaterialEntity, EntityCollection<WallMaterialEntity>, EntityContainer<EntityCollection<WallMaterialEntity>, WallMaterialEntity>,
        GlassRoofEntity, EntityCollection<GlassRoofEntity>, EntityContainer<EntityCollection<GlassRoofEntity>, GlassRoofEntity>,
        WallEntity, EntityCollection<WallEntity>, EntityContainer<EntityCollection<WallEntity>, WallEntity>,
        WallStructureEntity, EntityCollection<WallStructureEntity>, EntityContainer<EntityCollection<WallStructureEntity>, WallStructureEntity>
        >, IDisposable
    {
        /// <summary>DoRecordServerの保持最大回数</summary>
        const int MaxDoRecordServerCapacity = 50;

        /// <summary>Dispose済みか否か</summary>
        private bool isDisposed;

        /// <summary>現在のプロジェクト情報</summary>
        public static Project Current { get; set; } = null;

        /// <summary>現在のプロジェクト情報が有効かどうか</summary>
        public static bool IsCurrent { get { return (Current != null); } }

        /// <summary>新規作成されたか、一度でも上書き保存していないか否かを取得、設定する</summary>
        public bool IsNew { get; set; } = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Project()
        {
            // Construction and OnDeserializing share Initialize, so new and loaded projects start
            // from identical containers and defaults.
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">ストリーミング コンテキスト。デシリアライズ時に必要なので付けています。</param>
        private void Initialize(StreamingContext context)
        {
            // DoRecordServer must be created before any of the recorded setters below run, because
            // Properties, BuildingInfo and ApplianceTableCustom pass their values to it rather
            // than assigning their fields; its Capacity is set to MaxDoRecordServerCapacity (50).
            DoRecordServer = new DoRecordServer() { Capacity = MaxDoRecordServerCapacity };
            // The handler forwards server changes as this project's DoRecordChanged event; Dispose
            // detaches it again.
            DoRecordServer.RecordChanged += new EventHandler(doRecordServer_RecordChanged);
            ViewCache = new ProjectViewCache();

            Information = new InformationEntity();
            Properties = new ProjectProperties();
            BuildingInfo = new BuildingInfo();
            FloorContainer = new FloorContainer();
            RoomGroupContainer = new RoomGroupContainer();
            RoomContainer = new RoomContainer();
            AcContainer = new AcContainer();
            VContainer = new VContainer();
            VAirflowContainer = new VAirflowContainer();
            ApplianceContainer = new ApplianceContainer();
            // Picks the table customization last applied according to AppConfig, falling back to
            // the built-in default.
            ApplianceTableCustom = CreateDefaultApplianceTableCustom();
            ErrorInfoContainer = new ErrorInfoContainer();

            // Takes the current value of the static counter; GetDefaultNewFilePath uses it for
            // names such as "案件1".
            this.NewFileNumber = NextNewFileNumber;
            this.IsSaved = true;

            // These calls bind to the bool and string overloads of AppConfig.GetValue, so
            // AppConfig.Current must be set; when loading a file, stored Properties replace these
            // defaults, which survive only if the file has no Properties member.
            Properties.IsOutdoorAirLoadCoolingAnotherTime = AppConfig.Current.GetValue("IsOutdoorAirLoadCoolingAnotherTime", true);
            Properties.VAppTableRemarkLeft = AppConfig.Current.GetValue("VAppTableRemarkLeft", "");
            Properties.VAppTableRemarkCenter = AppConfig.Current.GetValue("VAppTableRemarkCenter", "");
            Properties.VAppTableRemarkRight = AppConfig.Current.GetValue("VAppTableRemarkRight", "");
            Properties.AcAppTableRemarkLeft = AppConfig.Current.GetValue("AcAppTableRemarkLeft", "");
            Properties.AcAppTableRemarkCenter = AppConfig.Current.GetValue("AcAppTableRemarkCenter", "");
            Properties.AcAppTableRemarkRight = AppConfig.Current.GetValue("AcAppTableRemarkRight", "");
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // The data contract serializers skip constructors, so Initialize runs here to create
            // DoRecordServer and the containers before stored members are assigned through their
            // setters.
            Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            //Rev1.6対応
            if (this.RoomContainer?.Items != null)
            {
                // The repair below runs only when at least two rooms share a Row value.
                bool isGroupError = this.RoomContainer.Items.GroupBy(x => x.Row).Any(g => g.Count() >= 2);
                if (isGroupError)
                {
                    bool isRowLimitOver = false;
                    // OrderBy is lazy and buffers its keys when enumerated, so the first loop
                    // keeps the original order while it changes Row values, and the second loop
                    // re-sorts by the rows the first loop left.
                    var orderedRooms = this.RoomContainer.Items.OrderBy(x => x.Row);
                    int previousRow = -1;
                    int offset = 0;
                    // Highest allowed row index for the current edition, one less than its maximum
                    // room count.
                    int rowLimit = EditionManager.GetMaxRoomCount(Root.EditionMode) - 1;
                    foreach (var room in orderedRooms)
                    {
                        if (offset > 0)
                        {//前回補正した
                            // offset counts how many rows earlier rooms were pushed down; each
                            // later room is moved by the same amount, and the pass stops once a
                            // move would pass rowLimit.
                            if (room.Row + offset > rowLimit)
                            {//rowLimit以上の部屋があるのでなにもしない
                                isRowLimitOver = true;
                                break;
                            }
                            room.Row += offset;
                        }

                        // A room whose row is not greater than the previous room's is pushed one
                        // row past it. Example: rows 0,1,1,2 become 0,1,2,3, with the last room
                        // moved by offset 1.
                        if (previousRow >= 0 && room.Row <= previousRow)
                        {//以前の部屋と同じ行になる
                            room.Row++;
                            offset++;
                        }
                        previousRow = room.Row;
                    }
                    if (isRowLimitOver)
                    {//オーバーしたので、行番号を振り直す
                        // Fallback when rows would overflow: every room is renumbered 0, 1, 2, ...
                        // in current row order, discarding any gaps.
                        int row = 0;
                        foreach (var room in orderedRooms)
                        {
                            room.Row = row;
                            row++;
                        }
                    }
                }
            }

            // After loading, a missing or default table customization is replaced by a DeepClone
            // of the built-in default, while a customized one keeps its columns and has
            // UpdateDefault applied from the default AcColumnContainer and VColumnContainer.
            var table = ApplianceTableCustomContainer.DefaultCustom;
            if (this.ApplianceTableCustom == null || this.ApplianceTableCustom.IsDefault)
            {
                this.ApplianceTableCustom = table.DeepClone<ApplianceTableCustom>();
            }
            else
            {
                this.ApplianceTableCustom.AcColumnContainer.UpdateDefault(table.AcColumnContainer);
                this.ApplianceTableCustom.VColumnContainer.UpdateDefault(table.VColumnContainer);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                // IsDisposing is true while this body runs and false again once it completes.
                this.IsDisposing = true;

                // With disposing false, as from the finalizer, only the flags change and no other
                // objects are touched.
                if (disposing)
                {
                    if (this.DoRecordServer != null)
                    {
                        // Detaching the handler keeps the server from raising DoRecordChanged on a
                        // disposed project.
                        DoRecordServer.RecordChanged -= new EventHandler(doRecordServer_RecordChanged);
                        this.DoRecordServer = null;
                    }
                    if (ViewCache != null)
                    {
                        // ViewCache is the only member disposed; the others are released by
                        // setting them to null.
                        ViewCache.Dispose();
                        ViewCache = null;
                    }

                    this.Information = null;
                    this.Properties = null;
                    this.BuildingInfo = null;
                    this.FloorContainer = null;
                    this.RoomContainer = null;
                    this.AcContainer = null;
                    this.VContainer = null;
                    this.VAirflowContainer = null;
                    this.ApplianceContainer = null;
                    this.ErrorInfoContainer = null;
                }

                // isDisposed makes further Dispose calls no-ops.
                this.isDisposed = true;
                this.IsDisposing = false;
            }
        }

        ~Project()
        {
            // このコードを変更しないでください。クリーンアップ コードを Dispose(bool disposing) メソッドに配置します
            Dispose(false);
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを Dispose(bool disposing) メソッドに配置します
            Dispose(true);
            // The full Dispose has already run, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>Dispose処理中か否か</summary>
        public bool IsDisposing { get; private set; }

        /// <summary>元に戻す、やり直しに関する情報を保持するサーバ</summary>
        public DoRecordServer DoRecordServer { get; private set; }

        /// <summary>Ver1.0専用</summary>
        [Obsolete("Ver1.0専用")]
        [DataMember()]
        public ProjectViewState ViewState { get; private set; }

        /// <summary>ビューのキャッシュ</summary>
        public ProjectViewCache ViewCache { get; private set; }

        #region 案件ファイルに保存するプロパティ

        /// <summary>
        /// 建物情報を取得、設定する
        /// </summary>
        [DataMember()]
        public override BuildingInfo BuildingInfo
        {
            get { return base.BuildingInfo; }
            set
            {
                // The setter does not assign directly: it hands the new value, the current value
                // and one assignment action, passed in both action slots, to DoRecordServer, so
                // base.BuildingInfo changes only when the server runs that action.
                Action<BuildingInfo> action = (obj) => { base.BuildingInfo = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<BuildingInfo>(
                    value,
                    base.BuildingInfo,
                    action,
                    action));
            }
        }

        private ProjectProperties properties;
        /// <summary>
        /// プロジェクト固有の設定を取得、設定する
        /// </summary>
        [DataMember()]
        public ProjectProperties Properties
        {
            get { return this.properties; }
            set
            {
                // Same recorded-setter pattern as BuildingInfo, writing the properties field.
                Action<ProjectProperties> action = (obj) => { this.properties = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ProjectProperties>(
                    value,
                    this.properties,
                    action,
                    action));
            }
        }

        /// <summary>
        /// 室群情報を取得、設定する
        /// </summary>
        [DataMember()]
        public RoomGroupContainer RoomGroupContainer { get; private set; }

        /// <summary>
        /// 室使用機器を取得、設定する
        /// </summary>
        [DataMember()]
        public ApplianceContainer ApplianceContainer { get; private set; }

        /// <summary>
        /// 空調設計を取得、設定する
        /// </summary>
        [DataMember()]
        public AcContainer AcContainer { get; private set; }

        /// <summary>
        /// 換気設計を取得、設定する
        /// </summary>
        [DataMember()]
        public VContainer VContainer { get; private set; }

        /// <summary>
        /// 指定部屋Uidに該当する系統列挙を部屋順で取得
        /// </summary>
        public IEnumerable<VSystem> GetVSystems(Guid roomUid)
        {
            return VContainer.GetVSystems(this, roomUid);
        }

        /// <summary>
        /// 換気風量表を取得、設定する
        /// </summary>
        [DataMember()]
        public VAirflowContainer VAirflowContainer { get; private set; }

        private ApplianceTableCustom applianceTableCustom;
        /// <summary>
        /// 出力表カスタマイズ情報を取得、設定する
        /// </summary>
        [DataMember()]
        public ApplianceTableCustom ApplianceTableCustom
        {
            get { return this.applianceTableCustom; }
            set
            {
                // Same recorded pattern; the initial value set in Initialize and replacements from
                // OnDeserialized also go through it.
                Action<ApplianceTableCustom> action = (obj) => { this.applianceTableCustom = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ApplianceTableCustom>(
                    value,
                    this.applianceTableCustom,
                    action,
                    action));
            }
        }

        private ApplianceTableCustom CreateDefaultApplianceTableCustom()
        {
            ApplianceTableCustom defaultValue = ApplianceTableCustomContainer.DefaultCustom;
            // The last applied customization Uid is kept in AppConfig as text, defaulting to the
            // built-in default's Uid; new Guid throws FormatException if the stored text is not a
            // Guid.
            Guid uid = new Guid(AppConfig.Current.GetValue("AppTableCustomLatestApplyUid", defaultValue.Uid.ToString()));
            // When TryItem yields null, the built-in default is used.
            ApplianceTableCustom custom = MasterData.Current.ApplianceTableCustomContainer.Items.TryItem(uid);
            if (custom == null)
            {
                custom = defaultValue;
            }
            // Returns DeepClone of the choice rather than the master or default instance itself.
            return custom.DeepClone<ApplianceTableCustom>();
        }

        /// <summary>
        /// エラーの保持場所を取得、設定する
        /// </summary>
        public ErrorInfoContainer ErrorInfoContainer { get; private set; }

        #endregion

        #region プロジェクト情報

        /// <summary>
        /// プロジェクト情報のデータIDを取得する。
        /// </summary>
        public static readonly string DataID = "Belnedex.Seacd";

        //Ver0.9対応
        /// <summary>
        /// バージョン 0.9.0.0
        /// </summary>
        public static readonly Version Version0_9_0_0 = new Version(0, 9, 0, 0);

        //Ver1.0対応
        /// <summary>
        /// バージョン 1.0.0.0
        /// </summary>
        public static readonly Version Version1_0_0_0 = new Version(1, 0, 0, 0);

        /// <summary>
        /// バージョン 1.0.1.0
        /// </summary>
        public static readonly Version Version1_0_1_0 = new Version(1, 0, 1, 0);

        /// <summary>
        /// バージョン 1.0.2.0
        /// </summary>
        public static readonly Version Version1_0_2_0 = new Version(1, 0, 2, 0);

        /// <summary>
        /// バージョン 1.0.3.0
        /// </summary>
        public static readonly Version Version1_0_3_0 = new Version(1, 0, 3, 0);

        /// <summary>
        /// バージョン 1.0.4.0
        /// </summary>
        public static readonly Version Version1_0_4_0 = new Version(1, 0, 4, 0);

        /// <summary>
        /// バージョン 1.0.5.0
        /// </summary>
        public static readonly Version Version1_0_5_0 = new Version(1, 0, 5, 0);

        /// <summary>
        /// バージョン 1.0.6.0
        /// </summary>
        public static readonly Version Version1_0_6_0 = new Version(1, 0, 6, 0);

        /// <summary>
        /// バージョン 1.0.7.0
        /// </summary>
        public static readonly Version Version1_0_7_0 = new Version(1, 0, 7, 0);

        /// <summary>
        /// バージョン 1.0.8.0
        /// </summary>
        public static readonly Version Version1_0_8_0 = new Version(1, 0, 8, 0);

        /// <summary>
        /// バージョン 1.0.9.0
        /// </summary>
        public static readonly Version Version1_0_9_0 = new Version(1, 0, 9, 0);

        /// <summary>
        /// バージョン 1.0.10.0
        /// </summary>
        public static readonly Version Version1_0_10_0 = new Version(1, 0, 10, 0);

        /// <summary>
        /// バージョン 1.0.11.0
        /// </summary>
        public static readonly Version Version1_0_11_0 = new Version(1, 0, 11, 0);

        /// <summary>
        /// バージョン 1.0.12.0
        /// </summary>
        public static readonly Version Version1_0_12_0 = new Version(1, 0, 12, 0);

        /// <summary>
        /// バージョン 1.0.13.0
        /// </summary>
        public static readonly Version Version1_0_13_0 = new Version(1, 0, 13, 0);

        /// <summary>
        /// バージョン 1.0.14.0
        /// </summary>
        public static readonly Version Version1_0_14_0 = new Version(1, 0, 14, 0);

        //Ver2.0対応
        /// <summary>
        /// バージョン 2.0.0.0
        /// </summary>
        public static readonly Version Version2_0_0_0 = new Version(2, 0, 0, 0);
        /// <summary>
        /// バージョン 2.0.1.0
        /// </summary>
        public static readonly Version Version2_0_1_0 = new Version(2, 0, 1, 0);
        /// <summary>
        /// バージョン 2.0.2.0
        /// </summary>
        public static readonly Version Version2_0_2_0 = new Version(2, 0, 2, 0);
        /// <summary>
        /// バージョン 2.0.3.0
        /// </summary>
        public static readonly Version Version2_0_3_0 = new Version(2, 0, 3, 0);
        /// <summary>
        /// バージョン 2.0.4.0
        /// </summary>
        public static readonly Version Version2_0_4_0 = new Version(2, 0, 4, 0);
        /// <summary>
        /// バージョン 2.0.5.0
        /// </summary>
        public static readonly Version Version2_0_5_0 = new Version(2, 0, 5, 0);
        /// <summary>
        /// バージョン 2.0.6.0
        /// </summary>
        public static readonly Version Version2_0_6_0 = new Version(2, 0, 6, 0);
        /// <summary>
        /// バージョン 2.0.7.0
        /// </summary>
        public static readonly Version Version2_0_7_0 = new Version(2, 0, 7, 0);
        /// <summary>
        /// バージョン 2.0.500.0
        /// </summary>
        public static readonly Version Version2_0_500_0 = new Version(2, 0, 500, 0);
        /// <summary>
        /// バージョン 2.0.530.0
        /// </summary>
        public static readonly Version Version2_0_530_0 = new Version(2, 0, 530, 0);
        /// <summary>
        /// バージョン 2.0.541.0
        /// </summary>
        public static readonly Version Version2_0_541_0 = new Version(2, 0, 541, 0);
        /// <summary>
        /// バージョン 2.0.550.0
        /// </summary>
        public static readonly Version Version2_0_550_0 = new Version(2, 0, 550, 0);
        /// <summary>
        /// バージョン 2.0.560.0
        /// </summary>
        public static readonly Version Version2_0_560_0 = new Version(2, 0, 560, 0);
        /// <summary>
        /// バージョン 2.0.570.0
        /// </summary>
        public static readonly Version Version2_0_570_0 = new Version(2, 0, 570, 0);

        /// <summary>
        /// ファイル出力バージョンを取得する
        /// </summary>
        public static readonly Version WriteVersion = Version2_0_570_0;

        /// <summary>
        /// 案件ファイルのダイアログ用フィルタ名を取得する
        /// </summary>
        public static readonly string FileDlgFilterName = "SeACD 2";

        /// <summary>
        /// 案件ファイルの拡張子名を取得する
        /// </summary>
        public static readonly string ExtensionName = ".isscd2";

        /// <summary>
        /// 追加マスタファイルの拡張子名を取得する
        /// </summary>
        public static readonly string ExtensionMasterName = ".isscdmaster";

        #endregion

        #region ファイル情報

        /// <summary>
        /// 新規作成ファイル名のプリフィックスを取得する
        /// </summary>
        public static readonly string NewFilePrefixName = "案件";

        /// <summary>
        /// 次回に割り当てる新規作成ファイルの番号
        /// </summary>
        public static int NextNewFileNumber = 1;

        /// <summary>編集中のファイル名を取得、設定する</summary>
        public string FilePath { get; set; }

        /// <summary>別名保存時のファイルパスを取得、設定する</summary>
        public string BloopModeSaveAsFilePath { get; set; }

        /// <summary>編集中のファイルの新規作成用ファイル名の番号を取得、設定する</summary>
        public int NewFileNumber { get; set; }

        /// <summary>編集中のファイルが上書き保存済みか否かを取得、設定する</summary>
        public bool IsSaved { get; set; }

        /// <summary>編集中のファイル名のタイトルを取得する</summary>
        public string FileTitle
        {
            get
            {
                string fileTitle = this.FilePath;
                // Without a path, CombineFilePath(null) supplies one; for a new project that is
                // the default new-file path, e.g. "案件3" for an unnamed project with NewFileNumber
                // 3, or the sanitized subject when one is set.
                if (string.IsNullOrEmpty(fileTitle)) fileTitle = this.CombineFilePath(null);
                fileTitle = Path.GetFileName(fileTitle);
                return fileTitle;
            }
        }

        /// <summary>
        /// 読み取り専用か否かを取得する
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // No path means not read-only; with a path, read-only is assumed until the file
                // opens for read/write access.
                bool isReadOnly = false;
                if (!string.IsNullOrEmpty(this.FilePath))
                {
                    isReadOnly = true;
                    try
                    {
                        // Any failure to open counts as read-only, including a missing file, a
                        // read-only attribute or a file held exclusively by another process;
                        // FileShare.ReadWrite lets the probe succeed while others share the file.
                        FileStream stream = File.Open(this.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                        stream.Close();
                        isReadOnly = false;
                    }
                    catch
                    {
                    }
                }
                return isReadOnly;
            }
        }

        /// <summary>
        /// ファイル名のサフィックスと拡張子の有無を指定したファイルパスを取得する
        /// </summary>
        /// <param name="fileNameSuffix">サフィックスを設定する</param>
        /// <param name="isExtensionWithout">拡張子無を指定する場合は、trueを設定する</param>
        /// <returns>カレントのファイルパスに対するファイル名のサフィックスと拡張子の有無を指定したファイルパス</returns>
        public string CombineFilePath(string fileNameSuffix, bool isExtensionWithout = true)
        {
            string filePath = "";
            // New projects and data-link mode ignore FilePath and base the name on
            // GetDefaultNewFilePath.
            if (this.IsNew || Root.Current.StartParam.IsDataLinkMode)
            {
                filePath = GetDefaultNewFilePath(this);
            }
            else
            {
                filePath = this.FilePath;
            }
            // A null suffix returns the base path unchanged, with its extension if it has one.
            if (fileNameSuffix != null)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath) + fileNameSuffix;
                // By default the extension is dropped: FilePath "D:\work\plan.isscd2" with suffix
                // "_out" gives "D:\work\plan_out", or "D:\work\plan_out.isscd2" when
                // isExtensionWithout is false.
                if (!isExtensionWithout) fileName += Path.GetExtension(filePath);
                string dirPath = Path.GetDirectoryName(filePath);
                // Path.GetDirectoryName returns null for a root path, so the application's file
                // access folder is used instead.
                if (dirPath == null) dirPath = Root.GetFileAccessDirPath();
                filePath = Path.Combine(dirPath, fileName);
            }
            return filePath;
        }

        /// <summary>
        /// 新規作成の時に登録する初期のファイル名を取得する
        /// </summary>
        /// <param name="project">登録する案件情報を設定する</param>
        /// <returns>新規作成の時に登録する初期のファイル名を返す</returns>
        public static string GetDefaultNewFilePath(Project project)
        {
            string fileName = null;

            //物件名で作成を試みる
            if (!string.IsNullOrWhiteSpace(project.BuildingInfo.Subject))
            {
                // A subject that is not blank becomes the file name after
                // TextTools.GetValidateFileName.
                fileName = Belnedex.Utilities.TextTools.GetValidateFileName(project.BuildingInfo.Subject);
            }
            //新規作成案件名で作成する
            else
            {
                // Otherwise the prefix plus NewFileNumber is used, e.g. "案件2" for number 2.
                fileName = NewFilePrefixName + project.NewFileNumber.ToString();
            }

            // No extension is added; the name is placed in Root.GetFileAccessDirPath().
            string filePath = Path.Combine(Root.GetFileAccessDirPath(), fileName);

            return filePath;
        }

        #endregion

        #region ファイル操作

        /// <summary>
        /// 強制的に再計算し、キャッシュ情報を削除する
        /// </summary>
        public void Update()
        {
            // Runs ClearCache first, then recalculates in a fixed sequence of spec, ventilation,
            // room load and air-conditioning, each call receiving this project so it can read
            // containers refreshed by earlier calls.
            this.ClearCache();

            //スペック表を再計算する
            RoomContainer.CalculationSpec(this);

            //換気設計を再計算する
            VContainer.Calculation(this);
            VAirflowContainer.Calculation(this);
            ApplianceContainer.VCalculation(this);

            //室負荷を再計算する
            RoomContainer.CalculationLoad(this);

            //空調設計を再計算する
            AcContainer.Calculation(this);
            ApplianceContainer.AcCalculation(this);
            AcContainer.AcCalculation(this);


            //機器番号変更用情報はクリアする
            this.ApplianceContainer.PrevAppInfos.Clear();

            //保存してない
            this.IsSaved = false;
        }

        /// <summary>
        /// キャッシュ情報を削除する
        /// </summary>
        public void ClearCache()
        {
            this.FloorContainer.ClearCache();

            //スペック表
            this.RoomContainer.ClearCache();

            //換気設計、換気風量表
            this.VContainer.ClearCache();
            this.VAirflowContainer.ClearCache();

            //空調設計
            this.AcContainer.ClearCache();

            //出力表
            this.ApplianceContainer.ClearCache();

            //エラー情報
            this.ErrorInfoContainer.ClearCache();

            // ViewCache.ClearCache takes the project, unlike the container caches above.
            ViewCache.ClearCache(this);
        }

        /// <summary>
        /// 未使用(計算で保持されているだけで計算にしか使われないもの)の情報を削除する
        /// 　使われていないものは保存する案件ファイルから削除し、案件ファイルのサイズを小さくするだけを目的に作成した
        /// </summary>
        private void RemoveUnusedSelectionInfos()
        {
            //使われているものだけリストに入れる
            HashSet<Guid> list = new HashSet<Guid>();
            // Collects every selection info Uid still referenced by an appliance info or by an
            // air-conditioning system's outdoor selection; the HashSet drops duplicates.
            foreach (Guid uid in ApplianceContainer.AppInfos.Select(appInfo => appInfo.SelectionInfoUid))
            {
                list.Add(uid);
            }
            foreach (Guid uid in AcContainer.Systems.Select(system => system.OutdoorSelectionInfoUid))
            {
                list.Add(uid);
            }

            // Iterates backwards so RemoveAt does not shift entries not yet checked; removing
            // index 3 of 5 leaves indices 0 to 2 in place for the next steps.
            for (int i = ApplianceContainer.SelectionInfos.Count - 1; i >= 0; i--)
            {
                var uid = ApplianceContainer.SelectionInfos[i].Uid;
                if (!list.Contains(uid))
                {
                    ApplianceContainer.SelectionInfos.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 使われていない情報を削除して、ファイルを保存する
        /// </summary>
        /// <param name="filePath">対象のファイルパスを設定する</param>
        public void SaveFileEx(string filePath)
        {
            Exception exception = null;
            // Keeps the live list so it can be put back after saving; pruning is done on a copy.
            DoRecordUidList<ApplianceSelectionInfo> originalApplianceSelectionInfos = this.ApplianceContainer.SelectionInfos;

            // Recording is paused while the list is swapped and pruned, and resumed whether or not
            // that step fails.
            DoRecordServer.PauseRecord();
            try
            {
                // The copy holds the same items, so removing entries from it leaves the original
                // list's contents intact.
                DoRecordUidList<ApplianceSelectionInfo> applianceSelectionInfos = new DoRecordUidList<ApplianceSelectionInfo>();
                applianceSelectionInfos.AddRange(this.ApplianceContainer.SelectionInfos);
                this.ApplianceContainer.SelectionInfos = applianceSelectionInfos;

                RemoveUnusedSelectionInfos();
            }
            catch
            {
                // If copying or pruning throws, the original list is put back and the file is
                // saved unpruned.
                this.ApplianceContainer.SelectionInfos = originalApplianceSelectionInfos;
            }
            DoRecordServer.ResumeRecord();

            try
            {
                // IsSaved becomes true only if base.SaveFile returns without throwing.
                base.SaveFile(filePath);
                this.IsSaved = true;
            }
            catch (Exception e)
            {
                exception = e;
            }
            // The original list is restored whether or not the save failed, and a save exception
            // is thrown only after that.
            this.ApplianceContainer.SelectionInfos = originalApplianceSelectionInfos;
            if (exception != null) throw exception;
        }

        #endregion

        /// <summary>
        /// DoRecordServerに記録された処理が行われた、または解除された時に発生するイベント
        /// </summary>
        public event EventHandler DoRecordChanged;

        /// <summary>
        /// DoRecordServerに記録された処理が行われた、または解除された時に発生するイベントから呼ばれる。
        /// </summary>
        /// <param name="e">引数</param>
        protected void OnDoRecordChanged(EventArgs e)
        {
            // Does nothing when no handler is attached.
            if (DoRecordChanged != null) DoRecordChanged(this, e);
        }

        private void doRecordServer_RecordChanged(Object sender, EventArgs e)
        {
            // Forwards DoRecordServer's RecordChanged with this project, not the server, as the
            // sender.
            OnDoRecordChanged(e);
        }

        #region スタティックメソッド

        /// <summary>
        /// 案件の新規作成
        /// </summary>
        /// <param name="root">案件を作成するApplicationRootインスタンスを設定する</param>
        /// <param name="masterData">使用するマスタ情報を設定する</param>
        /// <returns>案件情報を返す</returns>
        public static Project CreateProject(Root root, MasterData masterData)
        {
            // new Project() runs Initialize, so AppConfig.Current and MasterData.Current must be
            // set before calling.
            Project project = new Project();
            // Stamps Information with DataID and WriteVersion (Version2_0_570_0).
            project.Information.DataID = Project.DataID;
            project.Information.FormatVersion = Project.WriteVersion;

            //換気ダクト抵抗マスタファイルがあれば、それをデフォルトに読み込む
            string masterFilePath = VDuctResistanceMaster.GetFilePath(root.GeneralMasterDirPath);
            VDuctResistanceMaster master = VDuctResistanceMaster.LoadData(masterFilePath);
            // When LoadData returns null, the master data and the project's duct resistance define
            // stay as they are.
            if (master != null)
            {
                // A found master replaces masterData.VDuctResistanceMaster, and its Define, when
                // present, is cloned into this project's VContainer.
                masterData.VDuctResistanceMaster = master;

                var define = master.Define;
                if (define != null) project.VContainer.DuctResistanceDefine = define.DeepClone<VDuctResistanceDefine>();
            }

            return project;
        }

        #endregion

        /// <summary>
        /// Undo記録処理を一時停止する
        /// </summary>
        public static void PauseRecord()
        {
            // Both static helpers do nothing when there is no current project.
            if (Project.Current?.DoRecordServer != null)
            {
                Project.Current.DoRecordServer.PauseRecord();
            }
        }

        /// <summary>
        /// Undo記録処理を再開する
        /// </summary>
        public static void ResumeRecord()
        {
            if (Project.Current?.DoRecordServer != null)
            {
                Project.Current.DoRecordServer.ResumeRecord();
            }
        }
    }
}
