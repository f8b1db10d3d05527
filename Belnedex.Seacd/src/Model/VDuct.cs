/*
 * Describes a duct of the Ver1.0 model, whose settable properties go through
 * DoRecordServer.SetNewValue with the old value and a setter delegate. Each duct lists
 * RoomConnections, which identify a VRoom by Uid and a position in that room's list. A duct with
 * BranchIndex 0 is a root. A root and its branches are linked only by sharing an air section type
 * and the base connection's room Uid and position, and BranchDucts and GetRootDuct resolve that
 * link against the current project. Display text comes from ToString, GetDuctName and
 * ExDestComment, the last using exhaust-destination numbers that are assigned outside this class
 * and are not saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    #pragma warning disable 0618
    [DataContract]
    [Obsolete("Ver1.0専用")]
    public class VDuct : EntityUidBase
    {
        /// <summary>
        /// Collections are created here and again in OnDeserializing, because the serializer does
        /// not run the constructor.
        /// </summary>
        public VDuct()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            RoomConnections = new DoRecordUidList<RoomConnection>();
            ConnectDuctUidList = new DoRecordList<Guid>();
        }

        /// <summary>
        /// Runs before members are read, so the stored lists replace these empty ones, and any list
        /// missing from the data stays empty instead of null.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// 0 marks a root duct; any other value marks a branch.
        /// </summary>
        private int branchIndex;

        /// <summary>
        /// 分岐するタイミング
        /// </summary>
        [DataMember]
        public int BranchIndex
        {
            get { return this.branchIndex; }
            set
            {
                Action<int> setter = obj => this.branchIndex = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.branchIndex, setter, setter));
            }
        }

        public bool IsRoot => BranchIndex == 0;

        private string nameA1;

        /// <summary>
        /// 名称A1
        /// </summary>
        [DataMember]
        public string NameA1
        {
            get { return this.nameA1; }
            set
            {
                Action<string> setter = obj => this.nameA1 = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.nameA1, setter, setter));
            }
        }

        private string nameA2;

        /// <summary>
        /// 名称A2
        /// </summary>
        [DataMember]
        public string NameA2
        {
            get { return this.nameA2; }
            set
            {
                Action<string> setter = obj => this.nameA2 = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.nameA2, setter, setter));
            }
        }

        private ModelConstants.VDuctAirSectionTypes airSectionType;

        /// <summary>
        /// 給排気区分
        /// </summary>
        [DataMember]
        public ModelConstants.VDuctAirSectionTypes AirSectionType
        {
            get { return this.airSectionType; }
            set
            {
                Action<ModelConstants.VDuctAirSectionTypes> setter = obj => this.airSectionType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.VDuctAirSectionTypes>(value, this.airSectionType, setter, setter));
            }
        }

        public bool IsSupply => AirSectionType == ModelConstants.VDuctAirSectionTypes.給気;

        public bool IsExhaust => AirSectionType == ModelConstants.VDuctAirSectionTypes.排気;

        /// <summary>
        /// パスダクトか
        /// </summary>
        [DataMember]
        public bool IsPass { get; private set; }

        /// <summary>
        /// 自然換気か
        /// </summary>
        [DataMember]
        public bool IsNatural { get; private set; }

        /// <summary>
        /// 室内排気か
        /// </summary>
        public bool IsFromExhaust => SpecificType == ModelConstants.VDuctSpecificTypes.室内排気;

        private ModelConstants.VDuctSpecificTypes specificType;

        /// <summary>
        /// 特殊用途
        /// </summary>
        [DataMember]
        public ModelConstants.VDuctSpecificTypes SpecificType
        {
            get => this.specificType;
            set
            {
                // Updating the flags inside the setter delegate keeps IsPass and IsNatural
                // consistent with the type whenever the value is applied. Any other specific type
                // clears both flags.
                Action<ModelConstants.VDuctSpecificTypes> setter = obj =>
                {
                    this.specificType = obj;
                    IsPass = obj == ModelConstants.VDuctSpecificTypes.パス;
                    IsNatural = obj == ModelConstants.VDuctSpecificTypes.自然;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.VDuctSpecificTypes>(value, this.specificType, setter, setter));

                // Choosing Pass or Natural sets the matching flag. The setter above keeps both
                // flags in step with the type, including on undo and redo.
                switch (value)
                {
                    case ModelConstants.VDuctSpecificTypes.パス:
                        IsPass = true;
                        break;
                    case ModelConstants.VDuctSpecificTypes.自然:
                        IsNatural = true;
                        break;
                }
            }
        }

        private string comment;

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Comment
        {
            get { return this.comment; }
            set
            {
                Action<string> setter = obj => this.comment = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.comment, setter, setter));
            }
        }

        /// <summary>
        /// 各ダクトが持つ部屋の情報。
        /// </summary>
        [DataMember]
        public DoRecordUidList<RoomConnection> RoomConnections { get; private set; }

        /// <summary>
        /// 基準室の接続
        /// </summary>
        public RoomConnection BaseRoomConnection => RoomConnections.FirstOrDefault(room => room.IsBase);

        private bool isRoomExhaustSetting;

        /// <summary>
        /// 室内排気の事前設定
        /// </summary>
        [DataMember]
        public bool IsRoomExhaustSetting
        {
            get { return this.isRoomExhaustSetting; }
            set
            {
                Action<bool> setter = obj => this.isRoomExhaustSetting = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isRoomExhaustSetting, setter, setter));
            }
        }

        /// <summary>
        /// Read by ExDestComment when this duct is an indoor-exhaust supply, to fetch the source
        /// exhaust duct's number.
        /// </summary>
        private Guid? fromExDuctUid;

        /// <summary>
        /// 室内排気の給気元（排気ダクト）のUid
        /// </summary>
        [DataMember]
        public Guid? FromExDuctUid
        {
            get { return this.fromExDuctUid; }
            set
            {
                Action<Guid?> setter = obj => this.fromExDuctUid = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.fromExDuctUid, setter, setter));
            }
        }

        /// <summary>
        /// 排気先の番号（画面で振り直す表示用の番号。保存しない）
        /// </summary>
        public int ExDestIndex { get; set; }

        /// <summary>
        /// 排気先情報（"*番号"。室内排気の設定のある排気ダクトは自分の番号、室内排気からの給気ダクトは給気元の番号）
        /// </summary>
        public string ExDestComment
        {
            get
            {
                // An exhaust duct with the indoor-exhaust setting shows its own number; this check
                // wins over the indoor-exhaust branch below.
                if (IsRoomExhaustSetting)
                {
                    return $"*{ExDestIndex}";
                }
                // The source duct is looked up in the current project. Without a current project,
                // with no Uid set, or when TryItem finds nothing for the Uid, no label is shown.
                if (IsFromExhaust && Project.IsCurrent && FromExDuctUid.HasValue)
                {
                    var fromDuct = Project.Current.VContainer.Ducts.TryItem(FromExDuctUid.Value);
                    if (fromDuct != null)
                    {
                        return $"*{fromDuct.ExDestIndex}";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 連絡ダクトの事前設定
        /// </summary>
        [DataMember]
        public DoRecordList<Guid> ConnectDuctUidList { get; private set; }

        /// <summary>
        /// 指定の室（VRoom の Uid）の指定の位置への風量を取得します。繋がっていなければ null。
        /// </summary>
        public decimal? GetAirVolume(int position, Guid roomUid)
        {
            // A connection matches only when both the room Uid and the position agree, because one
            // room may be connected at several positions.
            return RoomConnections.FirstOrDefault(room => room.Uid == roomUid && room.Position == position)?.AirVolume;
        }

        /// <summary>
        /// 計算書（シートの切れ目）に書くダクト名を取得します。
        /// 用紙サイズ別（A1 と、それ以外の A2）に付けた名前があればそれを、無ければ番号から A, B, …, Z, AA, AB, … の名前を返します。
        /// </summary>
        /// <param name="index">名前に使う番号（0 から）</param>
        /// <param name="paperSizeType">用紙サイズ</param>
        public string GetDuctName(int index, ModelConstants.PaperSizeTypes paperSizeType)
        {
            // A non-null name is returned as is, even an empty one. A1 uses NameA1 and every other
            // paper size uses NameA2.
            var name = paperSizeType == ModelConstants.PaperSizeTypes.A1 ? NameA1 : NameA2;
            if (name != null)
            {
                return name;
            }
            name = string.Empty;
            // Converts index + 1 into a base-26 letter name with no zero digit. Index 0 gives "A"
            // and 25 gives "Z". Index 26 gives number 27: (27-1)%26 = 0 adds 'A', then (27-1)/26 =
            // 1 adds another 'A', giving "AA". Negative indexes are treated as 0.
            for (int number = Math.Max(index, 0) + 1; number > 0; number = (number - 1) / 26)
            {
                name = (char)('A' + (number - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// この根元ダクトから分岐するダクト（同じ給排気区分で、同じ基準室の同じ位置を基準とする分岐ダクト）
        /// </summary>
        public IEnumerable<VDuct> BranchDucts
        {
            // Returns a list built at the time of the call. It is empty when there is no current
            // project or no base connection. The check does not test this.IsRoot, so a branch also
            // returns its sibling branches.
            get
            {
                var baseRoom = BaseRoomConnection;
                if (!Project.IsCurrent || baseRoom == null)
                {
                    return Enumerable.Empty<VDuct>();
                }
                return Project.Current.VContainer.Ducts.Where(duct => !duct.IsRoot && IsSameBase(duct, this)).ToList();
            }
        }

        /// <summary>
        /// 分岐ダクトの根元ダクトを取得します（同じ給排気区分で、同じ基準室の同じ位置を基準とする根元ダクト。根元ダクトは自身）。
        /// </summary>
        public static VDuct GetRootDuct(Project project, VDuct vDuct)
        {
            // Null and root ducts are returned unchanged. Otherwise the result is the first root
            // in the project with the same base, or null when none exists.
            if (vDuct == null || vDuct.IsRoot)
            {
                return vDuct;
            }
            return project.VContainer.Ducts.FirstOrDefault(duct => duct.IsRoot && IsSameBase(duct, vDuct));
        }

        /// <summary>
        /// Ducts without a base connection never match, even each other.
        /// </summary>
        private static bool IsSameBase(VDuct duct1, VDuct duct2)
        {
            var base1 = duct1.BaseRoomConnection;
            var base2 = duct2.BaseRoomConnection;
            return base1 != null && base2 != null && duct1.AirSectionType == duct2.AirSectionType
                && base1.Uid == base2.Uid && base1.Position == base2.Position;
        }

        /// <summary>
        /// プロパティの変更後に更新するメソッド
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// Builds "&lt;room name&gt; &lt;air section&gt;ダクト&lt;n&gt;", where n is this duct's
        /// 1-based position among ducts of the same air section type in that VRoom's VDucts.
        /// </summary>
        public override string ToString()
        {
            RoomConnection baseRoom = BaseRoomConnection;
            // A branch is named after its first non-base connection, which can be null.
            if (!IsRoot)
                baseRoom = RoomConnections.FirstOrDefault(room => !room.IsBase);
            var name = Enum.GetName(typeof(ModelConstants.VDuctAirSectionTypes), AirSectionType) + "ダクト";
            if (Project.IsCurrent && baseRoom != null)
            {
                var index = 0;
                VRoom vRoom = Project.Current.VContainer.Rooms.TryItem(baseRoom.Uid);
                if (vRoom != null)
                {
                    foreach (VDuct vDuct in vRoom.VDucts)
                    {
                        // For example, with VDucts [supply, exhaust, supply(this)] the count stops
                        // at 2, so the name ends in 給気ダクト2. When this duct is not found, no number
                        // is appended.
                        if (vDuct != null && vDuct.AirSectionType == this.AirSectionType)
                        {
                            index++;
                            if (vDuct.Uid == this.Uid)
                            {
                                name += index;
                                break;
                            }

                        }
                    }
                }
            }

            // When baseRoom is null, it contributes an empty string, so the text starts with a
            // space.
            return baseRoom + " " + name;
        }

        /// <summary>
        /// Its Uid is the connected VRoom's Uid, not an identity of its own, so connections to the
        /// same room at different positions share a Uid.
        /// </summary>
        [DataContract]
        public class RoomConnection : EntityUidBase
        {
            public RoomConnection(Guid vRoomUid, int position)
            {
                Uid = vRoomUid;
                Position = position;
            }

            /// <summary>
            /// Resolved on every read through the current project's VContainer; it is null with no
            /// current project or when the room is not found.
            /// </summary>
            private Room Room
            {
                get
                {
                    Room room = null;
                    if (Project.IsCurrent)
                    {
                        VRoom vRoom = Project.Current.VContainer.Rooms.TryItem(Uid);
                        room = vRoom?.Room;
                    }
                    return room;
                }
            }

            /// <summary>
            /// 部屋リストにおけるポジション
            /// </summary>
            [DataMember]
            public int Position { get; private set; }

            private bool isBase;

            /// <summary>
            /// 基準室のフラグ
            /// </summary>
            [DataMember]
            public bool IsBase
            {
                get { return this.isBase; }
                set
                {
                    Action<bool> setter = obj => this.isBase = obj;
                    DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isBase, setter, setter));
                }
            }

            /// <summary>
            /// Returned by VDuct.GetAirVolume for the matching room and position.
            /// </summary>
            private decimal? airVolume;

            /// <summary>
            /// 風量（m3/h）
            /// </summary>
            [DataMember]
            public decimal? AirVolume
            {
                get { return this.airVolume; }
                set
                {
                    Action<decimal?> setter = obj => this.airVolume = obj;
                    DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.airVolume, setter, setter));
                }
            }

            private bool isArrow;

            /// <summary>
            /// 矢印有無
            /// </summary>
            [DataMember]
            public bool IsArrow
            {
                get { return this.isArrow; }
                set
                {
                    Action<bool> setter = obj => this.isArrow = obj;
                    DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isArrow, setter, setter));
                }
            }

            public override string ToString()
            {
                return Room?.Name;
            }

        }
    }
}
