/*
 * Validates a Project object graph against rules read from an embedded Excel sheet. Each row names
 * a dotted member path starting at the project, plus limits. Execute feeds every path to
 * UpdateObjectTree, which walks the live objects by reflection and builds an ObjectTree whose
 * last-segment nodes carry the row as Tag. A pre-order walk then runs CheckDo on every tagged
 * node, and each broken rule appends one line to ErrorText. Execute returns true only when no line
 * was added.
 */
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// データチェック。
    /// </summary>
    public class ProjectValidationCheck
    {
        #region ValidationCheckDataColumnsenum
        /// <summary>
        /// 「ExcelData/ValidationCheck.xlsx」の列挙。
        /// </summary>
        private enum ValidationCheckDataColumns
        {
            /// <summary>
            /// These values are zero-based column indexes passed straight to the sheet indexer, so
            /// they must match the column layout of the embedded workbook.
            /// </summary>
            オブジェクト階層名 = 7,
            プロパティ名 = 8,
            最小値 = 9,
            最大値 = 10,
            最小文字数 = 11,
            最大文字数 = 12,
            すべてスペース文字は禁止 = 13,
            列挙値 = 14,
            最小項目数 = 15,
            最大項目数 = 16,
        }
        #endregion

        /// <summary>
        /// 「ExcelData/ValidationCheck.xlsx」のリソース名。
        /// </summary>
        private const string ValidationCheckDataResourceName =
            ".Resource.Excel.ValidationCheck.xlsx";

        /// <summary>
        /// エラーが検出された項目ごとのエラー文字列。
        /// </summary>
        public string ErrorText { get; private set; }

        /// <summary>
        /// エラー文字列を追加する。
        /// </summary>
        /// <param name="errorMessage">エラー文字列</param>
        /// <param name="valueName">データ項目名</param>
        /// <param name="value">データ値</param>
        /// <param name="additionalInfo">追加情報の文字列</param>
        public void AddErrorTextLine(string errorMessage, string valueName,
            string value, string additionalInfo)
        {
            // A null ErrorText becomes an empty string before appending, so the first call starts
            // the text. Each call adds one newline-terminated line.
            if (string.IsNullOrEmpty(ErrorText))
            {
                ErrorText = "";
            }
            ErrorText += $"データ名=\"{valueName}\" エラー内容=\"{errorMessage}\" " +
                $"データ値=\"{value}\" {additionalInfo}\n";
        }

        /// <summary>
        /// チェックを実行する。戻り値が真ならエラーなし。戻り値が偽ならエラーあり。
        /// </summary>
        /// <param name="project">入力図面ファイル等の情報</param>
        public bool Execute(Project project)
        {
            // Reset so that a second Execute on the same instance reports only its own errors.
            ErrorText = null;

            // 入力ファイルからデータチェック情報を読み込む。
            IReadOnlyList<ValidationValueInfo> valueInfos = LoadValidationValueInfos();
            ObjectTree objectTree = new ObjectTree();
            ObjectTreeNode rootNode = new ObjectTreeNode();
            // The root stands for the project itself and has no name, so paths built during the
            // walk start with the first real member name.
            rootNode.Name = null;
            rootNode.RealName = null;
            rootNode.Object = project;
            objectTree.RootNode = rootNode;
            foreach (var valueInfo in valueInfos)
            {
                // For a hypothetical row with ParentObjectPath "Items.[]" and ValueName "Name",
                // the path is "Items.[].Name". Its segments are resolved one level at a time
                // against project.
                UpdateObjectTree(objectTree, valueInfo.ParentObjectPath + "." +
                    valueInfo.ValueName, valueInfo);
            }

            ObjectTree.SequenceCallback callback = (node, info) =>
            {
                // Only nodes created for a row's last path segment carry a ValidationValueInfo.
                // Intermediate nodes have a null Tag and are skipped.
                ValidationValueInfo valueInfo1 = node.Tag as ValidationValueInfo;
                if (valueInfo1 != null)
                {
                    // Turns "Items.[0].Name" style paths into "Items[0].Name" for the error text.
                    string realValueName =
                        info.RealObjectNamePath.Replace(".[", "[");
                    CheckDo(valueInfo1, node.Object, node.ObjectType, realValueName);
                }
            };
            // Rules are checked in tree order, not sheet order, so errors for members that share a
            // path prefix appear together in ErrorText.
            objectTree.GetSequence(objectTree.RootNode, callback);

            bool isNoError = string.IsNullOrEmpty(ErrorText);
            return isNoError;
        }

        /// <summary>
        /// チェックを実行する。
        /// </summary>
        /// <param name="valueInfo"></param>
        /// <param name="valueObject"></param>
        /// <param name="valueObjectType"></param>
        /// <param name="realValueName">オブジェクト階層を加味したデータ項目名</param>
        private void CheckDo(ValidationValueInfo valueInfo,
            object valueObject, Type valueObjectType, string realValueName)
        {
            // The enumeration rule takes precedence over every type-based check. When the row
            // lists enumeration values, no length, range or item-count check runs for it.
            if (valueInfo.EnumValues != null)
            {
                // 列挙型で有効な値が指定されていた場合
                bool isValid = true;
                string valueString = null;
                if (valueObject == null)
                {
                    // A missing value can never match the list and is reported with the text
                    // "null".
                    isValid = false;
                    valueString = "null";
                }
                else
                {
                    valueString = valueObject.ToString();
                    if (valueObjectType == typeof(string))
                    {
                        // 文字列型
                        isValid = valueInfo.EnumValues.Contains(valueString);
                    }
                    else if ((valueObjectType == typeof(bool) ||
                        valueObjectType == typeof(bool?)))
                    {
                        // ブール型
                        bool valueBool = Convert.ToBoolean(valueString);
                        // Both sides go through Convert.ToBoolean, so list entries must be text it
                        // accepts, such as True or False.
                        isValid = valueInfo.EnumValues.Any(item =>
                        {
                            return Convert.ToBoolean(item) == valueBool;
                        });
                    }
                    else
                    {
                        // 数値型または列挙型の場合
                        int valueInt = Convert.ToInt32(valueObject);
                        // Numbers and enum members are compared as Int32, and an enum value is
                        // reported by its number. For example, a member with value 2 checked
                        // against the list "0|1" fails with value "2".
                        valueString = valueInt.ToString();
                        isValid = valueInfo.EnumValues.Any(item =>
                        {
                            return Convert.ToInt32(item) == valueInt;
                        });
                    }
                }
                if (isValid == false)
                {
                    string additionalInfo = $"有効値=\"{valueInfo.GetEnumValueText()}\"";
                    AddErrorTextLine("データ値が有効外", realValueName, valueString,
                        additionalInfo);
                }
            }
            else if (valueObjectType == typeof(string))
            {
                // 文字列の場合
                string value = (string)valueObject;
                // The length check is skipped when MaxLength is 0 (the maximum cell was blank),
                // and for a null string when MinLength is 0. Example with MinLength 1 and
                // MaxLength 10: null and "" fail, and "abc" passes.
                if ((value == null && valueInfo.MinLength == 0) == false &&
                    valueInfo.MaxLength != 0)
                {
                    if (value == null || value.Length < valueInfo.MinLength ||
                        value.Length > valueInfo.MaxLength)
                    {
                        string addText = $"最小文字数=\"{valueInfo.MinLength}\" " +
                            $"最大文字数=\"{valueInfo.MaxLength}\"";
                        AddErrorTextLine("データ文字数が許容外", realValueName, value, addText);
                    }
                    else if (value != null && valueInfo.IsNoAllSpaceCharacters
                        && value.Trim().Length == 0)
                    {
                        // The all-space rule is reached only when the length is within limits, so
                        // it never runs while MaxLength is 0. With MinLength 1, MaxLength 10 and
                        // the flag set, "   " is reported here.
                        AddErrorTextLine("スペース文字のみ", realValueName, value, null);
                    }
                }
            }
            else if (valueObjectType == typeof(int) || valueObjectType == typeof(int?) ||
                valueObjectType == typeof(decimal) || valueObjectType == typeof(decimal?) ||
                (valueObjectType != null && valueObjectType.IsEnum))
            {
                // 数値または列挙型の場合
                if (valueObject != null)
                {
                    // Int, decimal and enum values are all widened to decimal for the comparison.
                    // A blank bound cell leaves MinValue or MaxValue at 0. Example with MinValue 1
                    // and MaxValue 99: 100 is reported as "100". A null nullable value is not
                    // checked.
                    decimal valueDecimal = Convert.ToDecimal(valueObject);
                    if (valueDecimal < valueInfo.MinValue ||
                        valueDecimal > valueInfo.MaxValue)
                    {
                        string addText = $"最小値=\"{valueInfo.MinValue}\" " +
                            $"最大値=\"{valueInfo.MaxValue}\"";
                        AddErrorTextLine("データ値が範囲外", realValueName,
                            valueDecimal.ToString(), addText);
                    }
                }
            }
            else
            {
                // その他
                System.Collections.ICollection collection = valueObject as
                    System.Collections.ICollection;
                // Nothing is checked here for objects that are not an ICollection, including null
                // and types not handled above, such as bool.
                if (collection != null)
                {
                    // Item counts are checked only when at least one bound is non-zero. Example
                    // with MinItemCount 1 and MaxItemCount 5: an empty list is reported with count
                    // "0".
                    if ((valueInfo.MinItemCount == 0 && valueInfo.MaxItemCount == 0) == false)
                    {
                        // 要素数チェックが有効な場合
                        if (collection.Count < valueInfo.MinItemCount
                            || collection.Count > valueInfo.MaxItemCount)
                        {
                            string addText = $"最小要素数=\"{valueInfo.MinItemCount}\" " +
                                $"最大要素数=\"{valueInfo.MaxItemCount}\"";
                            AddErrorTextLine("データ要素数が許容外", realValueName,
                                collection.Count.ToString(), addText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// データ階層木に要素を追加する。
        /// </summary>
        /// <param name="objectTree">データ階層木</param>
        /// <param name="objectNamePath">「.」区切りのオブジェクト階層名</param>
        /// <param name="tag">最終要素に設定する情報</param>
        private static void UpdateObjectTree(ObjectTree objectTree,
            string objectNamePath, object tag)
        {
            // The whole path is split on '.', so a member name cannot itself contain a dot.
            // Recursion starts at segment 0 with the root as the only parent.
            UpdateObjectTreeSub(new List<ObjectTreeNode>() { objectTree.RootNode },
                objectNamePath.Split(new char[] { '.' }), 0, tag);
        }
        /// <summary>
        /// データ階層木に要素を追加する。再帰処理用サブメソッド。
        /// </summary>
        /// <param name="parentNodes"></param>
        /// <param name="objectNames"></param>
        /// <param name="objectNameIndex"></param>
        /// <param name="tag"></param>
        private static void UpdateObjectTreeSub(IList<ObjectTreeNode> parentNodes,
            IReadOnlyList<string> objectNames, int objectNameIndex, object tag)
        {
            string objectName = objectNames[objectNameIndex];
            // Children are matched by Name, not RealName. Every element node of an array shares
            // the name "[]", so all of them are found together and reused by later rows with the
            // same prefix.
            foreach (ObjectTreeNode parentNode in parentNodes)
            {
                // 親の中に要素が登録済みか調べる。
                List<ObjectTreeNode> nodes = parentNode.Nodes.Where(item =>
                {
                    return item.Name == objectName;
                }).ToList();
                // Nodes are created only when none exist yet. If two rows share a full path, the
                // second finds the first's nodes, and their Tag stays the first row's info.
                if (nodes.Count == 0)
                {
                    // 要素が未登録の場合
                    System.Collections.ICollection collection = parentNode.Object as
                        System.Collections.ICollection;
                    // A collection parent produces one child per element. Any other parent,
                    // including null, is wrapped in a one-item array so the loop yields exactly
                    // one child.
                    bool isArray = collection != null;
                    if (isArray == false)
                    {
                        collection = new object[] { parentNode.Object };
                    }

                    int i = 0;
                    foreach (object item in collection)
                    {
                        object valueObject = null;
                        Type valueObjectType = null;
                        // A "[]" segment selects the element itself. On a non-collection parent it
                        // yields the parent object again, with the parent's type.
                        if (objectName == "[]")
                        {
                            // 配列要素の場合
                            valueObject = item;
                            // 例えば、親配列型がdecimal?[]の場合、要素の型はitem.GetType()ではdecimalになってしまうので、
                            // 親配列の型から要素の型を決める。
                            valueObjectType = parentNode.ObjectType;
                            if (isArray)
                            {
                                Type getType = valueObjectType.MakeArrayType();
                                if (parentNode.Object is decimal?[])
                                {
                                    valueObjectType = typeof(decimal?);
                                }
                                else if (parentNode.Object is int?[])
                                {
                                    valueObjectType = typeof(int?);
                                }
                                else if (parentNode.Object is bool?[])
                                {
                                    valueObjectType = typeof(bool?);
                                }
                                else if (parentNode.Object is string[])
                                {
                                    valueObjectType = typeof(string);
                                }
                                else
                                {
                                    // Other arrays and collections take each element's runtime
                                    // type, which is null for a null element. A node with a null
                                    // type gets no type-based check.
                                    valueObjectType = item?.GetType();
                                }
                            }
                        }
                        else
                        {
                            // プロパティまたはクラスの場合
                            PropertyInfo property = item?.GetType().GetProperty(objectName,
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                            // Lookup includes non-public instance members and tries a property
                            // before a field of the same name. If neither exists, or the parent is
                            // null, the node keeps a null object and type.
                            if (property != null)
                            {
                                valueObject = property.GetValue(item);
                                valueObjectType = property.PropertyType;
                            }
                            else
                            {
                                FieldInfo field = item?.GetType().GetField(objectName,
                                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                                if (field != null)
                                {
                                    valueObject = field.GetValue(item);
                                    valueObjectType = field.FieldType;
                                }
                            }
                        }
                        var node = new ObjectTreeNode();
                        node.Name = objectName;
                        // RealNameは、ログ出力で「Hoges[0].Name」のようになるために使う。
                        node.RealName = isArray ? $"[{i}]" : objectName;
                        node.Object = valueObject;
                        node.ObjectType = valueObjectType;
                        if (objectNameIndex == objectNames.Count - 1)
                        {
                            node.Tag = tag;
                        }
                        parentNode.Nodes.Add(node);
                        // New nodes are also collected into nodes so the recursion descends into
                        // them. With a collection parent, each element node becomes a parent in
                        // the next step.
                        nodes.Add(node);
                        i++;
                    }
                }
                // 次の要素を登録する。
                if ((objectNameIndex < objectNames.Count - 1))
                {
                    // Recursion receives the whole list of matching children. For example,
                    // "Items.[].Name" on a two-element list ends with two Name nodes, under paths
                    // [0] and [1].
                    UpdateObjectTreeSub(nodes, objectNames, objectNameIndex + 1, tag);
                }
            }
        }

        /// <summary>
        /// 「ExcelData/ValidationCheck.xlsx」からデータチェック情報を読み込む。
        /// </summary>
        private static IReadOnlyList<ValidationValueInfo> LoadValidationValueInfos()
        {
            var list = new List<ValidationValueInfo>();

            // Only the first sheet of the embedded workbook is read.
            var book = new C1.WPF.Excel.C1XLBook();
            Stream stream = ResourceTools.GetEmbeddedResourceStream(
                ValidationCheckDataResourceName);
            book.Load(stream);
            stream.Close();
            var sheet = book.Sheets[0];

            // Rows 0 and 1 are skipped, and any row whose path cell is empty is ignored, so blank
            // rows may appear between rules.
            for (int rowIndex = 2; rowIndex < sheet.Rows.Count; rowIndex++)
            {
                string parentObjectPath =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.オブジェクト階層名].Text;
                if (string.IsNullOrEmpty(parentObjectPath))
                {
                    continue;
                }

                var info = new ValidationValueInfo();
                info.ParentObjectPath = parentObjectPath;
                info.ValueName =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.プロパティ名].Text;

                string minValueText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最小値].Text;
                if (string.IsNullOrEmpty(minValueText) == false)
                {
                    // Numeric cells go through decimal.Parse and int.Parse with the current
                    // culture. Non-numeric text throws, and the exception propagates out of
                    // Execute. A blank cell leaves the bound at 0.
                    info.MinValue = decimal.Parse(minValueText);
                }
                string maxValueText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最大値].Text;
                if (string.IsNullOrEmpty(maxValueText) == false)
                {
                    info.MaxValue = decimal.Parse(maxValueText);
                }
                string minLengthText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最小文字数].Text;
                if (string.IsNullOrEmpty(minLengthText) == false)
                {
                    info.MinLength = int.Parse(minLengthText);
                }
                string maxLengthText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最大文字数].Text;
                if (string.IsNullOrEmpty(maxLengthText) == false)
                {
                    info.MaxLength = int.Parse(maxLengthText);
                }
                string isNoAllSpaceCharactersText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.
                    すべてスペース文字は禁止].Text;
                // Only the exact text "1" turns the rule on; any other text leaves it off.
                if (string.IsNullOrEmpty(isNoAllSpaceCharactersText) == false &&
                     isNoAllSpaceCharactersText == "1")
                {
                    info.IsNoAllSpaceCharacters = true;
                }
                // Read through Value rather than Text and split on '|'. A cell "0|2|5" gives the
                // three strings "0", "2" and "5". A cell with no value leaves EnumValues null,
                // which disables the enumeration rule.
                object enumValuesText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.列挙値].Value;
                if (enumValuesText != null)
                {
                    info.EnumValues = enumValuesText.ToString().
                        Split(new char[] { '|' });
                }
                string minItemCountText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最小項目数].Text;
                if (string.IsNullOrEmpty(minItemCountText) == false)
                {
                    info.MinItemCount = int.Parse(minItemCountText);
                }
                string maxItemCountText =
                    sheet[rowIndex, (int)ValidationCheckDataColumns.最大項目数].Text;
                if (string.IsNullOrEmpty(maxItemCountText) == false)
                {
                    info.MaxItemCount = int.Parse(maxItemCountText);
                }

                list.Add(info);
            }

            return list;
        }

        #region ValidationValueInfoクラス

        /// <summary>
        /// データチェック情報。
        /// </summary>
        private class ValidationValueInfo
        {
            /// <summary>
            /// 親オブジェクトパス。
            /// 例えばProjectは直下にあるのでプロパティ名のみが記述される。
            /// </summary>
            public string ParentObjectPath { get; set; }

            /// <summary>
            /// プロパティ名。
            /// </summary>
            public string ValueName { get; set; }

            /// <summary>
            /// 最小値。
            /// </summary>
            public decimal MinValue { get; set; }

            /// <summary>
            /// 最大値。
            /// </summary>
            public decimal MaxValue { get; set; }

            /// <summary>
            /// 最小文字数。
            /// </summary>
            public int MinLength { get; set; }

            /// <summary>
            /// 最大文字数。
            /// </summary>
            public int MaxLength { get; set; }

            /// <summary>
            /// スペースのみの文字列を許容しない場合はtrue。
            /// </summary>
            public bool IsNoAllSpaceCharacters { get; set; }

            /// <summary>
            /// これだけ文字列型で、実際値は文字列化されている。
            /// </summary>
            public IEnumerable<string> EnumValues { get; set; }

            /// <summary>
            /// 有効な列挙値のカンマ区切り文字列を取得する。
            /// 数値は文字列に変換される。
            /// </summary>
            /// <returns></returns>
            public string GetEnumValueText()
            {
                string enumValueText = "";
                foreach (string item in EnumValues)
                {
                    // Entries are joined with ", ", so ["0", "2"] gives "0, 2".
                    enumValueText += $"{(enumValueText.Length == 0 ? "" : ", ")}{item}";
                }
                return enumValueText;
            }

            /// <summary>
            /// 未対応
            /// ブールの値（"0"、"1"）。
            /// </summary>
            public bool? BoolFixed { get; set; }
            /// <summary>
            /// 配列の対象の最小項目数。「1」と指定された場合は、リストの項目数が「1」以上であればOK。
            /// </summary>
            public int MinItemCount { get; set; }
            /// <summary>
            /// 配列の対象の最大項目数。「1」と指定された場合は、リストの項目数が「1」以下であればOK。
            /// </summary>
            public int MaxItemCount { get; set; }
        }

        #endregion

        #region ObjectTree内部クラス

        /// <summary>
        /// オブジェクト木構造。
        /// 個別のValidationValueInfoオブジェクトは対象オブジェクトの参照を保持していないため、
        /// Excelデータ列上のオブジェクト階層名を木構造として保持する。
        /// </summary>
        private class ObjectTree
        {
            public ObjectTreeNode RootNode { get; set; }

            /// <summary>
            /// 引数で指定されたノード以下を走査して、
            /// 引数で指定された系統順処理を行う。
            /// </summary>
            public void GetSequence(ObjectTreeNode startNode,
                SequenceCallback callback)
            {
                // The walk starts with level 0 and no path, so the start node's own RealName
                // becomes the first path part.
                GetSequence(startNode, callback, new SequenceCallbackInfo());
            }

            #region SequenceCallback委譲
            public delegate void SequenceCallback(ObjectTreeNode node,
                SequenceCallbackInfo info);
            public class SequenceCallbackInfo
            {
                /// <summary>
                /// 系統順処理で呼ばれるノードのレベル。
                /// 0から始まり、子のノードに行く毎に1加算される。
                /// </summary>
                public int NodeLevel { get; set; }
                /// <summary>
                /// Hogeが配列の場合は[0]、[1]等が使われるノード名のパス。
                /// </summary>
                public string RealObjectNamePath { get; set; }
            }
            #endregion

            /// <summary>
            /// 引数の現行ノードから系統順処理を行う。
            /// </summary>
            /// <param name="node">処理が行われる現行ノード</param>
            /// <param name="callback">系統順処理</param>
            /// <param name="parentInfo">親ノードの情報</param>
            private void GetSequence(ObjectTreeNode node,
                SequenceCallback callback, SequenceCallbackInfo parentInfo)
            {
                var info = new SequenceCallbackInfo();
                info.NodeLevel = parentInfo.NodeLevel;
                // Path parts are joined with '.', and the separator is skipped while the parent
                // path is empty. For example, root "" then "Items" then "[0]" gives "Items.[0]".
                info.RealObjectNamePath = ((string.IsNullOrEmpty(
                    parentInfo.RealObjectNamePath) ? "" :
                    parentInfo.RealObjectNamePath + ".") + node.RealName);
                if (callback != null)
                {
                    // The callback runs before the children, which gives pre-order. With a null
                    // callback, the tree is still walked.
                    callback(node, info);
                }
                // Children see this node's level plus one. The info object is shared by all of
                // them but only read.
                info.NodeLevel++;
                foreach (ObjectTreeNode item in node.Nodes)
                {
                    GetSequence(item, callback, info);
                }
            }
        }

        #endregion

        #region ObjectTreeNode内部クラス

        /// <summary>
        /// オブジェクト木構造要素。
        /// </summary>
        private class ObjectTreeNode
        {
            public string Name { get; set; }
            public string RealName { get; set; }
            public object Object { get; set; }
            public Type ObjectType { get; set; }
            public object Tag { get; set; }
            /// <summary>
            /// Initialized so Nodes is never null when it is queried or extended during tree
            /// building.
            /// </summary>
            public List<ObjectTreeNode> Nodes { get; set; } = new List<ObjectTreeNode>();
        }

        #endregion
    }

}
