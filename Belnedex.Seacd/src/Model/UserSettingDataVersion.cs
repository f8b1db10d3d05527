using Belnedex.CommonEntity;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// ユーザー設定データ保存バージョン　のモデルデータ
	/// </summary>
	[DataContract]
	public class UserSettingDataVersion
	{
		#region コンストラクタ ------
		public UserSettingDataVersion()
		{
			// Same shared initialization as used on deserialization, since DataContract
			// deserialization does not run this constructor.
			Initialize(default(StreamingContext));
		}

		/// <summary>
		/// インスタンス生成時の初期化
		/// </summary>
		/// <param name="context"></param>
		private void Initialize(StreamingContext context)
		{
		}

		/// <summary>
		/// 逆直列化 直前
		/// </summary>
		/// <param name="context">コンテキスト</param>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			Initialize(context);
		}

		/// <summary>
		/// 逆直列化 直後
		/// </summary>
		/// <param name="context">コンテキスト</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
		}
		#endregion / コンストラクタ ------


		#region プロパティ ------

		/// <summary>
		/// アプリケーション名
		/// </summary>
		[DataMember]
		public string AppName { get; set; }

		/// <summary>
		/// アプリケーションバージョン
		/// </summary>
		[DataMember]
		public Version AppVersion { get; set; }


		#endregion プロパティ ------

		#region public methods ---

		/// <summary>
		/// ファイルの保存
		/// </summary>
        public void SaveFile(string filePath)
        {
			// UserSettingDataVersion is passed explicitly as the known type for the JSON
			// serializer.
			var json = EntityBase.SerializeJson(this, new Type[]{
				typeof(UserSettingDataVersion),
			});

			// The file is written in UTF-8 and replaced if it already exists.
			File.WriteAllText(filePath, json, Encoding.UTF8);
        }

		/// <summary>
		/// jsonファイルの復元
		/// </summary>
		public static UserSettingDataVersion LoadData(string filePath)
		{
            // Reads and deserializes the whole file in one step; a missing or malformed file
            // surfaces as an exception from the call.
            return EntityBase.DeserializeJsonFile<UserSettingDataVersion>(filePath);
        }
		#endregion public methods ---

	}
}
