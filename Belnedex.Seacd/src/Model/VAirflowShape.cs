/*
 * Defines the model objects of an airflow diagram: a tag that links a drawn shape to its model
 * entity, junctions where ducts attach to a node, and nodes that stand for rooms, appliances,
 * vents, outdoor intakes or text. Every persisted property setter builds a DoRecordValue from the
 * new value, the current field value and a lambda that writes the field, then hands it to
 * DoRecordServer.SetNewValue instead of assigning the field itself. Nodes find their room, system
 * and vent by looking up nullable Uids in the containers passed in. Static helpers map node types
 * to appliance categories and VSystem appliance types, and generate or reassign appliance numbers
 * that stay unique among a container's appliance nodes.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 作図オブジェクトのShapeTag
    /// </summary>
    public class VAirflowShapeTag
    {
        public VAirflowShapeTag(IEntityUid modelObject)
        {
            ModelObject = modelObject;
        }

        /// <summary>
        /// The entity that a drawn shape stands for, so a shape can be traced back to its junction
        /// or node.
        /// </summary>
        public IEntityUid ModelObject { get; set; }
    }

    /// <summary>
    /// ダクト結合点
    /// </summary>
    [DataContract]
    public class VAirflowJunction : IEntityUid
    {
        /// <summary>
        /// Runs the same Initialize used by OnDeserializing, so a constructed instance and a
        /// deserialized one go through one setup path. A data-contract serializer does not run
        /// constructors, so that hook is the only setup a deserialized object gets.
        /// </summary>
        public VAirflowJunction()
        {
            this.Initialize(new StreamingContext());
        }


        #region 永続化バージョンとは互換性のないプロパティ

        private void Initialize(StreamingContext context)
        {
        }

        #region シリアライズ/デシリアライズ

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion //シリアライズ/デシリアライズ

        #endregion //永続化バージョンとは互換性のないプロパティ
        /// <summary>
        /// The field changes only when DoRecordServer invokes acceptAction. The same lambda is
        /// passed twice, so whichever action the recorder calls writes the given value into uid.
        /// </summary>
        [DataMember]
        public Guid Uid
        {
            get { return this.uid; }
            set
            {
                Action<Guid> acceptAction = (obj) => { this.uid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(
                    value, uid, acceptAction, acceptAction));
            }
        }

        /// <summary>
        /// Each constructed junction starts with a fresh Guid. A deserialized one does not run this
        /// initializer and takes its Uid from the stored data through the setter.
        /// </summary>
        private Guid uid = Guid.NewGuid();

        [DataMember]
        public Guid SheetUid
        {
            get { return this.sheetUid; }
            set
            {
                Action<Guid> acceptAction = (obj) => { this.sheetUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(
                    value, sheetUid, acceptAction, acceptAction));
            }
        }

        private Guid sheetUid;

        [DataMember]
        public Guid NodeUid
        {
            get { return this.nodeUid; }
            set
            {
                Action<Guid> acceptAction = (obj) => { this.nodeUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(
                    value, nodeUid, acceptAction, acceptAction));
            }
        }

        private Guid nodeUid;

        /// <summary>
        /// Tells whether the junction attaches at an inlet or an outlet. GetFanGateAirVolume uses
        /// this to choose between a system's exhaust and supply totals.
        /// </summary>
        [DataMember]
        public GateTypes GateType
        {
            get { return this.gateType; }
            set
            {
                Action<GateTypes> acceptAction = (obj) => { this.gateType = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<GateTypes>(
                    value, gateType, acceptAction, acceptAction));
            }
        }

        private GateTypes gateType;

        /// <summary>
        /// 結番するノード上のローカル座標
        /// </summary>
        [DataMember]
        public VAirflowPoint NodeLocalLocation
        {
            get { return this.nodeLocalLocation; }
            set
            {
                Action<VAirflowPoint> acceptAction = (obj) => { this.nodeLocalLocation = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<VAirflowPoint>(
                    value, nodeLocalLocation, acceptAction, acceptAction));
            }
        }

        private VAirflowPoint nodeLocalLocation;

        /// <summary>
        /// 風量
        /// </summary>
        [DataMember]
        [Obsolete("2.0.530から廃止")]
        public decimal? AirVolume
        {
            get { return this.airVolume; }
            set
            {
                // The value is normalized before the DoRecordValue is built, so both the recorder
                // and acceptAction see the adjusted value, never the raw input.
                value = VContainer.GetEffectiveRangeAirVolume(value); //有効範囲数量に直す
                Action<decimal?> acceptAction = (obj) => { this.airVolume = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(
                    value, airVolume, acceptAction, acceptAction));
            }
        }

        private decimal? airVolume;

        /// <summary>
        /// 人手入力フラグ
        /// </summary>
        [DataMember]
        [Obsolete("2.0.530から廃止")]
        public bool IsAirVolumeInput
        {
            get { return this.isAirVolumeInput; }
            set
            {
                Action<bool> acceptAction = (obj) => { this.isAirVolumeInput = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(
                    value, isAirVolumeInput, acceptAction, acceptAction));
            }
        }

        private bool isAirVolumeInput;

        public void Update()
        {
        }

        /// <summary>
        /// None is 0, so a new junction whose gateType was never set reports None.
        /// GetFanGateAirVolume treats None like 入口, not like 出口.
        /// </summary>
        public enum GateTypes
        {
            None = 0,

            入口 = 1,

            出口 = 2,
        }
    }

    /// <summary>
    /// 点
    /// </summary>
    [DataContract]
    public class VAirflowNode : IEntityUid
    {
        public VAirflowNode()
        {
            // Same construction/deserialization pattern as VAirflowJunction.
            this.Initialize(new StreamingContext());
        }


        #region 永続化バージョンとは互換性のないプロパティ

        private void Initialize(StreamingContext context)
        {
        }

        #region シリアライズ/デシリアライズ

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion //シリアライズ/デシリアライズ

        #endregion //永続化バージョンとは互換性のないプロパティ

        [DataMember]
        public Guid Uid
        {
            get { return this.uid; }
            set
            {
                Action<Guid> acceptAction = (obj) => { this.uid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(
                    value, uid, acceptAction, acceptAction));
            }
        }

        private Guid uid = Guid.NewGuid();

        [DataMember]
        public Guid SheetUid
        {
            get { return this.sheetUid; }
            set
            {
                Action<Guid> acceptAction = (obj) => { this.sheetUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(
                    value, sheetUid, acceptAction, acceptAction));
            }
        }

        private Guid sheetUid;

        /// <summary>
        /// When VAppReNumber works on a whole sheet, it orders that sheet's appliance nodes by
        /// Location.Y, then by Location.X.
        /// </summary>
        [DataMember]
        public VAirflowPoint Location
        {
            get { return this.location; }
            set
            {
                Action<VAirflowPoint> acceptAction = (obj) => { this.location = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<VAirflowPoint>(
                    value, location, acceptAction, acceptAction));
            }
        }

        private VAirflowPoint location;

        /// <summary>
        /// ノード種類
        /// </summary>
        [DataMember]
        public NodeTypes NodeType
        {
            get { return this.nodeType; }
            set
            {
                Action<NodeTypes> acceptAction = (obj) => { this.nodeType = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<NodeTypes>(
                    value, nodeType, acceptAction, acceptAction));
            }
        }

        private NodeTypes nodeType;

        /// <summary>
        /// 室Uid
        /// </summary>
        [DataMember]
        public Guid? RoomUid
        {
            get { return this.roomUid; }
            set
            {
                Action<Guid?> acceptAction = (obj) => { this.roomUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(
                    value, roomUid, acceptAction, acceptAction));
            }
        }

        private Guid? roomUid;

        /// <summary>
        /// 名前
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return this.name; }
            set
            {
                Action<string> acceptAction = (obj) => { this.name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(
                    value, name, acceptAction, acceptAction));
            }
        }

        private string name;

        /// <summary>
        /// 系統Uid
        /// </summary>
        [DataMember]
        public Guid? SystemUid
        {
            get { return this.systemUid; }
            set
            {
                Action<Guid?> acceptAction = (obj) => { this.systemUid = obj; };
                // A null assignment is replaced with Guid.Empty, so after any set the stored value
                // has a value, just as the initializer leaves it. GetVSystem then looks up
                // Guid.Empty instead of skipping the lookup. For example, SystemUid = null leads
                // to vContainer.Systems.TryItem(Guid.Empty).
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(
                    value ?? Guid.Empty, systemUid, acceptAction, acceptAction));
            }
        }

        /// <summary>
        /// Starts as Guid.Empty rather than null. HasValue is therefore true even for a node that
        /// was never assigned a system.
        /// </summary>
        private Guid? systemUid = Guid.Empty;

        /// <summary>
        /// 換気口Uid
        /// </summary>
        [DataMember]
        public Guid? GarariUid
        {
            get { return this.garariUid; }
            set
            {
                Action<Guid?> acceptAction = (obj) => { this.garariUid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(
                    value, garariUid, acceptAction, acceptAction));
            }
        }

        private Guid? garariUid;

        /// <summary>
        /// 機器風量
        /// </summary>
        [DataMember(Name = "AirVolume", EmitDefaultValue = false)]
        [Obsolete("2.0.560から廃止")]
        private decimal? AirVolumeAbolition //互換性のためだけに残してます
        {
            // Keeps older data readable under the member name "AirVolume". The getter always
            // returns null, which with EmitDefaultValue = false means the member is never written.
            // On reading, the setter forwards the value into the AirVolume auto-property. That
            // property, IsAirVolumeInput and AirVolumeDrawing bypass DoRecordServer and are plain
            // fields.
            get { return null; }
            set { AirVolume = value; }
        }

        /// <summary>
        /// 機器風量
        /// </summary>
        [IgnoreDataMember]
        public decimal? AirVolume { get; set; }

        /// <summary>
        /// 機器の人手入力フラグ
        /// </summary>
        [DataMember(Name = "IsAirVolumeInput", EmitDefaultValue = false)]
        [Obsolete("2.0.530から廃止")]
        public bool IsAirVolumeInputAbolition //互換性のためだけに残してます
        {
            // Same compatibility shim for "IsAirVolumeInput": the getter returns the default
            // false, so the member is never written, while stored values are copied into
            // IsAirVolumeInput on read.
            get { return false; }
            set { IsAirVolumeInput = value; }
        }

        /// <summary>
        /// 換気回数の人手入力フラグ
        /// </summary>
        [IgnoreDataMember]
        [Obsolete("2.0.530から廃止")]
        public bool IsAirVolumeInput { get; set; }

        /// <summary>
        /// 図面に表示している風量
        /// </summary>
        public string AirVolumeDrawing { get; set; }

        public bool IsRoom { get { return (NodeType == NodeTypes.室); } }

        /// <summary>
        /// Delegates to GetIsApp, so appliance status depends only on where NodeType falls in the
        /// enum's numeric range.
        /// </summary>
        public bool IsApp { get { return GetIsApp(NodeType); } }

        public bool IsGarari { get { return (NodeType == NodeTypes.換気口); } }

        public int Height { get { return 8; } }

        /// <summary>
        /// Rooms are drawn twice as wide as other node kinds; Height is the same for all.
        /// </summary>
        public int Width { get { return IsRoom ? 36 : 18; } }

        /// <summary>
        /// Returns null without touching the container when RoomUid has no value. Otherwise it
        /// returns what TryItem yields for that Uid.
        /// </summary>
        public Room GetRoom(RoomContainer roomContainer)
        {
            Room room = null;
            if (this.RoomUid.HasValue)
            {
                room = roomContainer.Items.TryItem(this.RoomUid.Value);
            }

            return room;
        }

        public VSystem GetVSystem(VContainer vContainer)
        {
            VSystem system = null;
            if (this.SystemUid.HasValue)
            {
                system = vContainer.Systems.TryItem(this.SystemUid.Value);
            }

            return system;
        }

        /// <summary>
        /// Reads the garariUid field directly. Like GetRoom, it returns null when no Uid is set.
        /// </summary>
        public Garari GetGarari(VContainer vContainer)
        {
            Garari garari = null;
            if (this.garariUid.HasValue)
            {
                garari = vContainer.Gararis.TryItem(this.garariUid.Value);
            }

            return garari;
        }

        /// <summary>
        /// Appliance nodes take their number from their VSystem, and vent nodes from their Garari.
        /// Every other kind, and any node whose lookup yields null, gets null.
        /// </summary>
        public string GetAppNumber(VContainer vContainer)
        {
            string number = null;
            if (IsApp)
            {
                VSystem system = GetVSystem(vContainer);
                if (system != null)
                {
                    number = system.AppNumber;
                }
            }
            else if (IsGarari)
            {
                Garari garari = GetGarari(vContainer);
                if (garari != null)
                {
                    number = garari.AppNumber;
                }
            }

            return number;
        }

        /// <summary>
        /// Only appliance nodes with a resolvable system yield a value. For 出口 the exhaust total is
        /// preferred; for 入口 or None the supply total is. Each falls back to the other total when
        /// the preferred one is null. For example, 出口 with TotalExhaustAirVolume null and
        /// TotalSupplyAirVolume 300 returns 300.
        /// </summary>
        public decimal? GetFanGateAirVolume(Project project, VAirflowJunction.GateTypes gateType)
        {
            decimal? effectiveAirVolume = null;
            if (IsApp)
            {
                VSystem system = this.GetVSystem(project.VContainer);
                if (system != null)
                {
                    if (gateType == VAirflowJunction.GateTypes.出口)
                    {
                        effectiveAirVolume = system.TotalExhaustAirVolume;
                        if (!effectiveAirVolume.HasValue)
                        {
                            effectiveAirVolume = system.TotalSupplyAirVolume;
                        }
                    }
                    else
                    {
                        effectiveAirVolume = system.TotalSupplyAirVolume;
                        if (!effectiveAirVolume.HasValue)
                        {
                            effectiveAirVolume = system.TotalExhaustAirVolume;
                        }
                    }
                }
            }

            return effectiveAirVolume;
        }

        public override string ToString()
        {
            // Never returns null, so callers can display or concatenate the result directly.
            return (this.Name != null) ? this.Name : "";
        }

        public void Update()
        {
        }

        #region ノードタイプコンバータ

        /// <summary>
        /// NodeTypeから機器分類コードへの変換
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static EqDataConstants.ApplianceCategoryCodes
            ConvartAppCategoryCode(NodeTypes nodeType)
        {
            // Only seven node types have a category. Every other type returns None, including
            // kinds such as 機械給気 through 送排機 that GetIsApp still counts as appliances.
            var category = EqDataConstants.ApplianceCategoryCodes.None;
            switch (nodeType)
            {
                case NodeTypes.給気ファン: category = EqDataConstants.ApplianceCategoryCodes.給気ファン; break;
                case NodeTypes.排気ファン: category = EqDataConstants.ApplianceCategoryCodes.排気ファン; break;
                case NodeTypes.給排同時ファン: category = EqDataConstants.ApplianceCategoryCodes.給排同時ファン; break;
                case NodeTypes.外気処理機: category = EqDataConstants.ApplianceCategoryCodes.外気処理機; break;
                case NodeTypes.外気処理機RA: category = EqDataConstants.ApplianceCategoryCodes.外気処理機RA; break;
                case NodeTypes.全熱交換器: category = EqDataConstants.ApplianceCategoryCodes.全熱交換機; break;
                case NodeTypes.顕熱交換器: category = EqDataConstants.ApplianceCategoryCodes.顕熱交換器; break;
            }

            return category;
        }

        /// <summary>
        /// 機器かどうか
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static bool GetIsApp(NodeTypes nodeType)
        {
            // Both bounds are exclusive, so the markers 機器_Start (100) and 機器_End (199) are not
            // appliances, and every value from 101 to 198 is. 外気処理機RA (107) is declared out of
            // order but still falls inside the range.
            return nodeType > NodeTypes.機器_Start && nodeType < NodeTypes.機器_End;
        }

        /// <summary>
        /// 機器番号生成
        /// </summary>
        /// <param name="container"></param>
        /// <param name="sheet"></param>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static string GetNewAppNumber(VAirflowContainer container, VAirflowSheet sheet, NodeTypes nodeType, IEnumerable<VAirflowNode> omitNodes = null)
        {
            //--- 機器番号の登録されていないノード型を抽出
            var appCategorys = ConvartAppCategoryCode(nodeType);
            // The prefix comes from the category, so node types that map to None share the prefix
            // of the None category.
            var numberPrefix = ApplianceInfo.GetApplianceNumberPrefix(appCategorys);
            // Collects every appliance node in the container, on all sheets, except those in
            // omitNodes. Their current names form the set of numbers already taken.
            var unregisteredApp = container.Nodes.Where(item => item.IsApp && (omitNodes == null || !omitNodes.Contains(item)));

            //--- 作成済みの機器番号一覧
            var createdNumbers = unregisteredApp.Select(item => item.Name);
            var createdHash = new HashSet<string>(createdNumbers);

            //--- 機器番号の作成 
            var number = "機器番号";
            // Tries candidates of the form prefix + floor number from the sheet name + "-" + num
            // for num from 1 to 9999 and keeps the first one not taken. If the names for that
            // prefix and floor end in -1 and -2, the result ends in -3. If all 9999 are taken, the
            // placeholder "機器番号" is returned unchanged.
            for (int num = 1; num < 10000; num++)
            {
                var tempName = numberPrefix + ApplianceInfo.GetAppFloorNumber(sheet.Name) + "-" + num;
                if (!createdHash.Contains(tempName))
                {
                    number = tempName;
                    break;
                }
            }
            return number;
        }

        /// <summary>
        /// With a sheet and no node list, it renumbers that sheet's appliances in top-to-bottom,
        /// then left-to-right order. With an explicit list, it keeps the caller's order and
        /// resolves each node's own sheet. It returns early when there is nothing to number.
        /// </summary>
        public static void VAppReNumber(VAirflowContainer container, VAirflowSheet sheet = null, IEnumerable<VAirflowNode> appNodes = null)
        {
            //--- 指定シートの機器を対象に振り直す
            if (sheet != null && appNodes == null)
            {
                appNodes = container.Nodes.Where(n => n.SheetUid == sheet.Uid && n.IsApp)
                    .OrderBy(n => n.Location.Y).ThenBy(n => n.Location.X);
            }

            if (appNodes == null || !appNodes.Any())
            {
                return;
            }

            //--- 全ノードがシート単位で番号付け
            //--- 明示されたノードは全シートで番号付け
            List<VAirflowNode> leftNodes = new List<VAirflowNode>(appNodes);
            // targetSheet stays fixed when a sheet is given. Otherwise it is reset for each node.
            VAirflowSheet targetSheet = sheet;
            // Caches sheets by Uid, so each distinct sheet is looked up in container.Sheets once
            // per call.
            Dictionary<Guid, VAirflowSheet> cashedSheets = new Dictionary<Guid, VAirflowSheet>();
            foreach (VAirflowNode item in appNodes)
            {
                //--- シート指定がない
                if (sheet == null)
                {
                    if (!cashedSheets.ContainsKey(item.SheetUid))
                    {
                        targetSheet = container.Sheets.TryItem(item.SheetUid);
                        cashedSheets.Add(targetSheet.Uid, targetSheet);
                    }
                    else
                    {
                        targetSheet = cashedSheets[item.SheetUid];
                    }
                }

                // Nodes still waiting to be renumbered are passed as omitNodes, so their old names
                // do not block numbers. Each node is removed after naming, so its new name then
                // counts as taken. For nodes A, B and C on one floor, A ignores all three names
                // and gets -1, then B ignores B and C, sees A's -1 and gets -2.
                item.Name = GetNewAppNumber(container, targetSheet, item.NodeType, leftNodes);
                leftNodes.Remove(item);
            }
        }

        /// <summary>
        /// VAppTypesからNodeTypesへ変換
        /// </summary>
        /// <param name="vAppType"></param>
        /// <returns></returns>
        public static NodeTypes ConvertNodeType(VSystem.VAppTypes vAppType)
        {
            // Maps the seven appliance types shared with VSystem.VAppTypes and returns None for
            // everything else.
            switch (vAppType)
            {
                case VSystem.VAppTypes.給気ファン: return NodeTypes.給気ファン;
                case VSystem.VAppTypes.排気ファン: return NodeTypes.排気ファン;
                case VSystem.VAppTypes.給排同時ファン: return NodeTypes.給排同時ファン;
                case VSystem.VAppTypes.外気処理機: return NodeTypes.外気処理機;
                case VSystem.VAppTypes.外気処理機RA: return NodeTypes.外気処理機RA;
                case VSystem.VAppTypes.全熱交換器: return NodeTypes.全熱交換器;
                case VSystem.VAppTypes.顕熱交換器: return NodeTypes.顕熱交換器;
                default: return NodeTypes.None;
            }
        }

        /// <summary>
        /// NodeTypesからVAppTypesへ変換
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static VSystem.VAppTypes ConvertVAppType(NodeTypes nodeType)
        {
            // Inverse of ConvertNodeType. Only those seven types round-trip; other appliance kinds
            // such as 機械給気 give None.
            switch (nodeType)
            {
                case NodeTypes.給気ファン: return VSystem.VAppTypes.給気ファン;
                case NodeTypes.排気ファン: return VSystem.VAppTypes.排気ファン;
                case NodeTypes.給排同時ファン: return VSystem.VAppTypes.給排同時ファン;
                case NodeTypes.外気処理機: return VSystem.VAppTypes.外気処理機;
                case NodeTypes.外気処理機RA: return VSystem.VAppTypes.外気処理機RA;
                case NodeTypes.全熱交換器: return VSystem.VAppTypes.全熱交換器;
                case NodeTypes.顕熱交換器: return VSystem.VAppTypes.顕熱交換器;
                default: return VSystem.VAppTypes.None;
            }
        }

        #endregion //ノードタイプコンバータ

        /// <summary>
        /// 機器_Start (100) and 機器_End (199) are range markers for GetIsApp, not node kinds. A new
        /// appliance kind must take a value strictly between them. The Display names supply the
        /// labels.
        /// </summary>
        public enum NodeTypes
        {
            [Display(Name = "")]
            None = 0,

            [Display(Name = "室")]
            室 = 1,

            機器_Start = 100,

            [Display(Name = "給気ファン")]
            給気ファン = 101,

            [Display(Name = "排気ファン")]
            排気ファン = 102,

            [Display(Name = "給排同時ファン")]
            給排同時ファン = 103,

            [Display(Name = "外気処理機 (RAなし)")]
            外気処理機 = 104,

            [Display(Name = "外気処理機 (RAあり)")]
            外気処理機RA = 107,

            [Display(Name = "全熱交換器")]
            全熱交換器 = 105,

            [Display(Name = "顕熱交換器")]
            顕熱交換器 = 106,

            // 旧バージョン取込で作られる機器（換気扇の用途別）
            [Display(Name = "機械給気")]
            機械給気 = 108,

            [Display(Name = "機械排気")]
            機械排気 = 109,

            [Display(Name = "厨房給気")]
            厨房給気 = 110,

            [Display(Name = "排煙給気")]
            排煙給気 = 111,

            [Display(Name = "電気室給気")]
            電気室給気 = 112,

            [Display(Name = "特機室給気")]
            特機室給気 = 113,

            // 節点タイトルの色分け区分
            [Display(Name = "空調機")]
            空調機 = 114,

            [Display(Name = "第一種機械換気")]
            第一種機械換気 = 115,

            [Display(Name = "第二種機械換気")]
            第二種機械換気 = 116,

            [Display(Name = "第一種機械換気(加熱除外)")]
            第一種機械換気_加熱除外 = 117,

            [Display(Name = "給気機")]
            給気機 = 118,

            [Display(Name = "排気機")]
            排気機 = 119,

            [Display(Name = "送排機")]
            送排機 = 120,

            機器_End = 199,

            /// <summary>
            /// Values above 199 fall outside the appliance range. Of these, only 換気口 makes IsGarari
            /// true and takes part in GetGarari and GetAppNumber.
            /// </summary>
            [Display(Name = "換気口")]
            換気口 = 201,

            [Display(Name = "室外気取入口")]
            室外気取入口 = 202,

            /// <summary>
            /// テキスト（接続口なし）
            /// </summary>
            [Display(Name = "テキスト")]
            TextNode = 203,
        }
    }

}
