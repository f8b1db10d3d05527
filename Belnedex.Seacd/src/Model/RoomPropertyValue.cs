/*
 * Defines two room part types. RoomHumanBase stores the heat given off per person (sensible
 * ValueSH and latent ValueLH), a name and a direct-input flag. It also exposes Density and Count
 * as virtual read-only values that are null here and carry no DataMember, so they are not
 * serialized. RoomIndoorConditionBase extends IndoorConditionBase with a nullable Uid. In both
 * types, setters go through DoRecordServer.SetNewValue, and the deserialization hooks only call an
 * empty Initialize.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室のプロパティ値のクラスです。
    /// </summary>
    [DataContract]
    public class RoomHumanBase : EntityBase
    {
        private string? name;
        private decimal? valueSH;
        private decimal? valueLH;
        private bool isDirectInput;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomHumanBase()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 名称を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual string? Name
        {
            get => this.name;
            set
            {
                void action(string? obj) => this.name = obj;
                // The field is never assigned directly; it changes only through the action passed
                // to SetNewValue as both callbacks.
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, this.name, action, action));
            }
        }

        /// <summary>
        /// 密度を取得します。
        /// </summary>
        public virtual decimal? Density => null;

        /// <summary>
        /// 個数を取得します。
        /// </summary>
        public virtual decimal? Count => null;

        /// <summary>
        /// 顕熱発熱量 (W/人) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? ValueSH
        {
            get => this.valueSH;
            set
            {
                void action(decimal? obj) => this.valueSH = obj;
                // Values are per person. Nothing in this class multiplies them by Count, which is
                // null here.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueSH, action, action));
            }
        }

        /// <summary>
        /// 潜熱発熱量 (W/人) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? ValueLH
        {
            get => this.valueLH;
            set
            {
                void action(decimal? obj) => this.valueLH = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueLH, action, action));
            }
        }

        /// <summary>
        /// 直接入力の場合はtrueです。
        /// </summary>
        [DataMember]
        public virtual bool IsDirectInput
        {
            get => this.isDirectInput;
            set
            {
                void action(bool obj) => this.isDirectInput = obj;
                // RoomGroup sets this to true with the (直接入力) name when a Bloop-mode project load
                // finds Name null.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isDirectInput, action, action));
            }
        }
    }
}
namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室の室内条件設定値のクラスです。
    /// </summary>
    [DataContract]
    public class RoomIndoorConditionBase : IndoorConditionBase
    {
        /// <summary>
        /// Initialize leaves this unset, so a new instance has a null Uid until one is assigned or
        /// loaded.
        /// </summary>
        Guid? uid;
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomIndoorConditionBase()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 室の室内条件設定値の固有IDを取得または設定を設定します。
        /// </summary>
        [DataMember]
        public Guid? Uid
        {
            get => this.uid;
            set
            {
                void action(Guid? obj) => this.uid = obj;
                // Uid is a DataMember, so it is saved and restored with the object.
                DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.uid, action, action));
            }
        }
    }
}
