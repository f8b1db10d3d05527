/*
 * Describes one catalog of a maker. FromRowInfo builds it from a catalog-sheet row, reading either
 * a single v_ac_type column or the v_exists/ac_exists pair, and links it to its maker. The entity
 * itself is not stored here: Entity asks the maker's GetEntity, which loads and caches it, and
 * IsLatest asks the maker's GetLatestCatalogCollection, so both need Maker to be set.
 * CreateUserCatalog either returns a maker's existing catalog with a refreshed UpdateDate or
 * builds a new one.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// メーカーカタログ
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class ApplianceMakerCatalog : EntityUidBase, IComparable<ApplianceMakerCatalog>
    {
        #region Serializationシステム

        public ApplianceMakerCatalog()
        {
            this.Initialize(new global::System.Runtime.Serialization.StreamingContext());
        }

        private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
        {
        }

        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        private void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
        {
            // DataContractSerializer skips constructors, so deserialization runs Initialize
            // through this hook.
            this.Initialize(context);
        }

        [global::System.Runtime.Serialization.OnDeserializedAttribute()]
        private void OnDeserialized(global::System.Runtime.Serialization.StreamingContext context)
        {

        }

        #endregion

        /// <summary>
        /// 親メーカーへの参照
        /// </summary>
        public ApplianceMaker Maker
        {
            // Set by FromRowInfo and CreateUserCatalog. It is not a data member, so it is null
            // after deserialization until it is assigned.
            get;
            set;
        }

        /// <summary>
        /// カタログファイルのファイル名
        /// </summary>
        [DataMember()]
        public string EntityFileName
        {
            get;
            set;
        }

        /// <summary>
        /// 機種区分名
        /// </summary>
        [DataMember()]
        public string EqTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 機種区分の識別キー
        /// </summary>
        [DataMember()]
        public string EqTypeKey
        {
            get;
            set;
        }

        /// <summary>
        /// 最終発行年月
        /// </summary>
        [DataMember()]
        public string IssuedDate
        {
            get;
            set;
        }

        /// <summary>
        /// 作成日時
        /// </summary>
        [DataMember()]
        public DateTime CreationDate
        {
            get;
            set;
        }

        /// <summary>
        /// 換気機器/空調機器区分
        /// </summary>
        [DataMember()]
        public EqDataConstants.VAcTypes VAcType
        {
            get;
            // The setter is private, so only FromRowInfo and CreateUserCatalog set it, and they
            // keep it consistent with the two existence flags.
            private set;
        }

        /// <summary>
        /// 換気機器の存在
        /// </summary>
        [DataMember()]
        public bool VApplianceExists
        {
            get;
            private set;
        }

        /// <summary>
        /// 空調機器の存在
        /// </summary>
        [DataMember()]
        public bool AcApplianceExists
        {
            get;
            private set;
        }

        /// <summary>
        /// 機種の最終改修日時
        /// </summary>
        [DataMember()]
        public DateTime UpdateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 機種エンティティのUid
        /// </summary>
        [DataMember()]
        public Guid EntityUid
        {
            get;
            set;
        }

        /// <summary>
        /// 最新カタログであるか
        /// </summary>
        public bool IsLatest
        {
            get
            {
                // Rebuilds the maker's latest-catalog list on every access and matches by Uid. The
                // result is true when this catalog is the newest for its EqTypeKey and VAcType.
                return this.Maker.GetLatestCatalogCollection().Any(catalog => catalog.Uid == this.Uid);
            }
        }


        /// <summary>
        /// 機種エンティティを取得する
        /// 機種エンティティはライブラリロード時に遅延ロードする
        /// </summary>
        public ApplianceMakerEntity Entity
        {
            get
            {
                Exception ex = null;
                // Passes this catalog's Uid, which GetEntity uses to find this catalog and from it
                // the entity.
                var entity = Maker.GetEntity(this.Uid, out ex);

                if (ex != null)
                {
                    // An error is shown in a message box, but the possibly null entity is still
                    // returned, so callers must handle null.
                    System.Windows.MessageBox.Show(ex.Message, this.GetType().Name + " - Entity",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }

                return entity;
            }
        }

        public override string ToString()
        {
            // A missing maker gives an empty first part, so the text then starts with a space.
            string mkName = (this.Maker == null) ? "" : this.Maker.Title;
            return string.Join(" ", new string[] { mkName, this.EqTypeName, this.IssuedDate });
        }

        /// <summary>
        /// IComparable実装
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(ApplianceMakerCatalog other)
        {
            // Sorts by CreationDate ascending. Equal dates compare as 0, and a null other gives
            // -1.
            int res = 0;

            if (other == null)
            {
                res = -1;
            }
            else
            {
                if (this.CreationDate < other.CreationDate)
                {
                    res = -1;
                }
                else if (this.CreationDate > other.CreationDate)
                {
                    res = 1;
                }
            }

            return res;
        }

        #region Excel DBロード

        internal static ApplianceMakerCatalog FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            ApplianceMakerCatalog res = new ApplianceMakerCatalog();
            // args is expected to be the owning maker; anything else leaves Maker null.
            res.Maker = args as ApplianceMaker;
            // Guid.Parse and DateTime.Parse throw on bad text, and the exception ends
            // ApplianceMaker.TryLoadFile for the whole maker.
            res.Uid = Guid.Parse(ExcelDBTools.ToStringValue(reader, "uid"));
            res.EntityFileName = ExcelDBTools.ToStringValue(reader, "entity_file_name");
            res.EqTypeName = ExcelDBTools.ToStringValue(reader, "eq_type_name");
            res.EqTypeKey = ExcelDBTools.ToStringValue(reader, "eq_type_key");
            res.IssuedDate = ExcelDBTools.ToStringValue(reader, "issued_date");
            res.CreationDate = DateTime.Parse(ExcelDBTools.ToStringValue(reader, "creation_date"));
            // Rows with a v_ac_type column use that column; otherwise the v_exists and ac_exists
            // columns are used.
            if (reader.FieldNames.Contains("v_ac_type"))
            {
                var vAcType = ExcelDBTools.ToIntValue(reader, "v_ac_type");
                // A value not defined in VAcTypes becomes None, which leaves both existence flags
                // false.
                res.VAcType = EqDataConstants.VAcTypes.None;
                if (Enum.IsDefined(typeof(EqDataConstants.VAcTypes), vAcType))
                { 
                    res.VAcType = (EqDataConstants.VAcTypes)vAcType;
                }
                res.VApplianceExists = res.VAcType == EqDataConstants.VAcTypes.換気機器;
                res.AcApplianceExists = res.VAcType == EqDataConstants.VAcTypes.空調機器;
            }
            else
            {
                res.VApplianceExists = ExcelDBTools.ToBoolValue(reader, "v_exists");
                res.AcApplianceExists = ExcelDBTools.ToBoolValue(reader, "ac_exists");
                // If both flags are true, ventilation wins. If neither is true, VAcType keeps its
                // default.
                if (res.VApplianceExists)
                {
                    res.VAcType = EqDataConstants.VAcTypes.換気機器;
                }
                else if (res.AcApplianceExists)
                {
                    res.VAcType = EqDataConstants.VAcTypes.空調機器;
                }
            }
            res.UpdateDate = DateTime.Parse(ExcelDBTools.ToStringValue(reader, "update_date"));

            return res;
        }
        #endregion

        #region ユーザーメーカー作成

        public static ApplianceMakerCatalog CreateUserCatalog(ApplianceMaker applianceMaker, Guid catalogUid, Guid entityUid,
            string EqTypeName, bool isVAppliance)
        {
            // An existing catalog keeps all its values except UpdateDate, so entityUid, EqTypeName
            // and isVAppliance are then ignored.
            ApplianceMakerCatalog resCatalog = applianceMaker.Catalogs.TryItem(catalogUid);

            if (resCatalog == null)
            {
                // The new catalog gets a fresh random EqTypeKey, which puts it in its own group in
                // GetLatestCatalogCollection. It is returned without being added to
                // applianceMaker.Catalogs.
                resCatalog = new ApplianceMakerCatalog()
                {
                    Uid = catalogUid,
                    EntityUid = entityUid,
                    EqTypeName = EqTypeName,
                    EqTypeKey = Guid.NewGuid().ToString(),
                    IssuedDate = "－",
                    CreationDate = DateTime.Now,
                    VAcType = isVAppliance ? EqDataConstants.VAcTypes.換気機器 : EqDataConstants.VAcTypes.空調機器,
                    UpdateDate = DateTime.Now,
                    VApplianceExists = isVAppliance,
                    AcApplianceExists = !isVAppliance,
                    Maker = applianceMaker
                };
            }
            else
            {
                resCatalog.UpdateDate = DateTime.Now;
            }

            return resCatalog;
        }
        #endregion
    }
}
