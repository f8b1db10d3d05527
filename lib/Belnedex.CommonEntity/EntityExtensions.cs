using System.IO;
using System.Runtime.Serialization;

namespace Belnedex
{
    /// <summary>
    /// エンティティの複製 (x.DeepClone() の形: 名前空間 Belnedex にあるので Belnedex.* のどのファイルからも見える)。
    /// </summary>
    public static class EntityExtensions
    {
        /// <summary>
        /// DataContract で複製する (実行時の型の新しいインスタンス)。
        /// </summary>
        public static T DeepClone<T>(this T entity) where T : class
        {
            if (entity == null)
            {
                return null;
            }
            var serializer = new DataContractSerializer(entity.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, entity);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
