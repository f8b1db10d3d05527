/*
 * Holds application settings as a string-to-string dictionary persisted as a JSON file, with file
 * access guarded by a named mutex built from a header plus the file's name. Typed GetValue and
 * SetValue overloads convert through strings, and SetValues/GetValues store a sequence as one JSON
 * string under a single key. A change that alters the dictionary clears IsSaved, and SaveFile
 * writes only when IsSaved is false or the file is absent. LoadFile returns a fresh empty config
 * bound to the same path when the file is missing, the lock is not obtained or reading fails.
 */
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// アプリ設定ファイルに保存する情報を保持するクラス
    /// </summary>
    [DataContract()]
    public class AppConfig
    {
        /// <summary>
        /// 編集中の情報を取得、設定する
        /// </summary>
        public static AppConfig Current { get; set; }

        /// <summary>
        /// 上書き保存が必要な状態か否かを取得する。
        /// </summary>
        public bool IsSaved { get; set; } = true;

        /// <summary>
        /// Neither field is a data member, so both are absent from the JSON; LoadFile sets them
        /// again after deserialization so SaveFile can rebuild the same mutex name.
        /// </summary>
        private string mutexLockHeaderName;
        private int mutexLockTimeout;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mutexLockHeaderName">
        /// アプリ設定ファイル名：{0}_ + アプリ設定ファイル名
        /// </param>
        /// <param name="mutexLockTimeout">mutexのロック待ち時間</param>
        /// <param name="filePath">アプリ設定ファイルのファイルパスを設定する</param>
        public AppConfig(string mutexLockHeaderName, int mutexLockTimeout, string filePath)
        {
            // Initialize runs before the fields are assigned, giving a new instance an empty
            // dictionary and IsSaved true.
            this.Initialize(new StreamingContext());

            this.mutexLockHeaderName = mutexLockHeaderName;
            this.mutexLockTimeout = mutexLockTimeout;
            this.FilePath = filePath;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">ストリーミング コンテキスト。デシリアライズ時に必要なので付けています。</param>
        private void Initialize(StreamingContext context)
        {
            // Called from the constructor and from OnDeserializing; the data contract serializers
            // create objects without running constructors or field initializers, so this is where
            // Config and IsSaved get their starting values before stored members are read.
            this.Config = new Dictionary<string, string>();
            this.IsSaved = true;
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        /// <summary>
        /// アプリケーションの設定情報を取得、設定する。
        /// </summary>
        [DataMember()]
        private Dictionary<string, string> Config { get; set; }

        /// <summary>アプリ設定ファイルのファイルパスを取得する</summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// アプリ設定ファイルを読み込む
        /// </summary>
        /// <param name="mutexLockHeaderName">
        /// アプリ設定ファイル名：{0}_ + アプリ設定ファイル名
        /// </param>
        /// <param name="mutexLockTimeout">mutexのロック待ち時間を設定する</param>
        /// <param name="filePath">アプリ設定ファイルのファイルパスを設定する</param>
        /// <returns>アプリ設定情報を返す</returns>
        public static AppConfig LoadFile(string mutexLockHeaderName, int mutexLockTimeout, string filePath)
        {
            AppConfig appConfig = null;

            // The mutex name joins the header with the file name only, e.g. header "Seacd_" and
            // path "C:\cfg\app.json" give "Seacd_app.json", so the same file name in two folders
            // shares one lock.
            var mutex = MutexTools.Lock(mutexLockHeaderName + Path.GetFileName(filePath), mutexLockTimeout);
            // When Lock returns null the file is not read, and the else branch below creates a
            // fresh config.
            if (mutex != null)
            {
                try
                {
                    if (File.Exists(filePath))
                    {
                        // Any exception from reading or parsing is caught, leaving appConfig null
                        // so the fresh-config branch is taken; the mutex is released after the try
                        // either way.
                        appConfig = EntityBase.DeserializeJsonFile<AppConfig>(filePath);
                    }
                }
                catch
                {
                }
                MutexTools.Unlock(ref mutex);
            }

            if (appConfig != null)
            {
                // Restores the members that are not serialized: the path and the two mutex
                // settings.
                appConfig.FilePath = filePath;
                appConfig.mutexLockHeaderName = mutexLockHeaderName;
                appConfig.mutexLockTimeout = mutexLockTimeout;
            }
            else
            {
                appConfig = new AppConfig(mutexLockHeaderName, mutexLockTimeout, filePath);
            }
            return appConfig;
        }

        /// <summary>
        /// アプリ設定ファイルを保存する
        /// </summary>
        public void SaveFile()
        {
            // Writes only when there are unsaved changes or the file does not exist yet, so the
            // first SaveFile after a fresh config creates the file even though IsSaved is still
            // true.
            if (!this.IsSaved || !File.Exists(this.FilePath))
            {
                Mutex mutex = MutexTools.Lock(mutexLockHeaderName + Path.GetFileName(this.FilePath), mutexLockTimeout);
                if (mutex != null)
                {
                    try
                    {
                        string dirPath = Path.GetDirectoryName(this.FilePath);
                        // Creates the parent folder on first save so WriteAllText does not fail on
                        // a missing directory.
                        if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
                        string json = EntityBase.SerializeJson(this, null);
                        File.WriteAllText(this.FilePath, json, Encoding.UTF8);
                        // Reached only after a successful write; a failed lock or write leaves
                        // IsSaved unchanged.
                        this.IsSaved = true;
                    }
                    catch
                    {
                    }

                    MutexTools.Unlock(ref mutex);
                }
            }
        }

        /// <summary>
        /// アプリケーションの設定情報に指定された名前が存在するか否かを取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <returns>存在すればtrue、なければfalseを指定する</returns>
        public bool ExistName(string name)
        {
            // Keys use the dictionary's default string comparer, so names are case-sensitive; a
            // null name throws ArgumentNullException.
            return this.Config.ContainsKey(name);
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public int GetValue(string name, int defaultValue)
        {
            int value = defaultValue;
            // Looks the text up through the string overload with a null default, so only a missing
            // key returns defaultValue; present text goes through int.TryParse in the current
            // culture.
            string items = GetValue(name, (string)null);
            if (items != null)
            {
                int.TryParse(items, out value);
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public float GetValue(string name, float defaultValue)
        {
            float value = defaultValue;
            string items = GetValue(name, (string)null);
            // Same pattern as the int overload; SetValue(string, float) writes with ToString() in
            // the current culture, so both sides use the same culture's number format.
            if (items != null)
            {
                float.TryParse(items, out value);
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public double GetValue(string name, double defaultValue)
        {
            double value = defaultValue;
            string items = GetValue(name, (string)null);
            if (items != null)
            {
                double.TryParse(items, out value);
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public decimal GetValue(string name, decimal defaultValue)
        {
            decimal value = defaultValue;
            string items = GetValue(name, (string)null);
            if (items != null)
            {
                decimal.TryParse(items, out value);
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public bool GetValue(string name, bool defaultValue)
        {
            bool value = defaultValue;
            string items = GetValue(name, (string)null);
            if (items != null)
            {
                // bool.TryParse accepts "True" or "False" in any letter case, which matches what
                // SetValue(string, bool) writes.
                bool.TryParse(items, out value);
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <typeparam name="T">データ型を指定する</typeparam>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public IEnumerable<T> GetValues<T>(string name, IEnumerable<T> defaultValue = null)
        {
            IEnumerable<T> values = defaultValue;
            // The stored text must be JSON as written by SetValues<T>; a missing key, or a
            // deserialization that yields null, keeps defaultValue.
            if (Config.ContainsKey(name))
            {
                string items = Config[name];
                IEnumerable<T> itemsValues = EntityBase.DeserializeJsonString<IEnumerable<T>>(items, null);
                if (itemsValues != null)
                {
                    values = itemsValues;
                }
            }
            return values;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する（存在しなければnull）
        /// </summary>
        public string GetValue(string name)
        {
            // Calls the string overload with a null default, so an absent name returns null, and
            // so does a stored null.
            return GetValue(name, (string)null);
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を指定の型で取得する（存在しないか変換できなければデフォルト値）
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            // Used for types without a dedicated overload; calls such as GetValue(name, true) or
            // GetValue(name, "") bind to the non-generic bool and string overloads instead.
            string text = GetValue(name, (string)null);
            if (text == null)
            {
                return defaultValue;
            }
            try
            {
                // Convert.ChangeType parses the text in the current culture; "12" with T = int
                // gives 12, while "abc" fails into the catch and returns defaultValue.
                return (T)Convert.ChangeType(text, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前の値を取得する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="defaultValue">指定の名前が存在しない場合に指定のデフォルト値を指定する。</param>
        /// <returns>アプリケーションの設定情報から指定の名前の値を返す</returns>
        public string GetValue(string name, string defaultValue)
        {
            string value = defaultValue;
            // The raw dictionary lookup every typed getter funnels into; a stored null is returned
            // as null, not replaced by defaultValue.
            if (Config.ContainsKey(name))
            {
                value = Config[name];
            }
            return value;
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, int value)
        {
            // Numbers and bools are stored as their ToString() text through the string overload,
            // so re-setting the same value leaves IsSaved untouched.
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, float value)
        {
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, double value)
        {
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, decimal value)
        {
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, bool value)
        {
            SetValue(name, value.ToString());
        }
        
        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <typeparam name="T">データ型を指定する</typeparam>
        /// <param name="name">設定名を指定する</param>
        /// <param name="items">設定する値を指定する。</param>
        public void SetValues<T>(string name, IEnumerable<T> items)
        {
            // The sequence becomes one JSON string under the name, with IEnumerable<T> passed as
            // the known type; read it back with GetValues<T> using the same T.
            string itemsJson = EntityBase.SerializeJson(items, new Type[] { typeof(IEnumerable<T>) });
            SetValue(name, itemsJson);
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        public void SetValue(string name, string value)
        {
            // Passes isNullRemove false, so a null value is stored as a null entry rather than
            // removing the key.
            SetValue(name, value, false);
        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前で値を設定する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        /// <param name="value">設定する値を指定する。</param>
        /// <param name="isNullRemove">設定する値がnullの場合に登録を解除する場合はtrue、解除しない場合はfalseを指定する。(省略時はfalse)</param>
        public void SetValue(string name, string value, bool isNullRemove)
        {
            // With isNullRemove true and a null value the key is removed, and Remove clears
            // IsSaved only if the key existed.
            if (isNullRemove && value == null)
            {
                Remove(name);
            }
            else if (!Config.ContainsKey(name))
            {
                // A new key, including one added with a null value, marks the config unsaved.
                Config.Add(name, value);
                IsSaved = false;
                return;
            }
            else if (Config[name] != value)
            {
                // Only a different string replaces the stored one and marks it unsaved; an
                // identical value falls through with nothing changed.
                Config[name] = value;
                IsSaved = false;
                return;
            }

        }

        /// <summary>
        /// アプリケーションの設定情報から指定の名前を削除する
        /// </summary>
        /// <param name="name">設定名を指定する</param>
        public void Remove(string name)
        {
            // Removing an absent name is a no-op and does not touch IsSaved.
            if (Config.ContainsKey(name))
            {
                Config.Remove(name);
                IsSaved = false;
            }
        }

    }
}
