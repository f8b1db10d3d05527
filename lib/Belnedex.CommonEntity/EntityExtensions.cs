namespace Belnedex
{
    /// <summary>
    /// エンティティの複製と JSON 化 (x.DeepClone()、x.SerializeJson()、text.DeserializeJsonString&lt;T&gt;() の形:
    /// 名前空間 Belnedex にあるので Belnedex.* のどのファイルからも見える)。
    /// </summary>
    public static class EntityExtensions
    {
        /// <summary>
        /// プロジェクトファイルと同じ JSON で複製する (実行時の型の新しいインスタンス)。
        /// </summary>
        public static T DeepClone<T>(this T entity) where T : class
        {
            if (entity == null)
            {
                return null;
            }
            return (T)CommonEntity.EntityBase.DeserializeJsonString(CommonEntity.EntityBase.SerializeJson(entity), entity.GetType());
        }

        /// <summary>JSON 文字列にする</summary>
        public static string SerializeJson(this object obj)
        {
            return Belnedex.CommonEntity.EntityBase.SerializeJson(obj, null);
        }

        /// <summary>JSON 文字列から作る</summary>
        public static T DeserializeJsonString<T>(this string json)
        {
            return Belnedex.CommonEntity.EntityBase.DeserializeJsonString<T>(json, null);
        }
    }
}
