/*
 * Builds a tab-separated definition table of the saved project file by reflection, then lays it
 * onto an Excel sheet. Generate walks breadth first from the root type. Each type it reaches is
 * listed with its saved members, each member's type is fed back into the walk, and the enum types
 * it reaches are gathered for a final section. Descriptions come from a dictionary that maps XML
 * doc IDs to summary text; it is loaded once per call and looked up by IDs built with DocId.
 * CreateBook takes Generate's text and splits it on newlines and tabs into rows and cells, so cell
 * text must not hold either character.
 */
using C1.WPF.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 案件ファイル (JSON) の定義書を作る。モデルの根の型から、ファイルに保存されるメンバー
    /// (DataContract の DataMember) をたどり、型ごとのプロパティ・型・説明と列挙値の一覧を作る。
    /// 説明はプログラムと同じフォルダにある XML ドキュメントファイルの summary から読む。
    /// </summary>
    public static class ProjectReferenceGenerator
    {
        /// <summary>
        /// 定義書の本文を作る。1 行が表の 1 行、タブが列の区切り。
        /// </summary>
        /// <param name="rootType">モデルの根の型</param>
        /// <param name="xmlDocFileNames">XML ドキュメントファイル名 (プログラムのフォルダから。無いものは読まない)</param>
        /// <param name="explanationTypes">解説を出力する型</param>
        /// <param name="enumTypes">モデルからたどれなくても出力する列挙型</param>
        /// <param name="ignoreNames">出力しないメンバー名</param>
        public static StringBuilder Generate(Type rootType, IEnumerable<string> xmlDocFileNames,
            IEnumerable<Type> explanationTypes, IEnumerable<Type> enumTypes, ISet<string> ignoreNames)
        {
            // This is loaded first because every section below looks up descriptions in it; a type
            // or member with no summary gets an empty cell.
            var summaries = LoadSummaries(xmlDocFileNames);
            var sb = new StringBuilder();

            sb.AppendLine("【解説】");
            sb.AppendLine("型\t完全名\t説明");
            foreach (var type in explanationTypes)
            {
                // Explanation rows have three cells, unlike the two-cell type headers below,
                // because they also carry the full name.
                AppendRow(sb, TypeName(type), type.FullName, Summary(summaries, "T:" + DocId(type)));
            }

            // The walk is breadth first from the root, so each type is listed once, where it is
            // first reached.
            var enums = new List<Type>();
            var visited = new HashSet<Type>();
            var queue = new Queue<Type>();
            // Seeding through Enqueue rather than queue.Enqueue applies the same rules to the
            // root: a root that is an enum lands in the enum list, and a System type yields no
            // type rows.
            Enqueue(rootType, visited, queue, enums);

            sb.AppendLine();
            sb.AppendLine("【型】");
            while (queue.Count > 0)
            {
                var type = queue.Dequeue();
                sb.AppendLine();
                AppendRow(sb, TypeName(type), Summary(summaries, "T:" + DocId(type)));
                // The empty first cell shifts the member rows one column right, under the type
                // name.
                AppendRow(sb, "", "名前", "型", "説明");
                foreach (var member in SavedMembers(type))
                {
                    var name = JsonName(member);
                    // Both the CLR name and the JSON name are checked, so an ignore entry in
                    // either form hides the member, and the member's type is not walked from here.
                    if (ignoreNames.Contains(member.Name) || ignoreNames.Contains(name))
                    {
                        continue;
                    }
                    var memberType = MemberType(member);
                    // The doc ID uses the declaring type, so an inherited member finds the summary
                    // written on its base class; for example, a property Name declared on Ns.Base
                    // and listed under Ns.Room is looked up as P:Ns.Base.Name.
                    var prefix = member is PropertyInfo ? "P:" : "F:";
                    AppendRow(sb, "", name, TypeName(memberType),
                        Summary(summaries, prefix + DocId(member.DeclaringType) + "." + member.Name));
                    // The member's type is queued after its row is written, so nested types appear
                    // after the current type in breadth-first order.
                    Enqueue(memberType, visited, queue, enums);
                }
            }

            // Extra enum types are appended after the ones reached from the model, so the reached
            // ones stay first and duplicates are skipped.
            foreach (var type in enumTypes)
            {
                if (!enums.Contains(type))
                {
                    enums.Add(type);
                }
            }
            sb.AppendLine();
            sb.AppendLine("【列挙】");
            foreach (var type in enums)
            {
                sb.AppendLine();
                AppendRow(sb, TypeName(type), Summary(summaries, "T:" + DocId(type)));
                AppendRow(sb, "", "値", "名前", "説明");
                // An enum's named values are exactly its public static fields; the Static flag
                // leaves out the instance field that holds the value.
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // Converting to Int64 prints the number rather than the name, whatever the
                    // enum's underlying type; for example, a byte-based value 3 becomes "3".
                    var value = Convert.ToInt64(field.GetValue(null)).ToString();
                    AppendRow(sb, "", value, field.Name,
                        Summary(summaries, "F:" + DocId(type) + "." + field.Name));
                }
            }
            return sb;
        }

        /// <summary>
        /// 定義書の本文から Excel ブックを作る。表題と版の下に本文を置く。
        /// </summary>
        /// <param name="sb">Generate の本文</param>
        /// <param name="caption">表題</param>
        /// <param name="sheetName">シート名</param>
        /// <param name="programVersion">プログラムの版</param>
        /// <param name="writeVersion">案件ファイルの書式の版</param>
        public static C1XLBook CreateBook(StringBuilder sb, string caption, string sheetName,
            Version programVersion, Version writeVersion)
        {
            var book = new C1XLBook();
            var sheet = book.Sheets.Add(sheetName);
            // Rows 0 to 2 hold the caption and the two versions; row 3 is left blank, and the body
            // starts at row 4.
            sheet[0, 0].Value = caption;
            sheet[1, 0].Value = "プログラムバージョン";
            sheet[1, 1].Value = programVersion.ToString();
            sheet[2, 0].Value = "ファイルバージョン";
            sheet[2, 1].Value = writeVersion.ToString();

            int row = 4;
            // AppendLine ends lines with Environment.NewLine, so splitting on '\n' and trimming
            // '\r' handles both "\r\n" and "\n". The final newline leaves an empty last piece,
            // which only advances the row.
            foreach (var line in sb.ToString().Split('\n'))
            {
                var cells = line.TrimEnd('\r').Split('\t');
                for (int column = 0; column < cells.Length; column++)
                {
                    // Empty cells are skipped, so blank body lines and the leading empty cell of
                    // member rows leave those sheet cells unset.
                    if (cells[column].Length != 0)
                    {
                        sheet[row, column].Value = cells[column];
                    }
                }
                row++;
            }
            return book;
        }

        private static void AppendRow(StringBuilder sb, params string[] cells)
        {
            // A null becomes an empty cell and a tab inside a cell becomes a space, so each row
            // keeps its column count when CreateBook splits it.
            sb.AppendLine(string.Join("\t", cells.Select(cell => (cell ?? "").Replace('\t', ' '))));
        }

        /// <summary>
        /// 型をたどる対象にする。コレクションと Nullable はその要素の型、列挙型は列挙の一覧に入れる。
        /// System の型 (Guid, Version, 文字列, 数値 ...) はたどらない。
        /// </summary>
        private static void Enqueue(Type type, HashSet<Type> visited, Queue<Type> queue, List<Type> enums)
        {
            // Adding the type before any branch means each type is handled once per Generate call,
            // which also stops self-referencing types from looping.
            if (!visited.Add(type))
            {
                return;
            }
            // For int?, both Nullable<int> and int are marked visited. The inner type goes through
            // the same rules, so Room? queues Room.
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                Enqueue(underlying, visited, queue, enums);
            }
            else if (type.IsEnum)
            {
                enums.Add(type);
            }
            else if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
            {
                // String was excluded above because it is IEnumerable<char>. For a collection the
                // walk continues into the element types: List<Room> queues Room, and
                // Dictionary<string, Room> skips String and queues Room.
                foreach (var itemType in ItemTypes(type))
                {
                    Enqueue(itemType, visited, queue, enums);
                }
                // A collection that is itself a data contract (a container) also has members.
                if (IsDataContract(type))
                {
                    queue.Enqueue(type);
                }
            }
            else if (!type.IsPrimitive && !IsSystemType(type))
            {
                // Primitive and System types end the walk; anything else, including classes and
                // structs without a data contract, is listed with its members.
                queue.Enqueue(type);
            }
        }

        private static bool IsSystemType(Type type)
        {
            // A type with no namespace compares as empty and so does not count as a System type.
            var ns = type.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.");
        }

        private static bool IsDataContract(Type type)
        {
            // The inherit argument is false, so a class whose base carries DataContract does not
            // count unless it is marked itself; SavedMembers relies on this to stop at the first
            // unmarked base.
            return type.IsDefined(typeof(DataContractAttribute), false);
        }

        /// <summary>配列・コレクションの要素の型 (辞書はキーと値の型)。</summary>
        private static IEnumerable<Type> ItemTypes(Type type)
        {
            if (type.IsArray)
            {
                // Arrays are handled first because T[] also reports IEnumerable<T> among its
                // interfaces, and the element type is available directly.
                return new[] { type.GetElementType() };
            }
            // GetInterfaces on an interface type does not include the type itself. Without adding
            // it, a member declared as IEnumerable<Room> would find no generic IEnumerable.
            var interfaces = type.IsInterface ? type.GetInterfaces().Concat(new[] { type }) : type.GetInterfaces();
            // Dictionaries are checked before IEnumerable<> because they also enumerate
            // KeyValuePair<K,V>. That is a System type, which would end the walk and lose both the
            // key and value types.
            var dictionary = interfaces.FirstOrDefault(item => item.IsGenericType
                && item.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (dictionary != null)
            {
                return dictionary.GetGenericArguments();
            }
            var enumerable = interfaces.FirstOrDefault(item => item.IsGenericType
                && item.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            // A non-generic collection such as ArrayList yields no element types, so nothing
            // beyond it is walked.
            return enumerable != null ? enumerable.GetGenericArguments() : Type.EmptyTypes;
        }

        /// <summary>
        /// ファイルに保存されるメンバー。DataContract の型は基底から順に DataMember のフィールドと
        /// プロパティ (非公開も)、そうでない型は公開の読み書きプロパティと公開フィールド。
        /// </summary>
        private static IEnumerable<MemberInfo> SavedMembers(Type type)
        {
            if (!IsDataContract(type))
            {
                // GetSetMethod() with no argument returns only a public setter, so a property with
                // a private setter is excluded even though CanWrite is true; indexers are dropped
                // by the parameter check.
                return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(property => property.CanRead && property.CanWrite
                        && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                    .Cast<MemberInfo>()
                    .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance));
            }

            var hierarchy = new List<Type>();
            // Insert(0) builds the chain root-most first, so base members come first. For example,
            // Room : Space : Base, with only Space and Room marked, gives [Space, Room]; the walk
            // stops at the first unmarked base.
            for (var current = type; current != null && IsDataContract(current); current = current.BaseType)
            {
                hierarchy.Insert(0, current);
            }
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            // DeclaredOnly keeps each level to its own members so none is read twice; NonPublic is
            // needed because DataMember may mark private fields and properties.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var current in hierarchy)
            {
                // Within one class the serializer orders members by Order, then by name.
                var declared = current.GetProperties(flags).Cast<MemberInfo>()
                    .Concat(current.GetFields(flags))
                    .Where(member => member.IsDefined(typeof(DataMemberAttribute), false))
                    .OrderBy(member => member.GetCustomAttribute<DataMemberAttribute>().Order)
                    .ThenBy(member => JsonName(member), StringComparer.Ordinal);
                foreach (var member in declared)
                {
                    // An override marked again in the derived class is the same saved member.
                    if (names.Add(JsonName(member)))
                    {
                        // The first occurrence wins, so a member that is marked again in a derived
                        // class keeps its base-class position.
                        members.Add(member);
                    }
                }
            }
            return members;
        }

        private static string JsonName(MemberInfo member)
        {
            var attribute = member.GetCustomAttribute<DataMemberAttribute>();
            // A DataMember with no Name, or a member with no attribute at all, falls back to the
            // CLR name.
            return attribute?.Name ?? member.Name;
        }

        private static Type MemberType(MemberInfo member)
        {
            // Only properties and fields reach this cast, because SavedMembers returns nothing
            // else.
            return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        /// <summary>表示用の型名 (decimal? は Decimal?、List&lt;Room&gt; は List&lt;Room&gt;)。</summary>
        private static string TypeName(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // Nullable is unwrapped before the generic branch, because Nullable<T> is itself
                // generic and would otherwise print as Nullable<Decimal>.
                return TypeName(underlying) + "?";
            }
            if (type.IsArray)
            {
                return TypeName(type.GetElementType()) + "[]";
            }
            if (type.IsGenericType)
            {
                var tick = type.Name.IndexOf('`');
                var name = tick < 0 ? type.Name : type.Name.Substring(0, tick);
                // The arity suffix after the backtick is cut off and the type arguments are named
                // recursively; for example, Dictionary`2 of string and List<int> prints as
                // Dictionary<String, List<Int32>>.
                return name + "<" + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ">";
            }
            return type.Name;
        }

        /// <summary>XML ドキュメントの ID に使う型の名前 (ジェネリックは定義の名前、入れ子は「.」)。</summary>
        private static string DocId(Type type)
        {
            var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            // The generic definition keeps its arity suffix as doc IDs do, so Ns.Pair<int> becomes
            // Ns.Pair`1, and a nested Ns.Outer+Inner becomes Ns.Outer.Inner; Name is used when
            // FullName is null.
            return (definition.FullName ?? definition.Name).Replace('+', '.');
        }

        private static string Summary(Dictionary<string, string> summaries, string id)
        {
            return summaries.TryGetValue(id, out var text) ? text : "";
        }

        /// <summary>
        /// XML ドキュメントファイルの member ごとの summary を読む。ファイル名はプログラムのフォルダから。
        /// </summary>
        private static Dictionary<string, string> LoadSummaries(IEnumerable<string> xmlDocFileNames)
        {
            var summaries = new Dictionary<string, string>();
            // File names are resolved next to this assembly, not against the current directory.
            var dirPath = Path.GetDirectoryName(typeof(ProjectReferenceGenerator).Assembly.Location);
            foreach (var fileName in xmlDocFileNames)
            {
                var path = Path.Combine(dirPath, fileName);
                // A missing doc file is skipped rather than raising an error, which leaves its
                // members without descriptions.
                if (!File.Exists(path))
                {
                    continue;
                }
                foreach (var member in XDocument.Load(path).Descendants("member"))
                {
                    var id = (string)member.Attribute("name");
                    var summary = member.Element("summary");
                    if (id != null && summary != null)
                    {
                        // Runs of whitespace, including line breaks, collapse to one space so a
                        // summary stays inside one cell of one row; a later file overwrites an
                        // earlier file's entry for the same ID.
                        summaries[id] = Regex.Replace(DocText(summary), @"\s+", " ").Trim();
                    }
                }
            }
            return summaries;
        }

        /// <summary>summary の文字列。&lt;see cref="..."/&gt; は参照先の名前にする。</summary>
        private static string DocText(XElement element)
        {
            return string.Concat(element.Nodes().Select(node =>
            {
                if (node is XText text)
                {
                    return text.Value;
                }
                if (!(node is XElement child))
                {
                    return "";
                }
                var cref = (string)child.Attribute("cref");
                // A reference keeps only the text after its last dot, so T:Ns.Model.Room becomes
                // Room. Other elements such as <c> contribute their own text, and comments and
                // other nodes become empty.
                return cref != null ? cref.Substring(cref.LastIndexOf('.') + 1) : DocText(child);
            }));
        }
    }
}
