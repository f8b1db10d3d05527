/*
 * The base for models whose property setters record undoable changes. A setter passes its new
 * value and two actions to SetNewValue. SetNewValue reads the current value back through
 * reflection on the calling property, then hands both to DoRecordServer, which applies and records
 * the change only when the values differ.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Belnedex.DoRecord
{
    /// <summary>
    /// 変更を記録するエンティティの基底。
    /// </summary>
    [DataContract]
    public abstract class DoRecordEntity
    {
        /// <summary>
        /// プロパティの値を設定し、記録中ならその変更を記録する。
        /// 変更前の値は、呼び出したプロパティ (propertyName) から読む。
        /// </summary>
        /// <param name="value">新しい値</param>
        /// <param name="doAction">新しい値を設定する処理 (実行・Redo 時)</param>
        /// <param name="undoAction">元の値に戻す処理 (Undo 時に変更前の値で呼ばれる)</param>
        /// <returns>値が変わった (設定した) か</returns>
        protected bool SetNewValue<T>(T value, Action doAction, Action<T> undoAction, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so this must be called from
            // inside that property; its getter runs here, before any change.
            T oldValue = (T)this.FindProperty(propertyName).GetValue(this, null);
            return DoRecordServer.SetNewValue(new DoRecordValue<T>(value, oldValue, (obj) => doAction(), undoAction));
        }

        private PropertyInfo FindProperty(string propertyName)
        {
            // Each type is searched alone with DeclaredOnly, from the most derived type upward. A
            // property hidden with new is found in the subclass first, and GetProperty never sees
            // two matches, so it cannot throw AmbiguousMatchException.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = this.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(propertyName, flags);
                if (property != null)
                {
                    return property;
                }
            }
            // Reached when no type in the hierarchy declares the name.
            throw new ArgumentException("プロパティがありません: " + propertyName, nameof(propertyName));
        }
    }
}
