/*
 * Locates resources inside an assembly, building WPF pack URIs for compiled resources and finding
 * embedded manifest resources by name suffix so they can be opened as streams. Each operation has
 * an overload that uses the executing assembly, which is the one that contains this class, and the
 * stream lookup goes through the full-name search.
 */
using System;
using System.IO;
using System.Reflection;

namespace Belnedex.Seacd.Logic
{
    public static class ResourceTools
    {
        /// <summary>
        /// ResourceのUriを取得する
        /// </summary>
        /// <param name="relativeUri">Resource相対URI(/images/*** )</param>
        /// <returns>Uriを取得する</returns>
        public static Uri GetResourceAbsoluteUri(string relativeUri)
        {
            return GetResourceAbsoluteUri(relativeUri, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// ResourceのUriを取得する
        /// </summary>
        /// <param name="relativeUri">Resource相対URI(/images/*** )</param>
        /// <param name="assembly">アセンブリ</param>
        public static Uri GetResourceAbsoluteUri(string relativeUri, Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            return new Uri("pack://application:,,,/" + name.Name + ";component" + relativeUri, UriKind.Absolute);
        }

        /// <summary>
        /// 組み込みリソースのフルネームを取得する
        /// </summary>
        /// <param name="embeddedResourceRelativeName">埋め込みリソースの相対名</param>
        /// <returns>組み込みリソースのフルネーム</returns>
        public static string GetEmbeddedResourceFullName(string embeddedResourceRelativeName)
        {
            return GetEmbeddedResourceFullName(embeddedResourceRelativeName, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// 組み込みリソースのフルネームを取得する
        /// </summary>
        /// <param name="embeddedResourceRelativeName">埋め込みリソースの相対名</param>
        /// <param name="assembly">アセンブリ</param>
        /// <returns>組み込みリソースのフルネーム</returns>
        public static string GetEmbeddedResourceFullName(string embeddedResourceRelativeName, Assembly assembly)
        {
            string resoureceFullName = null;
            foreach (var tmpResoureceFullName in assembly.GetManifestResourceNames())
            {
                // A name matches when the first occurrence of the relative name runs to its end,
                // so Icons.a.png matches Ns.Icons.a.png; a missing name gives index -1 and is
                // rejected, a name that also appears earlier in the string is missed, the first
                // match in manifest order wins, and null means none matched.
                var index = tmpResoureceFullName.IndexOf(embeddedResourceRelativeName, 0);
                var sufixLength = tmpResoureceFullName.Length - index;
                if (index >= 0 && sufixLength == embeddedResourceRelativeName.Length)
                {
                    resoureceFullName = tmpResoureceFullName;
                    break;
                }
            }
            return resoureceFullName;
        }

        /// <summary>
        /// 組み込みリソースのストリームを取得する
        /// </summary>
        /// <param name="embeddedResourceRelativeName">埋め込みリソースの相対名</param>
        /// <returns>組み込みリソースのストリーム</returns>
        public static Stream GetEmbeddedResourceStream(string embeddedResourceRelativeName)
        {
            return GetEmbeddedResourceStream(embeddedResourceRelativeName, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// 組み込みリソースのストリームを取得する
        /// </summary>
        /// <param name="embeddedResourceRelativeName">埋め込みリソースの相対名</param>
        /// <param name="assembly">アセンブリ</param>
        /// <returns>組み込みリソースのストリーム</returns>
        public static Stream GetEmbeddedResourceStream(string embeddedResourceRelativeName, Assembly assembly)
        {
            Stream ret = null;
            // A null name or assembly, or no matching resource, gives a null stream instead of an
            // exception; the caller owns any stream returned and must dispose it.
            if (embeddedResourceRelativeName != null && assembly != null)
            {
                string resoureceFullName = GetEmbeddedResourceFullName(embeddedResourceRelativeName, assembly);
                if (resoureceFullName != null)
                {
                    ret = assembly.GetManifestResourceStream(resoureceFullName);
                }
            }

            return ret;
        }
    }
}
