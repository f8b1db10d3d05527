/*
 * Finds an embedded resource of this assembly by the end of its name and opens it. The first
 * manifest name in GetManifestResourceNames order that ends with the given text wins, so a suffix
 * shared by several resources picks whichever comes first.
 */
using System.IO;
using System.Reflection;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// このアセンブリの埋め込みリソースを引く (004 の Belnedex.Seacd.Logic.ResourceTools は 004 自身のリソースを引くため、003 は自分のものを持つ)。
    /// </summary>
    internal static class ResourceTools
    {
        /// <summary>
        /// 名前が embeddedResourceRelativeName で終わる埋め込みリソースのストリーム (無ければ null)。
        /// </summary>
        public static Stream GetEmbeddedResourceStream(string embeddedResourceRelativeName)
        {
            Assembly assembly = typeof(ResourceTools).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith(embeddedResourceRelativeName))
                {
                    return assembly.GetManifestResourceStream(name);
                }
            }
            return null;
        }
    }
}
