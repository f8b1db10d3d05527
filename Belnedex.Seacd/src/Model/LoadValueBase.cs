/*
 * Base for room and air-conditioner load data. Subclasses implement the indoor, outdoor-air and
 * simple-total properties, while this class owns the total cooling time values and total heating
 * and derives the maximum loads used in selection. The maximum properties choose between
 * time-based peaks and simple totals according to the current project's selection mode. Initialize
 * creates the time values both at construction and at the start of deserialization. IsDoRecord
 * decides whether total heating is written as an undoable DoRecord change or directly.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室全体の熱負荷情報。
    /// 空調機の熱負荷情報の基本機能を提供するクラス。
    /// </summary>
    [DataContract]
    public abstract class LoadValueBase : EntityBase, ILoadValue
    {
        #region メンバフィールド

        /// <summary>
        /// 集計対象のDorecord化を行うか
        /// </summary>
        private bool isDoRecord;

        /// <summary>
        /// 室内総熱負荷冷却（顕熱）の時刻発生ピーク値
        /// </summary>
        private LoadTimeValue totalCoolingSHTime;

        /// <summary>
        /// 室内総熱負荷冷却（潜熱）の時刻発生ピーク値
        /// </summary>
        private LoadTimeValue totalCoolingLHTime;

        /// <summary>
        /// 室内総熱負荷冷却の時刻発生ピーク値
        /// </summary>
        private LoadTimeValue totalCoolingTime;

        /// <summary>
        /// 室内総熱負荷暖房
        /// </summary>
        private decimal? totalHeating;

        #endregion
        #region プロパティ

        /// <summary>
        /// プロパティ：室内負荷（顕熱）時刻
        /// </summary>
        [DataMember]
        public abstract LoadTimeValue IndoorCoolingSHTime {get; protected set;}

        /// <summary>
        /// プロパティ：室内負荷（潜熱）時刻
        /// </summary>
        [DataMember]
        public abstract LoadTimeValue IndoorCoolingLHTime { get; protected set;}

        /// <summary>
        /// プロパティ：室内負荷（暖房）
        /// </summary>
        [DataMember]
        public abstract decimal? IndoorHeating { get; set;}

        /// <summary>
        /// プロパティ：外気負荷（顕熱）時刻
        /// </summary>
        public abstract LoadTimeValue OutdoorAirCoolingSHTime { get; protected set;}

        /// <summary>
        /// プロパティ：外気負荷（潜熱）時刻
        /// </summary>
        public abstract LoadTimeValue OutdoorAirCoolingLHTime { get; protected set;}

        /// <summary>
        /// プロパティ：外気負荷（冷却）時刻
        /// </summary>
        [DataMember]
        public abstract LoadTimeValue OutdoorAirCoolingTime {get; protected set;}

        /// <summary>
        /// プロパティ：外気負荷（暖房）
        /// </summary>
        [DataMember]
        public abstract decimal? OutdoorAirHeating { get; set;}

        /// <summary>
        /// プロパティ：室簡易総熱負荷（冷却）
        /// </summary>
        public abstract decimal? SimpleTotalCooling {get; set;}

        /// <summary>
        /// プロパティ：室簡易総熱負荷（暖房）
        /// </summary>
        public abstract decimal? SimpleTotalHeating {get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadValueBase()
        {
            // Initialize assigns the abstract properties, so these virtual setters run in the
            // subclass before its own constructor body; overrides must cope with being called at
            // that point.
            Initialize(new StreamingContext());
        }

        #endregion

        #region デシリアライズによるプロジェクト復元処理

        /// <summary>
        /// 従前Versionとの互換性を維持する際は、必要に応じて本メソッドに処理を追加する。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // Recording is on by default; all five exposed time values and the three totals are
            // created here, so later code can read them without null checks.
            this.isDoRecord = true;

            this.IndoorCoolingSHTime = new LoadTimeValue();
            this.IndoorCoolingLHTime = new LoadTimeValue();
            this.OutdoorAirCoolingTime = new LoadTimeValue();
            // The outdoor-air parts and the three totals start with IsDoRecord off, while the
            // indoor values and OutdoorAirCoolingTime keep whatever LoadTimeValue uses by default.
            this.OutdoorAirCoolingSHTime = new LoadTimeValue { IsDoRecord = false };
            this.OutdoorAirCoolingLHTime = new LoadTimeValue { IsDoRecord = false };
            this.totalCoolingSHTime = new LoadTimeValue { IsDoRecord = false };
            this.totalCoolingLHTime = new LoadTimeValue { IsDoRecord = false };
            // The total fields and totalHeating carry no DataMember, so after a project is
            // restored they stay empty until they are set again through the Set methods.
            this.totalCoolingTime = new LoadTimeValue { IsDoRecord = false };
        }

        /// <summary>
        /// プロジェクト復元処理の開始時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// プロジェクト復元の終了時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// プロパティ：集計対象のDorecord化を行うか
        /// Dorecord化 ⇒ ValueChange実施し、Undoに対応。
        /// 非対象 　 ⇒ メンバ変更のみ行う。
        /// </summary>
        public virtual bool IsDoRecord
        {
            get
            {
                return isDoRecord;
            }
            set
            {
                // The flag reaches the five exposed time values but not the three total time
                // values, which keep the IsDoRecord given to them in Initialize.
                isDoRecord = value;
                this.IndoorCoolingSHTime.IsDoRecord = value;
                this.IndoorCoolingLHTime.IsDoRecord = value;
                this.OutdoorAirCoolingSHTime.IsDoRecord = value;
                this.OutdoorAirCoolingLHTime.IsDoRecord = value;
                this.OutdoorAirCoolingTime.IsDoRecord = value;
            }
        }

        /// <summary>
        /// プロパティ：室内総熱負荷冷却（顕熱）時刻
        /// </summary>
        public LoadTimeValue TotalCoolingSHTime
        {
            get
            {
                // The getters return the stored instances, so callers that change them change this
                // object's totals.
                return totalCoolingSHTime;
            }
        }

        /// <summary>
        /// プロパティ：室内総熱負荷冷却（潜熱）時刻
        /// </summary>
        public virtual LoadTimeValue TotalCoolingLHTime
        {
            get
            {
                return totalCoolingLHTime;
            }
        }

        /// <summary>
        /// プロパティ：室内総熱負荷冷却時刻
        /// </summary>
        public LoadTimeValue TotalCoolingTime
        {
            get
            {
                return totalCoolingTime;
            }
        }

        /// <summary>
        /// プロパティ：室内総熱負荷暖房
        /// </summary>
        public decimal? TotalHeating
        {
            get
            {
                // This stays null until SetTotalHeating has been called.
                return totalHeating;
            }
        }

        /// <summary>
        /// 室内機は、本値を顕熱負荷MAX値として使用する。
        /// </summary>
        public decimal? MaxLoadCoolingSH
        {
            get
            {
               
                // Project.Current is read without an IsCurrent check, so a current project is
                // required; in 簡易選定モード there is no sensible maximum and null is returned.
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    return this.TotalCoolingSHTime.MaxValue;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 室内機は、本値を潜熱負荷MAX値として使用する。
        /// </summary>
        public decimal? MaxLoadCooling
        {
            get
            {
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // In detailed mode the cooling maximum is the MaxValue of TotalCoolingTime; in
                    // 簡易選定モード it is the subclass's SimpleTotalCooling.
                    return this.TotalCoolingTime.MaxValue;
                }
                else
                {
                    return this.SimpleTotalCooling;
                }
            }
        }

        /// <summary>
        /// 室内機は、本値を暖房負荷MAX値として使用する。
        /// </summary>
        public decimal? MaxLoadHeating
        {
            get
            {              
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // Heating is a single decimal rather than a time value, so detailed mode uses
                    // the stored TotalHeating directly.
                    return this.TotalHeating;
                }
                else
                {
                    return this.SimpleTotalHeating;
                }
            }
        }

        #endregion
        #region メソッド

        /// <summary>
        /// 室内総熱負荷冷却（顕熱）時刻SetValue
        /// </summary>
        /// <param name="time"></param>
        /// <param name="load"></param>
        public void SetTotalCoolingSH(ModelConstants.TimeTypes time, decimal? load)
        {
            // Writes go straight to the value's own SetValue; this object's IsDoRecord is not
            // consulted here, unlike in SetTotalHeating.
            this.totalCoolingSHTime.SetValue(time, load);
        }

        /// <summary>
        /// 室内総熱負荷冷却（潜熱）時刻SetValue
        /// </summary>
        /// <param name="time"></param>
        /// <param name="load"></param>
        public void SetTotalCoolingLH(ModelConstants.TimeTypes time, decimal? load)
        {
            this.totalCoolingLHTime.SetValue(time, load);
        }

        /// <summary>
        /// 室内総熱負荷冷却時刻SetValue
        /// </summary>
        /// <param name="time"></param>
        /// <param name="load"></param>
        public void SetTotalCooling(ModelConstants.TimeTypes time, decimal? load)
        {
            this.totalCoolingTime.SetValue(time, load);
        }

        /// <summary>
        /// 室内総熱負荷暖房SetValue
        /// </summary>
        /// <param name="load"></param>
        public void SetTotalHeating(decimal? load)
        {
            // When recording, the new and previous values are handed to DoRecordServer with the
            // same lambda for both actions, because undo and redo each just assign their argument
            // to totalHeating.
            if (this.IsDoRecord)
            {
                Action<decimal?> undoAct = (obj) => this.totalHeating = obj;
                DoRecordValue<decimal?> value = new DoRecordValue<decimal?>(load, this.totalHeating, undoAct, undoAct);
                DoRecordServer.SetNewValue(value);
            }
            else
            {
                // With recording off, the field is simply overwritten and no undo entry exists.
                this.totalHeating = load;
            }
        }

        #endregion

        #region 各種計算処理

        /// <summary>
        /// 室単位の計算処理を実行する。
        /// </summary>
        /// <param name="project"></param>
        public virtual void Calculation(Project project)
        {
        }

        /// <summary>
        /// 計算中情報を破棄する。
        /// </summary>
        public virtual void ClearCache()
        {
        }

        #endregion
    }
}
