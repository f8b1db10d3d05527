using System;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 表示名を指定する属性クラス。
    /// </summary>
    public class DisplayAttribute : Attribute
    {
        /// <summary>
        /// 表示名を取得、設定します。
        /// </summary>
        public string Name
        {
            // Display name read from attributes on enum members or properties.
            get;
            set;
        }
    }
}
