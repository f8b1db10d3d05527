using System;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// 機器メーカーの機器カタログ情報を表します。
	/// </summary>
	[DataContract]
	public class ApplianceMakerCatalog : EntityUidBase, IComparable<ApplianceMakerCatalog>
	{
		#region コンストラクタ

		/// <summary>
		/// ApplianceMakerCatalogクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceMakerCatalog()
		{
			// The parameterless path and the deserializing path both go through Initialize, so any
			// default added there applies to new and deserialized instances alike.
			Initialize(default(StreamingContext));
		}

		void Initialize(StreamingContext context)
		{
		}

		/// <summary>
		/// デシリアライズする前に呼び出されるリスナです。
		/// </summary>
		/// <param name="context">シリアライズ ストリームのコンテキスト情報を表す StreamingContext 構造体。</param>
		[OnDeserializing]
		void OnDeserializing(StreamingContext context)
		{
			Initialize(context);
		}

		/// <summary>
		/// デシリアライズされたあとに呼び出されるリスナです。
		/// </summary>
		/// <param name="context">シリアライズ ストリームのコンテキスト情報を表す StreamingContext 構造体。</param>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
		}

		#endregion /* コンストラクタ */

		/// <summary>
		/// メーカー情報を取得、設定します。
		/// </summary>
		public ApplianceMaker Maker { get; set; }

		/// <summary>
		/// 機器カタログが格納しているフォルダ/ファイル名を取得、設定します。
		/// </summary>
		[DataMember]
		public string EntityFileName { get; set; }

		/// <summary>
		/// 機器種別名を取得、設定します。
		/// </summary>
		[DataMember]
		public string EqTypeName { get; set; }
		
		/// <summary>
		/// 機器種別判定用キーを取得、設定します。
		/// </summary>
		[DataMember]
		public string EqTypeKey { get; set; }

		/// <summary>
		/// 発行日付を取得、設定します。
		/// </summary>
		[DataMember]
		public string IssuedDate { get; set; }

		/// <summary>
		/// 機器カタログの登録日付を取得、設定します。
		/// システムが自動的に登録した日付になります。
		/// 古い日付のものがあった場合、それは各スペックデータからある程度推定、
		/// 入力された処理による日付になります。
		/// </summary>
		[DataMember]
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// 空調/換気のいずれかの機器種別かを取得、設定します。
		/// </summary>
		[DataMember]
		public ModelConstants.VAcTypes VAcType { get; private set; }

		/// <summary>
		/// 換気機器が存在する場合は true、存在しない場合は false。
		/// この値は旧バージョンとの互換用の値であり直接の参照は非推奨です。
		/// VAcType を参照して下さい。
		/// </summary>
		[DataMember]
		public bool VApplianceExists { get; private set; }

		/// <summary>
		/// 空調機器が存在する場合は true、存在しない場合は false。
		/// この値は旧バージョンとの互換用の値であり直接の参照は非推奨です。
		/// VAcType を参照して下さい。
		/// </summary>
		[DataMember]
		public bool AcApplianceExists { get; private set; }

		/// <summary>
		/// このカタログを読込んだ日付を取得、設定します。
		/// </summary>
		[DataMember]
		public DateTime UpdateDate { get; set; }

		/// <summary>
		/// 機器の固有情報が格納されているフォルダ/ファイル名の UID を取得、設定します。
		/// </summary>
		[DataMember]
		public Guid EntityUid { get; set; }

		/// <summary>
		/// このカタログがメーカー内での最新カタログかを返却します。
		/// </summary>
		public bool IsLatest
		{
			// Maker must be set before this is read; it is only assigned in FromRowInfo and
			// CreateUserCatalog, so a bare new instance throws here.
			get { return Maker.GetLatestCatalogCollection().Any(catalog => catalog.Uid == Uid); }
		}

		/// <summary>
		/// 対応する機器情報を返却します。
		/// </summary>
		public ApplianceMakerEntity Entity
		{
			// Lookup is by this catalog's Uid, not EntityUid.
			get { return Maker.GetEntity(Uid); }
		}

		/// <summary>
		/// この機器カタログを読込可能かを取得します。
		/// </summary>
		public bool IsCanLoad
		{
			get
			{
				// Catalogs whose VAcType is neither air-conditioning nor ventilation fall through
				// and are always loadable, whether or not they are the latest.
				if (VAcType == ModelConstants.VAcTypes.空調機器)
				{
					// 空調で旧カタログ表示指定がfalseならloadしない
					if (!IsLatest && !AppConfig.Current.GetValue("ACOldApplianceVisible", false))
					{
						return false;
					}
				}
                else if (VAcType == ModelConstants.VAcTypes.換気機器)
                {
					// 換気で旧カタログ表示指定がfalseならloadしない
					if (!IsLatest && !AppConfig.Current.GetValue("VOldApplianceVisible", false))
                    {
						return false;
                    }
                }

				return true;
			}
		}

		/// <summary>
		/// 文字列表現を返します。
		/// </summary>
		/// <returns>
		/// この機器情報を表す文字列。
		/// </returns>
		public override string ToString()
		{
			// A catalog without a maker still formats, with an empty leading field, e.g. " 空調
			// 2020/04" style output.
			var name = Maker != null ? Maker.Title : "";
			return string.Join(" ", name, EqTypeName, IssuedDate);
		}

		/// <summary>
		/// このインスタンスを指定した Object と並べ替え順序について比較し、このインスタンスが指定した Object より前に来るか、後に来るか、または 2 つの値が等価かを示す値を返します。
		/// </summary>
		/// <param name="other">このインスタンスと比較する Object。</param>
		/// <returns>
		/// 値				説明 
		/// -1				このインスタンスは value より前に置かれます。 
		/// 0				並べ替え順序において、このインスタンスは value と等価です。 
		/// 1				このインスタンスは value より後に置かれます。 
		/// </returns>
		public int CompareTo(ApplianceMakerCatalog other)
		{
			// Equal CreationDate gives 0, so sorting leaves ties in no defined order; Uid plays no
			// part in ordering.
			var cmp = 0;

			// null は常に小さな値とする

			if((object) other == null)
			{
				cmp = -1;
			}
			else if(CreationDate < other.CreationDate)
			{
				cmp = -1;
			}
			else if(CreationDate > other.CreationDate)
			{
				cmp = 1;
			}

			return cmp;
		}

		/// <summary>
		/// Excel から取得した機器カタログ格納行情報から ApplianceMakerCatalog インスタンスを作成します。
		/// </summary>
		/// <param name="reader">行データ情報格納クラス</param>
		/// <param name="args">任意の引数</param>
		/// <returns>作成したインスタンスを返します</returns>
		public static ApplianceMakerCatalog FromRowInfo(ExcelDBTools.RowInfo reader, object args)
		{
			var catalog = new ApplianceMakerCatalog();

			catalog.Maker = args as ApplianceMaker;

			// Guid.Parse and DateTime.Parse throw on a blank or malformed cell, so one bad row
			// aborts the whole sheet load.
			catalog.Uid = Guid.Parse(ExcelDBTools.ToStringValue(reader, "uid"));
			catalog.EntityFileName = ExcelDBTools.ToStringValue(reader, "entity_file_name");
			catalog.EqTypeName = ExcelDBTools.ToStringValue(reader, "eq_type_name");
			catalog.EqTypeKey = ExcelDBTools.ToStringValue(reader, "eq_type_key");
			catalog.IssuedDate = ExcelDBTools.ToStringValue(reader, "issued_date");
			catalog.CreationDate = DateTime.Parse(ExcelDBTools.ToStringValue(reader, "creation_date"));

			// Newer sheets carry a single v_ac_type column; older ones carry two booleans. Both
			// branches set VAcType and the two flags so either form of the sheet yields the same
			// state.
			if (reader.FieldNames.Contains("v_ac_type"))
			{
				var acType = ExcelDBTools.ToIntValue(reader, "v_ac_type");
				// An undefined integer, e.g. 99, leaves VAcType as None and both flags false.
				catalog.VAcType = ModelConstants.VAcTypes.None;
				if(Enum.IsDefined(typeof(ModelConstants.VAcTypes), acType))
				{
					catalog.VAcType = (ModelConstants.VAcTypes) acType;
				}

				catalog.VApplianceExists = (catalog.VAcType == ModelConstants.VAcTypes.換気機器);
				catalog.AcApplianceExists = (catalog.VAcType == ModelConstants.VAcTypes.空調機器);
			}
			else
			{
				catalog.VApplianceExists = ExcelDBTools.ToBoolValue(reader, "v_exists");
				catalog.AcApplianceExists = ExcelDBTools.ToBoolValue(reader, "ac_exists");

				// If an old row has both flags true, ventilation wins for VAcType while
				// AcApplianceExists stays true.
				if (catalog.VApplianceExists)
				{
					catalog.VAcType = ModelConstants.VAcTypes.換気機器;
				}
				else if (catalog.AcApplianceExists)
				{
					catalog.VAcType = ModelConstants.VAcTypes.空調機器;
				}
			}

			catalog.UpdateDate = DateTime.Parse(ExcelDBTools.ToStringValue(reader, "update_date"));

			return catalog;
		}

		/// <summary>
		/// ユーザー用のダミーカタログにするためのインスタンスを作成します。
		/// </summary>
		/// <param name="applianceMaker">カタログを登録するメーカー情報。</param>
		/// <param name="catalogUid">カタログの UID。</param>
		/// <param name="entityUid">対応するエンティティの UID。</param>
		/// <param name="eqTypeName">機器種別名称。</param>
		/// <param name="isVAppliance">換気機器なら true、空調機器なら false。</param>
		/// <returns>作成したインスタンス。</returns>
		public static ApplianceMakerCatalog CreateUserCatalog(ApplianceMaker applianceMaker, Guid catalogUid, Guid entityUid, string EqTypeName, bool isVAppliance)
		{
			// Reuses an existing catalog with the same Uid so repeated registration does not
			// create duplicates; only UpdateDate is refreshed and the other arguments are ignored
			// in that case.
			var item = applianceMaker.Catalogs.FirstOrDefault(value => value.Uid == catalogUid);
			if(item == null)
			{
				// The new instance is returned but not added to applianceMaker.Catalogs here; the
				// caller must register it.
				item = new ApplianceMakerCatalog()
				{
					Uid = catalogUid,
					EntityUid = entityUid,
					EqTypeName = EqTypeName,
					EqTypeKey = Guid.NewGuid().ToString(),		// 他と重ならないようGuid使う。
					IssuedDate = "－",
					CreationDate = DateTime.Now,
					VAcType = isVAppliance ? ModelConstants.VAcTypes.換気機器 : ModelConstants.VAcTypes.空調機器,
					UpdateDate = DateTime.Now,
					VApplianceExists = isVAppliance,
					AcApplianceExists = !isVAppliance,
					Maker = applianceMaker
				};
			}
			else
			{
				// 更新
				item.UpdateDate = DateTime.Now;
			}
			return item;
		}
	}
}
