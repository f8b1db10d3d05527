/*
 * Describes settings for importing room data from delimited text: encoding, delimiter, newline,
 * header row count, and the ordered mapping of text columns to room fields. Also holds a container
 * that keeps these presets in TextDataImportPreset.json under the general master directory. A
 * preset whose Uid is empty is an unsaved editing slot, and DisplayName shows it as "*" plus its
 * name, or as "(なし)" when it has no name. LoadData reads the file and falls back to an empty list
 * on any error. SetEditPreset then adds a blank editing preset, and SaveData removes such a preset
 * before writing and adds one back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using Belnedex.CommonEntity;

using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// テキストデータインポートプリセットのデータ
    /// </summary>
    [DataContract]
    public class TextDataImportPreset
    {
        public enum CharacterCodes
        {
            [Display(Name = "シフトJIS")]
            シフトJIS,

            [Display(Name = "UTF-8")]
            UTF8,
        }

        public enum Delimiters
        {
            カンマ,

            タブ,
        }

        public enum NewLineCodes
        {
            [Display(Name = "CR+LF")]
            CRLF,

            [Display(Name = "LF")]
            LF,

            [Display(Name = "CR")]
            CR,
        }

        /// <summary>
        /// Room fields that an imported text column can map to. The Display name gives each label
        /// with its unit, and なし is the entry with no field.
        /// </summary>
        public enum ImportRoomCols
        {
            [Display(Name = "(なし)")]
            なし,

            [Display(Name = "階")]
            階,

            [Display(Name = "室番号")]
            室番号,

            [Display(Name = "室名")]
            室名,

            [Display(Name = "面積[m²]")]
            面積,

            [Display(Name = "空調室")]
            空調室,

            [Display(Name = "階高[m]")]
            階高,

            [Display(Name = "天井高[m]")]
            天井高,

            [Display(Name = "室容積[m³]")]
            室容積,

            [Display(Name = "換気方式")]
            換気方式,

            [Display(Name = "人員密度[人/m²]")]
            人員密度,

            [Display(Name = "人員")]
            人員,

            [Display(Name = "一人当たりの外気量[m³/h・人]")]
            一人当たりの外気量,

            [Display(Name = "換気回数[回/h]")]
            換気回数,

            [Display(Name = "一人当たりの占有面積[m²]")]
            一人当たりの占有面積,

            [Display(Name = "必要換気量[m³/h]")]
            必要換気量,

            [Display(Name = "設計換気量[m³/h]")]
            設計換気量,

            [Display(Name = "空調負荷区分")]
            空調負荷区分,

            [Display(Name = "夏期乾球温度[℃]")]
            夏期乾球温度,

            [Display(Name = "夏期相対湿度[%]")]
            夏期相対湿度,

            [Display(Name = "冬期乾球温度[℃]")]
            冬期乾球温度,

            [Display(Name = "冬期相対湿度[%]")]
            冬期相対湿度
        }

        /// <summary>
        /// The empty Uid marks this blank preset as the editing slot. By default it reads Shift
        /// JIS, comma-separated text with CR+LF line ends and no header rows.
        /// </summary>
        public TextDataImportPreset()
        {
            this.Uid = default(Guid);
            this.CharacterCode = CharacterCodes.シフトJIS;
            this.Delimiter = Delimiters.カンマ;
            this.NewLineCode = NewLineCodes.CRLF;
            this.HeaderRowCount = MinHeaderCount;
            this.RoomColList = new List<ImportRoomCols>();
        }

        /// <summary>
        /// Every preset made this way gets a new Uid. headerRowCount is parsed with int.Parse, so
        /// text that is not a number throws, and the result is not checked against MinHeaderCount
        /// or MaxHeaderCount.
        /// </summary>
        public TextDataImportPreset(string name, CharacterCodes? characterCode, Delimiters? delimiter, NewLineCodes? newLineCode, string headerRowCount, List<ImportRoomCols> roomColList)
        {
            this.Uid = Guid.NewGuid();
            this.Name = name;
            this.CharacterCode = characterCode;
            this.Delimiter = delimiter;
            this.NewLineCode = newLineCode;
            this.HeaderRowCount = int.Parse(headerRowCount);
            this.RoomColList = roomColList;
        }

        /// <summary>
        /// Copies every field, including Uid. RoomColList is assigned by reference, so the copy and
        /// the source share one list.
        /// </summary>
        public TextDataImportPreset(TextDataImportPreset preset)
        {
            this.Uid = preset.Uid;
            this.Name = preset.name;
            this.CharacterCode = preset.CharacterCode;
            this.Delimiter = preset.Delimiter;
            this.NewLineCode = preset.NewLineCode;
            this.HeaderRowCount = preset.HeaderRowCount;
            this.RoomColList = preset.RoomColList;
        }

        public const int MinHeaderCount = 0;

        public const int MaxHeaderCount = 10;

        public const string EditPresetName = "(なし)";

        private string name;

        [DataMember]
        public Guid Uid { get; set; }

        [DataMember]
        public Guid BeforeEditUid { get; set; }

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Empty Uid with a name that is not blank gives "*" plus the name. Empty Uid with a blank
        /// name gives "(なし)". Any other Uid gives the name as it is.
        /// </summary>
        public string DisplayName => Uid == Guid.Empty ? !string.IsNullOrWhiteSpace(name) ? $"*" + name : EditPresetName : name;

        [DataMember]
        public CharacterCodes? CharacterCode { get; set; }

        [DataMember]
        public Delimiters? Delimiter { get; set; }

        [DataMember]
        public NewLineCodes? NewLineCode { get; set; }

        [DataMember]
        public int HeaderRowCount { get; set; }

        [DataMember]
        public List<ImportRoomCols> RoomColList { get; set; }

        [DataMember]
        public bool IsEdit { get; set; }

        /// <summary>
        /// Leaves Uid and Name untouched. headerRowCount is parsed the same way as in the
        /// constructor and throws on text that is not a number.
        /// </summary>
        public void Update(CharacterCodes? characterCode, Delimiters? delimiter, NewLineCodes? newLineCode, string headerRowCount, List<ImportRoomCols> roomColList)
        {
            this.CharacterCode = characterCode;
            this.Delimiter = delimiter;
            this.NewLineCode = newLineCode;
            this.HeaderRowCount = int.Parse(headerRowCount);
            this.RoomColList = roomColList;
        }
    }

    /// <summary>
    /// テキストデータインポートプリセットデータのコレクション
    /// </summary>
    [DataContract]
    public class TextDataImportPresetContainer : EntityBase
    {
        [DataMember]
        public ObservableCollection<TextDataImportPreset> Items { get; set; }

        /// <summary>
        /// The path is fixed at construction from Root.Current.GeneralMasterDirPath.
        /// </summary>
        private readonly string filePath;

        public TextDataImportPresetContainer()
        {
            // Jsonファイルパス
            this.filePath = Path.Combine(Root.Current.GeneralMasterDirPath, "TextDataImportPreset.json");
        }

        /// <summary>
        /// データの読み込み
        /// </summary>
        public void LoadData()
        {
            // 初期化
            this.Items = new ObservableCollection<TextDataImportPreset>();

            try
            {
                // A missing file or bad JSON leaves the empty collection set just above.
                this.Items = DeserializeJsonFile<TextDataImportPresetContainer>(this.filePath).Items;
            }
            catch
            {
            }
            this.SetEditPreset();
        }

        /// <summary>
        /// データの書き込み
        /// </summary>
        public void SaveData()
        {
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                // Creates the general master directory, which is the folder filePath lies in.
                Directory.CreateDirectory(Root.Current.GeneralMasterDirPath);
            }

            // 編集データは除く
            this.Items.Remove(this.Items.FirstOrDefault(item => item.Uid.Equals(Guid.Empty) && !item.IsEdit));
            var json = this.SerializeJson();
            File.WriteAllText(this.filePath, json, Encoding.UTF8);
            
            // Adds the editing slot back after the write, so the on-screen list keeps it.
            SetEditPreset();
        }

        // デフォルトの編集用プリセットを作成
        private void SetEditPreset()
        {
            // An empty list gets a fresh collection holding one blank preset. Otherwise a blank
            // preset is inserted at index 0 when no item has IsEdit set.
            if (!this.Items.Any())
            {
                this.Items = new ObservableCollection<TextDataImportPreset>();
                this.Items.Add(new TextDataImportPreset());
            }
            else 
            {
                if(!this.Items.Any(item => item.IsEdit))
                {
                    this.Items.Insert(0, new TextDataImportPreset());
                }
            }
        }
    }
}
