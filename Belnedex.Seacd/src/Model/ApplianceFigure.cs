/*
 * Describes where one appliance group's drawing files live and turns file names into full paths.
 * Instances come from an Excel row through FromRowInfo, with the figure folder passed in as args,
 * or from CreateUserFigure for user-added figures. Every path getter builds on GetDirPath, so
 * FigureDirPath must be set before any path is asked for. The bitmap is loaded lazily from the
 * image path and kept once it loads.
 */
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using System.IO;
using System.Drawing;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// アプライアンス図面情報を表します。
	/// </summary>
	[DataContract]
	public class ApplianceFigure : EntityKeyBase<string>
	{
		/// <summary>
		/// 図面格納フォルダパスを取得、設定します。
		/// </summary>
		public string FigureDirPath { get; set; }
		
		#region コンストラクタ

		/// <summary>
		/// ApplianceFigureクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceFigure()
		{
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

		#region プロパティ

		/// <summary>
		///  FigureDirPath からの相対パスとして扱われるサブディレクトリ名を取得、設定します。
		/// FigureDirPath == SubDirName の場合は、FigureDirPath が直下のディレクトリ名となります。
		/// </summary>
		[DataMember]
		public string SubDirName { get; protected set; }

		/// <summary>
		///  換気設備用平面図ファイル名。
		/// </summary>
		[DataMember]
		public string DxfFileNameV { get; protected set; }

		/// <summary>
		/// 空気調和設備用平面図ファイル名。
		/// </summary>
		[DataMember]
		public string DxfFileNameAC { get; protected set; }

		/// <summary>
		/// 図面イメージファイル名。
		/// </summary>
		[DataMember]
		public string ImageFileName { get; protected set; }

		#endregion

		#region メソッド

		/// <summary>
		/// Joins SubDirName onto FigureDirPath only when it is non-null and non-empty. For example,
		/// "C:\fig" with "A" gives "C:\fig\A", while a null SubDirName returns "C:\fig" unchanged.
		/// </summary>
		public string GetDirPath()
		{
			var basePath = FigureDirPath;

			// 相対パスのサブフォルダを考慮
			if(SubDirName != null && SubDirName.Length > 0)
			{
				basePath = Path.Combine(FigureDirPath, SubDirName);
			}

			return basePath;
		}

		/// <summary>
		/// Returns null for a null or whitespace name, so callers can tell "no ventilation drawing"
		/// apart from a directory path.
		/// </summary>
		public string GetDxfFilePathV()
		{
			string figurePath = null;
			if(!string.IsNullOrWhiteSpace(DxfFileNameV))
			{
				figurePath = GetDxfFilePath(DxfFileNameV);
			}

			return figurePath;
		}

		public string GetDxfFilePathAC()
		{
			string figurePath = null;
			if(!string.IsNullOrWhiteSpace(DxfFileNameAC))
			{
				figurePath = GetDxfFilePath(DxfFileNameAC);
			}

			return figurePath;
		}

		/// <summary>
		/// Unlike the V and AC wrappers, this does no blank check on the name it is given.
		/// </summary>
		public string GetDxfFilePath(string dxfFileName)
		{
			return Path.Combine(GetDirPath(), dxfFileName);
		}

		public string GetImageFilePath()
		{
			// Like the DXF getters, blank names give null rather than the bare directory path.
			if(string.IsNullOrWhiteSpace(ImageFileName))
			{
				return null;
			}
			return Path.Combine(GetDirPath(), ImageFileName);
		}

		Bitmap figureBitmap = null;
		public Bitmap FigureBitmap
		{
			get
			{
				// A null field covers both "not loaded yet" and "could not load". A missing file
				// or a failed load therefore leaves it null, and the next read tries again.
				if(figureBitmap == null)
				{
					var figurePath = GetImageFilePath();
					if (figurePath != null)
					{
						try
						{
							if (File.Exists(figurePath))
							{
								figureBitmap = new Bitmap(figurePath);
							}
						}
						catch
						{
							// 例外になってもスルー
						}
					}
				}

				return figureBitmap;
			}
		}

		public static ApplianceFigure FromRowInfo(ExcelDBTools.RowInfo reader, object args)
		{
			// The untyped args from the sheet loader must be a string or null, since a direct cast
			// of any other type throws InvalidCastException.
			return FromRowInfo(reader, (string)args);
		}
		
		static ApplianceFigure FromRowInfo(ExcelDBTools.RowInfo reader, string figureDirPath)
		{
			var figure = new ApplianceFigure();

			// The folder comes from the caller and not from the row, so the same sheet can be read
			// against different base folders.
			figure.FigureDirPath = figureDirPath;

			figure.Key = ExcelDBTools.ToStringValue(reader, "group_key");
			figure.SubDirName = ExcelDBTools.ToStringValue(reader, "sub_dir_name");
			figure.DxfFileNameV= ExcelDBTools.ToStringValue(reader, "dxf_file_name_v");
			figure.DxfFileNameAC = ExcelDBTools.ToStringValue(reader, "dxf_file_name_ac");
			figure.ImageFileName = ExcelDBTools.ToStringValue(reader, "image_file_name");

			return figure;
		}

		public static ApplianceFigure CreateUserFigure(MasterData master, string groupKey, string dxfFilePathV, string dxfFilePathAC, string imageFileName)
		{
			// SubDirName is left null here, so GetDirPath resolves these files directly under the
			// maker container's FigureDirPath. Only the file-name part of each DXF path is kept.
			var entity = new ApplianceFigure()
			{
				Key = groupKey,
				FigureDirPath = master.ApplianceMakerContainer.FigureDirPath,
				DxfFileNameV = FileTools.GetFileName(dxfFilePathV),
				DxfFileNameAC = FileTools.GetFileName(dxfFilePathAC),
				ImageFileName = imageFileName
			};
			return entity;
		}

		#endregion
	}
}
