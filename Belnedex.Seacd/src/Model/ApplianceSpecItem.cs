/*
 * Describes one spec field of an appliance: its key, UID, group, name, unit, value type, read-only
 * flag and, for string values, a delimiter-separated list of input choices. Every persisted setter
 * goes through DoRecordServer.SetNewValue. InputTexts and TextDelimiter clear the cached split
 * list when that call returns true, and InputTextList rebuilds it on the next read. FromRowInfo
 * fills one instance from a row of the Excel item sheet.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Collections.Generic;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// 機器スペック項目情報を表します。
	/// </summary>
	[DataContract]
	public class ApplianceSpecItem : EntityKeyBase<ApplianceSpecItemKeys>
	{
		/// <summary>
		/// 既定のテキスト区切り文字。
		/// </summary>
		const string defaultTextDelimiter = "|";

		#region コンストラクタ

		/// <summary>
		/// ApplianceSpecItemクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceSpecItem()
		{
			Initialize(default(StreamingContext));
		}

		void Initialize(StreamingContext context)
		{
			// Assigned straight to the field, bypassing the setter. Because this also runs from
			// OnDeserializing, data that lacks a TextDelimiter member still ends up with "|".
			textDelimiter = defaultTextDelimiter;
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

		#endregion

		/// <summary>
		/// Starts as Guid.Empty until FromRowInfo or a caller sets it.
		/// </summary>
		Guid uid = Guid.Empty;
		/// <summary>
		/// UID を取得、設定します。
		/// このフィールドは不変(Immutable)です。
		/// </summary>
		[DataMember]
		public Guid Uid
		{
			get { return uid; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, uid, obj => uid = obj, obj => uid = obj)); }
		}

		string groupName;
		/// <summary>
		/// グループ名を取得、設定します。
		/// </summary>
		[DataMember]
		public string GroupName
		{
			get { return groupName; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, groupName, obj => groupName = obj, obj => groupName = obj)); }
		}

		string name;
		/// <summary>
		/// 名前を取得、設定します。
		/// </summary>
		[DataMember]
		public string Name
		{
			get { return name; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, name, obj => name = obj, obj => name = obj)); }
		}

		string unitName;
		/// <summary>
		/// 単位名を取得、設定します。
		/// </summary>
		[DataMember]
		public string UnitName
		{
			get { return unitName; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, unitName, obj => unitName = obj, obj => unitName = obj)); }
		}

		string valueType;
		/// <summary>
		/// 値の型名を取得、設定します。
		/// </summary>
		[DataMember]
		public string ValueType
		{
			get { return valueType; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, valueType, obj => valueType = obj, obj => valueType = obj)); }
		}

		string inputTexts;
		/// <summary>
		/// 値が string の場合、入力時に表示するテキスト群を取得、設定します。
		/// text1|text2|text3…… という形式となります。
		/// 取得するときは、自動的に分割して返却します。
		/// </summary>
		[DataMember]
		public string InputTexts
		{
			get { return inputTexts; }
			set
			{
				// The cached list is dropped only when SetNewValue returns true; otherwise the
				// existing split is kept.
				if (DoRecordServer.SetNewValue(new DoRecordValue<string>(value, inputTexts, obj => inputTexts = obj, obj => inputTexts = obj)))
				{
					inputTextList = null;
				}
			}
		}

		List<string> inputTextList;
		/// <summary>
		/// InputTexts を区切り文字で分割した文字列群を取得します。
		/// string 値の入力時にユーザーに提示する値の候補として利用できます。
		/// </summary>
		public IReadOnlyList<string> InputTextList
		{
			get
			{
				// A null or whitespace InputTexts returns null, not an empty list.
				// StringSplitOptions.None keeps empty pieces: "A|B||C" with "|" gives four
				// entries, "A", "B", "" and "C".
				if(!string.IsNullOrWhiteSpace(InputTexts) && inputTextList == null)
				{
					inputTextList = new List<string>(InputTexts.Split(new string[] { TextDelimiter }, StringSplitOptions.None));
				}
				return inputTextList;
			}
		}

		string textDelimiter;
		/// <summary>
		/// InputTexts を規定する区切り文字を取得、設定します。
		/// 設定しない場合は defaultTextDelimiter
		/// </summary>
		[DataMember]
		public string TextDelimiter
		{
			get { return textDelimiter; }
			set {
				// 文字列が定義されていない場合は既定値を設定
				var newText = (value != null && value.Length > 0) ? value : defaultTextDelimiter;
				if (DoRecordServer.SetNewValue(new DoRecordValue<string>(newText, textDelimiter, obj => textDelimiter = obj, obj => textDelimiter = obj)))
				{
					// 文字列設定は変化したのでクリア
					inputTextList = null;
				}
			}
		}

		bool isReadOnly;
		/// <summary>
		/// True:入力不可、False:入力可、を取得、設定します。
		/// </summary>
		[DataMember]
		public bool IsReadOnly
		{
			get { return isReadOnly; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isReadOnly, obj => isReadOnly = obj, obj => isReadOnly = obj)); }
		}

		public static ApplianceSpecItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
		{
			var item = new ApplianceSpecItem();

			// new Guid on the next line throws FormatException if the uid cell is not a valid GUID
			// string.
			item.Key = ExcelDBTools.ToEnumValue<ApplianceSpecItemKeys>(reader, "key");
			item.Uid = new Guid(ExcelDBTools.ToStringValue(reader, "uid"));
			item.Name = ExcelDBTools.ToStringValue(reader, "name");
			item.GroupName = ExcelDBTools.ToStringValue(reader, "group_name");
			item.UnitName = ExcelDBTools.ToStringValue(reader, "unit_name");
			item.ValueType = ExcelDBTools.ToStringValue(reader, "value_type");
			// InputTexts is set before TextDelimiter, but the order does not matter: either change
			// clears the cache, and the split happens only on the next read of InputTextList.
			item.InputTexts = ExcelDBTools.ToStringValue(reader, "input_texts");
			item.TextDelimiter = ExcelDBTools.ToStringValue(reader, "text_delimiter");
			item.IsReadOnly = ExcelDBTools.ToBoolValue(reader, "is_read_only");

			return item;
		}

	}
}
