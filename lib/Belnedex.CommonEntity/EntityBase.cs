/*
 * Gives every persisted entity a deep copy, a JSON form and a zip-file form. SaveFile writes the
 * entity's JSON as the single entry Data.json of a new archive; the LoadFile overloads read that
 * entry back, either straight from the archive or after extracting it to a folder. All JSON goes
 * through one static settings object whose resolver turns types marked with either data-contract
 * attribute into opt-in contracts. Only DataMember fields and properties, private ones included,
 * are written, objects are made without constructors, and the four serialization callbacks are
 * called. Members and callbacks of such a type are looked up on its first write or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Belnedex.DoRecord;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// エンティティの基底: DataContract による複製と、JSON による文字列化・ファイル保存と読込。
    /// ファイルは zip 書庫で、エンティティの JSON を <see cref="DataEntryName"/> に持つ。
    /// JSON は Newtonsoft.Json で書く: DataContract と SeacdDataContract の型 (基底クラスに付いたものも) は
    /// DataMember を付けたメンバー (非公開のフィールドも) を書き、読むときは DataContractSerializer と同じく
    /// コンストラクタを呼ばずに作って OnDeserializing/OnDeserialized を呼ぶ。
    /// </summary>
    [DataContract]
    public abstract class EntityBase : DoRecordEntity
    {
        /// <summary>ファイル (zip 書庫) 内のデータ本体の名前</summary>
        public const string DataEntryName = "Data.json";

        /// <summary>画面などが付ける任意の情報 (文字列の目印だけを保存する: 利用者の機器マスターの種別など)</summary>
        public object Tag { get; set; }

        /// <summary>
        /// Tag is saved only when it holds a string. Any other object yields null here and, with
        /// EmitDefaultValue false, no Tag member at all, so it is gone after a reload. Reading sets
        /// Tag to the string.
        /// </summary>
        [DataMember(Name = "Tag", EmitDefaultValue = false)]
        private string TagText
        {
            get { return this.Tag as string; }
            set { this.Tag = value; }
        }

        /// <summary>
        /// Stays null until Keys is read. A null field is not written, but once Keys has been read,
        /// an empty dictionary is.
        /// </summary>
        [DataMember(Name = "Keys", EmitDefaultValue = false)]
        private Dictionary<string, string> keys;

        /// <summary>名前付きの追加情報 (取込順など、保存する)</summary>
        public Dictionary<string, string> Keys
        {
            // Created on demand because deserialization builds objects without constructors or
            // field initializers, so the field can be null after a load.
            get { return this.keys ?? (this.keys = new Dictionary<string, string>()); }
        }

        /// <summary>
        /// DataContract で複製する (同じ型の新しいインスタンス)。
        /// </summary>
        public T DeepClone<T>() where T : EntityBase
        {
            // The cast throws InvalidCastException when this instance is not a T.
            return (T)EntityExtensions.DeepClone<EntityBase>(this);
        }

        /// <summary>
        /// ファイル (zip 書庫) に保存する。
        /// </summary>
        public virtual void SaveFile(string filePath)
        {
            // The JSON is built before the file is opened, so a serialization error leaves an
            // existing file untouched.
            string json = this.SerializeJson();
            // FileMode.Create overwrites an existing file.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
            {
                var entry = archive.CreateEntry(DataEntryName);
                // The writer closes inside the archive's scope, so the entry is complete before
                // the archive writes its directory on disposal. The text is UTF-8 without a byte
                // order mark.
                using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                {
                    writer.Write(json);
                }
            }
        }

        /// <summary>
        /// ファイル (zip 書庫) を読み込む。書庫でなければ InvalidDataException。
        /// </summary>
        public static T LoadFile<T>(string filePath)
        {
            // ZipFile.OpenRead throws InvalidDataException when the file is not a zip archive.
            using (var archive = ZipFile.OpenRead(filePath))
            {
                var entry = archive.GetEntry(DataEntryName);
                if (entry == null)
                {
                    // An archive without the data entry gets the same exception type as a
                    // non-archive.
                    throw new InvalidDataException(DataEntryName + " がありません: " + filePath);
                }
                // Encoding.UTF8 also reads text that starts with a byte order mark.
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return DeserializeJsonString<T>(reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// ファイル (zip 書庫) をフォルダに展開して読み込む。
        /// </summary>
        /// <param name="extractDirPath">展開先フォルダ (null なら一時フォルダを作る)</param>
        /// <param name="zipArchiveDirPath">展開したフォルダ</param>
        public static T LoadFile<T>(string filePath, string extractDirPath, out string zipArchiveDirPath)
        {
            // Without extractDirPath, a new randomly named folder under the temp path is used. The
            // folder is not removed here; its path goes back through zipArchiveDirPath.
            zipArchiveDirPath = extractDirPath ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(zipArchiveDirPath);
            // ExtractToDirectory does not overwrite, so a folder that already holds these files
            // makes it throw.
            ZipFile.ExtractToDirectory(filePath, zipArchiveDirPath);
            return DeserializeJsonFile<T>(Path.Combine(zipArchiveDirPath, DataEntryName));
        }

        /// <summary>このエンティティを JSON 文字列にする</summary>
        public string SerializeJson()
        {
            return SerializeJson(this, null);
        }

        /// <summary>JSON 文字列にする (knownTypes は型の名前を書かないので要らない)</summary>
        public static string SerializeJson(object obj, Type[] knownTypes = null)
        {
            // knownTypes is not used: no type names are written, and on reading the requested type
            // decides what is created.
            return JsonConvert.SerializeObject(obj, JsonSettings);
        }

        /// <summary>JSON 文字列から作る (knownTypes は型の名前を書かないので要らない)</summary>
        public static T DeserializeJsonString<T>(string json, Type[] knownTypes = null)
        {
            return JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        /// <summary>JSON 文字列から指定の型で作る</summary>
        internal static object DeserializeJsonString(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, JsonSettings);
        }

        /// <summary>JSON ファイルから作る</summary>
        public static T DeserializeJsonFile<T>(string filePath, Type[] knownTypes = null)
        {
            // Reads the whole file as UTF-8 and parses it like a string.
            return DeserializeJsonString<T>(File.ReadAllText(filePath, Encoding.UTF8), knownTypes);
        }

        /// <summary>
        /// One shared resolver instance caches contracts, so each type's contract, including its
        /// lazily filled member list, is built once per process. Replace makes a read assign new
        /// collections and objects instead of filling existing ones. MicrosoftDateFormat writes
        /// dates in the /Date(...)/ form.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DataContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
        };

        /// <summary>
        /// DataContract/SeacdDataContract の型を DataMember だけの契約にし、コンストラクタを呼ばずに作る。
        /// メンバーとコールバックは DataContractSerializer と同じく属性で、その型の値を初めて読み書きするときに探す
        /// (Newtonsoft.Json の既定は空の一覧の要素の型まで先に調べ、Mono では WPF の型を持つ型がそこで読めなくなる)。
        /// </summary>
        private sealed class DataContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Types outside data contracts keep the default Newtonsoft.Json contract.
            /// </summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                if (!IsDataContract(objectType))
                {
                    return base.CreateObjectContract(objectType);
                }
                // The contract starts with no properties; FindMembers adds them when ensure first
                // runs.
                var contract = new JsonObjectContract(objectType) { MemberSerialization = MemberSerialization.OptIn };
                var callbacks = new Dictionary<Type, List<MethodInfo>>();
                // ensure fills members and callbacks once: FindMembers always adds four entries,
                // so Count stays nonzero afterwards. The lock stops two threads from filling the
                // same contract together.
                Action ensure = () =>
                {
                    lock (callbacks)
                    {
                        if (callbacks.Count == 0)
                        {
                            this.FindMembers(contract, objectType, callbacks);
                        }
                    }
                };
                // Reading calls the creator before any member is set, so ensure runs here.
                // GetUninitializedObject skips constructors and field initializers.
                contract.DefaultCreator = () =>
                {
                    ensure();
                    return FormatterServices.GetUninitializedObject(objectType);
                };
                // Writing calls OnSerializing before any member is written, so ensure runs here
                // too. The other three callbacks index the dictionary without ensure and rely on
                // the creator or OnSerializing having run first.
                contract.OnSerializingCallbacks.Add((obj, context) => { ensure(); Invoke(callbacks[typeof(OnSerializingAttribute)], obj, context); });
                contract.OnSerializedCallbacks.Add((obj, context) => Invoke(callbacks[typeof(OnSerializedAttribute)], obj, context));
                contract.OnDeserializingCallbacks.Add((obj, context) => Invoke(callbacks[typeof(OnDeserializingAttribute)], obj, context));
                contract.OnDeserializedCallbacks.Add((obj, context) => Invoke(callbacks[typeof(OnDeserializedAttribute)], obj, context));
                return contract;
            }

            private void FindMembers(JsonObjectContract contract, Type objectType, Dictionary<Type, List<MethodInfo>> callbacks)
            {
                // Properties are rebuilt from the DataMember attributes alone.
                contract.Properties.Clear();
                var attributeTypes = new[] { typeof(OnSerializingAttribute), typeof(OnSerializedAttribute), typeof(OnDeserializingAttribute), typeof(OnDeserializedAttribute) };
                var found = attributeTypes.ToDictionary(t => t, t => new List<MethodInfo>());
                // Pushing from the type up to object and then popping gives base-first order, so
                // base members come first and base callbacks run first. Looking at each declared
                // type separately finds private base fields that a lookup on the derived type
                // would miss.
                var types = new Stack<Type>();
                for (var type = objectType; type != null; type = type.BaseType)
                {
                    types.Push(type);
                }
                foreach (var type in types)
                {
                    const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (var member in type.GetFields(declared).Cast<MemberInfo>().Concat(type.GetProperties(declared)))
                    {
                        // DataContractSerializer と同じく、上書きしたプロパティは基底の宣言で一度だけ書く
                        var getter = (member as PropertyInfo)?.GetGetMethod(true);
                        // An override's getter has a base definition other than itself, so a
                        // virtual DataMember property is added only at its first declaration.
                        // Fields have no getter and always pass.
                        if (member.IsDefined(typeof(DataMemberAttribute), false) && (getter == null || getter.GetBaseDefinition() == getter))
                        {
                            var property = this.CreateProperty(member, MemberSerialization.OptIn);
                            // Forced readable and writable so private and get-only members
                            // round-trip.
                            property.Readable = true;
                            property.Writable = true;
                            contract.Properties.AddProperty(property);
                        }
                    }
                    // A method with several callback attributes goes into each matching list.
                    foreach (var method in type.GetMethods(declared))
                    {
                        foreach (var attributeType in attributeTypes)
                        {
                            if (method.IsDefined(attributeType, false))
                            {
                                found[attributeType].Add(method);
                            }
                        }
                    }
                }
                // All four attribute types are added, with empty lists where no method exists;
                // ensure's Count check depends on this.
                foreach (var pair in found)
                {
                    callbacks.Add(pair.Key, pair.Value);
                }
            }

            /// <summary>
            /// Methods run base-first; a callback that throws stops the rest.
            /// </summary>
            private static void Invoke(List<MethodInfo> methods, object obj, StreamingContext context)
            {
                foreach (var method in methods)
                {
                    try
                    {
                        method.Invoke(obj, new object[] { context });
                    }
                    catch (TargetInvocationException e)
                    {
                        // Rethrows the callback's own exception with its original stack trace
                        // instead of the reflection wrapper.
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }

            /// <summary>
            /// Walks the base chain because each type is checked without inheritance, so a class
            /// derived from a marked class also counts.
            /// </summary>
            private static bool IsDataContract(Type type)
            {
                for (; type != null; type = type.BaseType)
                {
                    if (type.IsDefined(typeof(DataContractAttribute), false) || type.IsDefined(typeof(SeacdDataContractAttribute), false))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
