/*
 * Dialog for the detailed settings of one louver (Garari) on an airflow node. The constructor
 * deep-clones the project's Garari with recording paused, and all edits go to that clone through a
 * single-row grid whose row object, VAirflowGarariInfo, clamps, rounds and derives values. OK
 * copies the edited fields back onto the project's Garari inside one do-record, updates the
 * project and resets the main view binding; Cancel just closes, so the clone is dropped.
 * VAirflowAppSettingGridCellView locks the computed columns and the total air volume column unless
 * direct input is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 通風: 在室設定 - ガラリの詳細設定
    ///     ViewModel。
    /// </summary>
    /// <remarks>
    /// * ガラリ編集は、主 UI に対して DeepClone した Garari
    ///     を作用させ、Ok された時に編集結果を主 UI に転送する。
    /// </remarks>
    public class VAirflowAppSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// ビューがコンボボックスを設定する列（VAirflowAppSettingGrid.GarariCols の値）。
        /// </summary>
        public enum GridColumns
        {
            /// <summary>
            /// Uses the grid column indexes 4 and 5, so the view can tell which columns get combo
            /// boxes.
            /// </summary>
            WindSpeed = VAirflowAppSettingGrid.GarariCols.有効開口風速,
            OpeningRatio = VAirflowAppSettingGrid.GarariCols.有効開口率,
        }

        /// <summary>
        /// Needs node.GarariUid to have a value; reading .Value on a null nullable throws
        /// InvalidOperationException.
        /// </summary>
        public VAirflowAppSettingViewModel(
            Project project,
            VAirflowNode node)
        {
            this.Project = project;
            this.Node = node;

            Project.PauseRecord();
            // The original is looked up by the node's Uid here, and again in OkExecute, which
            // writes the results back to it.
            Garari garari = project.VContainer.Gararis.TryItem(node.GarariUid.Value);
            this.Garari = garari.DeepClone<Garari>();
                // Garari が DeepClone で保持されないフィールド。
            this.Garari.AirVolumeByFlowing = garari.AirVolumeByFlowing;
            Project.ResumeRecord();

            // The grid is built after Garari is set, because its row wraps vm.Garari.
            ItemGrid = new VAirflowAppSettingGrid( this );

            CancelCommand = new DelegateCommand( () => true, () =>{
                this.CloseView();
            } );
            // OK is always enabled; no validation runs before the copy-back.
            OkCommand = new DelegateCommand( () => true, OkExecute );
        }

        public Project Project { get; }

        /// <summary>
        /// 編集対象のガラリを含む VAirflowNode。
        /// </summary>
        /// <remarks>
        /// * 編集結果の反映時、編集対象を特定するため、current を記憶しておく。
        /// </remarks>
        public VAirflowNode Node { get; private set; }

        /// <summary>
        /// このViewModel内で修正を行うガラリ。
        /// Ok 時に Node.Garari に反映される。
        /// DeepClone。
        /// </summary>
        public Garari Garari { get; private set; }

        /// <summary>
        /// ガラリ設定グリッド。
        /// </summary>
        public VAirflowAppSettingGrid ItemGrid { get; private set; }


        /// <summary>
        /// 選択しているガラリの種類。
        /// </summary>
        public Garari.GarariTypes SelectedGarariType
        {
            get { return this.Garari.GarariType; }
            set { this.Garari.GarariType = value; }
                // ここから PropertyChanged を発行しないこと。
                // コンボボックスのハイライト表示が不能となる。
        }

        /// <summary>
        /// 機器番号。テキストボックスの値と同期する。
        /// </summary>
        public string AppNumber
        {
            get { return Garari.AppNumber; }
            set { Garari.AppNumber = value; }
        }


        public System.Windows.Input.ICommand OkCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }


        #region ViewModelBase オーバーライド
        /// <summary>
        /// Refreshing the dialog only refreshes the grid.
        /// </summary>
        public override void Update()
        {
            this.ItemGrid.Update();
        }
        #endregion






        private void OkExecute()
        {
            // OK を押した時 coreItemGrid にフォーカスが残り、入力結果が
            // 反映されない不具合の対策。
            SetOkButtonFocus();

            // The copy-back and Project.Update are bracketed by BeginRecord and EndRecord so they
            // form one record.
            Belnedex.DoRecord.DoRecorder doRcd = 
                Project.DoRecordServer.BeginRecord( "エアフロー: ガラリの詳細設定" );

            // Looked up again by Uid so the write goes to the project's own instance and not to
            // the clone.
            Garari grd = Project.VContainer.Gararis.TryItem( Node.GarariUid.Value );

            // Nine edited fields are copied back; AirVolumeByFlowing is not, so it stays as the
            // project computed it.
            grd.GarariType     = Garari.GarariType;
            grd.AppNumber      = Garari.AppNumber;
            grd.AirVolume      = Garari.AirVolume;
            grd.IsAirVolumeInput = Garari.IsAirVolumeInput;
            grd.UnitCount      = Garari.UnitCount;
            grd.WindSpeed      = Garari.WindSpeed;
            grd.OpeningRatio   = Garari.OpeningRatio;
            grd.Width          = Garari.Width;
            grd.Height         = Garari.Height;

            // Project.Update runs after all fields are set, so derived values are recalculated
            // from the full edit.
            Project.Update();

            Project.DoRecordServer.EndRecord( doRcd );

            WorkViewLogic.ResetMainViewBind();

            // メインパネル - エアフロー経路 再表示。
            this.EnterCloseView();
        }








    /// <summary>
    /// ガラリ設定グリッド ViewModel 用。
    /// </summary>
    public class VAirflowAppSettingGrid : AbstractGrid<VAirflowGarariInfo>
    {
        /// <summary>
        /// Owning dialog; the row wraps its Garari clone, and redraw notifications go back through
        /// it.
        /// </summary>
        private readonly VAirflowAppSettingViewModel vm;


        public VAirflowAppSettingGrid( VAirflowAppSettingViewModel vm )
        {
            this.vm = vm;
            CellView = new VAirflowAppSettingGridCellView( this );
        }


        public override System.Collections.Generic.IList<VAirflowGarariInfo> RowItems
        {
            get
            {
                // Built once with a single row wrapping the dialog's clone, so every grid edit
                // changes the clone and not the project's Garari.
                if( rowItemList == null ) {
                    this.rowItemList = new List<VAirflowAppSettingViewModel.VAirflowGarariInfo>() {
                        new VAirflowAppSettingViewModel.VAirflowGarariInfo( vm.Garari ),
                    };
                }
                return rowItemList;
            }
        }


        public override void Redraw()
        {
            // After the base redraw, the dialog's bindings are reset so the view picks up the new
            // values.
            base.Redraw();
            vm.OnBindReset();
        }


        public override void RedrawRow()
        {
            base.RedrawRow();
            // Raises a property change for UpdateGridRow on the dialog after a single-row redraw.
            vm.OnPropertyChanged( UpdateGridRow );
        }


        /// <summary>
        /// Maps each GarariCols index to the VAirflowGarariInfo property it binds and its display
        /// format; AirVolumePerUnit, OpeningArea and Area have no setters, which matches the
        /// columns the cell view locks.
        /// </summary>
        protected override void InitDic()
        {
            var dic = GridColInfo.Dictionary;
            System.Type t = typeof( VAirflowGarariInfo );

            dic.Add( (int)GarariCols.直接入力, new GridValueColInfo( "IsAirVolumeInput", t ) );
            dic.Add( (int)GarariCols.全風量, new GridValueColInfo( "AirVolume", t, "###,###,##0" ) );
            dic.Add( (int)GarariCols.個数, new GridValueColInfo( "UnitCount", t, "#0" ) );
            dic.Add( (int)GarariCols.風量, new GridValueColInfo( "AirVolumePerUnit", t, "###,###,##0" ) );
            dic.Add( (int)GarariCols.有効開口風速, new GridValueColInfo( "WindSpeed", t, "#0.0" ) );
            dic.Add( (int)GarariCols.有効開口率, new GridValueColInfo( "OpeningRatio", t, "0.00" ) );
            dic.Add( (int)GarariCols.有効開口面積, new GridValueColInfo( "OpeningArea", t, "#,##0.00" ) );
            dic.Add( (int)GarariCols.幅, new GridValueColInfo( "Width", t, "##,##0" ) );
            dic.Add( (int)GarariCols.高さ, new GridValueColInfo( "Height", t, "##,##0" ) );
            dic.Add( (int)GarariCols.実面積, new GridValueColInfo( "Area", t, "#,##0.00" ) );
        }


        /// <summary>
        /// True only for the total air volume column while direct input is on, so a directly
        /// entered volume is drawn in a different colour from the computed one.
        /// </summary>
        public bool GetCellForegroundIsChanged( int row, int col )
        {
            VAirflowGarariInfo item = GetRowItem( row );
            if( col == (int)GarariCols.全風量 && item.IsAirVolumeInput ) {
                return true;
            }
            return false;
        }


        public IList<decimal> GetComboBoxWindSpeedList()
        {
            // The wind-speed combo entries come from Garari for the dialog's project.
            return Garari.GetComboBoxWindSpeedList( vm.Project );
        }


        public IList<decimal> GetComboBoxOpeningRatioList()
        {
            return Garari.GetComboBoxOpeningRatioList( vm.Project );
        }







        /// <summary>
        /// Column indexes used by InitDic, the cell view and GridColumns; changing a value moves
        /// the binding, the lock and the combo box together.
        /// </summary>
        public enum GarariCols
        {
            直接入力 = 0,
            全風量 = 1,
            個数 = 2,
            風量 = 3,
            有効開口風速 = 4,
            有効開口率 = 5,
            有効開口面積 = 6,
            幅 = 7,
            高さ = 8,
            実面積 = 9,
        };
    }





    /// <summary>
    /// ガラリ設定グリッド用の、各行ごとのデータ。
    /// </summary>
    public class VAirflowGarariInfo
    {
        public VAirflowGarariInfo( Garari garari )
        {
            this.Garari = garari;
        }




        /// <summary>
        /// The dialog's clone; every setter below writes into it.
        /// </summary>
        public Garari Garari { get; private set; }



        public string AppNumber
        {
            get { return Garari.AppNumber; }
            set
            {
                if( Garari.AppNumber != value ) {
                    Garari.AppNumber = value;
                }
            }
        }


        /// <summary>
        /// Switching direct input off puts the airflow-computed volume back into AirVolume,
        /// throwing away the typed value.
        /// </summary>
        public bool IsAirVolumeInput
        {
            get { return Garari.IsAirVolumeInput; }
            set
            {
                if( Garari.IsAirVolumeInput != value ) {
                    Garari.IsAirVolumeInput = value;
                    if( ! value ) {
                        Garari.AirVolume = Garari.AirVolumeByFlowing;
                    }
                }
            }
        }


        public decimal? AirVolume
        {
            get { return Garari.AirVolume; }
            set
            {
                if( Garari.AirVolume != value ) {
                    Garari.AirVolume = value;
                }
            }
        }


        public decimal? UnitCount
        {
            get { return Garari.UnitCount; }
            set
            {
                if( Garari.UnitCount != value ) {
                    Garari.UnitCount = value;
                }
            }
        }


        public decimal? AirVolumePerUnit
        {
            get { return Garari.AirVolumePerUnit; }
        }


        /// <summary>
        /// Values are rounded down to one decimal and clamped to 0 to 99.9, the clamp testing the
        /// raw input. Example: 3.47 becomes 3.4; 120 becomes 99.9; -2 becomes 0, stored as 0.0.
        /// Null clears the speed.
        /// </summary>
        [GridComboBoxCloseConfirm]
        public decimal? WindSpeed
        {
            get { return Garari.WindSpeed; }
            set
            {
                if( Garari.WindSpeed != value ) {
                    decimal? newWindSpeed = null;
                    if( value != null ) {
                        // ほかソースが RoundDown( 1桁 ) で丸めているので
                        // それに合わせる。
                        newWindSpeed = MathUtilities.RoundDown( value, 1 );
                        if( value > 99.9M ) {
                            newWindSpeed = 99.9M;
                        }
                        else if( value < 0 ) {
                            newWindSpeed = 0;
                        }
                        // このあと、丸め結果を文字列化し、さらに元の
                        // decimal? 型に戻すのは、decimal 型の数値が
                        // 最後に 0 になる問題を回避するため。
                        // 末尾 0 は、浮動小数点数のままで表示しようと
                        // しても、なぜかコンピュータが捨ててしまう問題。
                        string ws = newWindSpeed.Value.ToString( "#0.0" );
                        // The round trip through "#0.0" fixes the stored value at one decimal
                        // place, so 3 is stored as 3.0.
                        newWindSpeed = ConvertUtilities.ToNullableDecimal( ws );
                    }

                    Garari.WindSpeed = newWindSpeed;
                }
            }
        }


        /// <summary>
        /// Values are rounded down to two decimals and clamped to 0 to 1, the clamp testing the raw
        /// input. Example: 0.456 becomes 0.45, stored as "0.45"; 1.2 becomes 1.00; -0.1 becomes
        /// 0.00. Null clears the ratio.
        /// </summary>
        [GridComboBoxCloseConfirm]
        public decimal? OpeningRatio
        {
            get { return Garari.OpeningRatio; }
            set
            {
                if( Garari.OpeningRatio != value ) {
                    decimal? newOpeningRatio = null;
                    if( value != null ) {
                        // ほかソースが RoundDown( 2 ) で丸めているので
                        // それに合わせる。
                        newOpeningRatio = MathUtilities.RoundDown( value, 2 );
                        if( value > 1 ) {
                            newOpeningRatio = 1.00M;
                        }
                        else if( value < 0 ) {
                            newOpeningRatio = 0;
                        }
                        string r = newOpeningRatio.Value.ToString( "0.00" );
                        newOpeningRatio = ConvertUtilities.ToNullableDecimal( r );
                    }

                    Garari.OpeningRatio = newOpeningRatio;
                }
            }
        }


        public decimal? OpeningArea
        {
            get { return Garari.OpeningArea; }
        }


        /// <summary>
        /// When Height is empty and a positive width is set, the height is derived from the opening
        /// area: the area is scaled by 1000 twice, divided by the width, rounded up with
        /// MathUtilities.RoundUp at -1 digits and capped at 99999. Example: area 0.5 and width 500
        /// give 1000 before rounding. The derivation runs even when the width is unchanged.
        /// </summary>
        public decimal? Width
        {
            get { return Garari.Width; }
            set
            {
                const int toMilli = 1000;

                if( Garari.Width != value ) {
                    Garari.Width = value;
                }

                if( Height == null && value > 0 ) {
                    // OpeningArea 有効開口面積 ＝ Width 幅 × Height 高さ
                    var numMilli = (OpeningArea * toMilli) * toMilli;
                    var newHeight = MathUtilities.RoundUp( numMilli / value, -1 );
                    if( newHeight > 99999M ) {
                        newHeight = 99999M;
                    }
                    // Written to Garari.Height and not through the Height setter, so the mirror
                    // derivation there does not run.
                    Garari.Height = newHeight;
                }
            }
        }


        /// <summary>
        /// Mirror of Width: when Width is empty and a positive height is set, the width is derived
        /// as the area scaled by 1000 twice divided by the height, rounded up at -1 digits and
        /// capped at 99999.
        /// </summary>
        public decimal? Height
        {
            get { return Garari.Height; }
            set
            {
                const int toMilli = 1000;

                if( Garari.Height != value ) {
                    Garari.Height = value;
                }

                if( Width == null && value > 0 ) {
                    // OpeningArea 有効開口面積 ＝ Width 幅 × Height 高さ
                    var numMilli = (OpeningArea * toMilli) * toMilli;
                    var newWidth = MathUtilities.RoundUp( numMilli / value, -1 );
                    if( newWidth > 99999M ) {
                        newWidth = 99999M;
                    }
                    // Written to Garari.Width directly so the Width setter's derivation is not
                    // re-entered.
                    Garari.Width = newWidth;
                }
            }
        }


        public decimal? Area
        {
            get { return Garari.Area; }
        }


    }








    /// <summary>
    /// ガラリ一覧セルビュー用モデル。
    /// </summary>
    public class VAirflowAppSettingGridCellView : ICellView
    {
        /// <summary>
        /// Grid whose rows are checked for locks and visibility.
        /// </summary>
        private readonly VAirflowAppSettingGrid viewModelGrid;


        public VAirflowAppSettingGridCellView( VAirflowAppSettingGrid viewModelGrid )
        {
            this.viewModelGrid = viewModelGrid;
        }






        /// <summary>
        /// A missing row is locked. The total air volume column is locked unless direct input is
        /// on. The per-unit volume, opening area and real area columns are always locked because
        /// they are computed. Any other cell returns null, which leaves the lock decision to the
        /// caller.
        /// </summary>
        public bool? IsLocked( int row, int col )
        {
            VAirflowGarariInfo item = viewModelGrid.GetRowItem( row );
            if( item == null ) {
                return true;
            }

            if( col == (int)VAirflowAppSettingGrid.GarariCols.全風量 && ! item.IsAirVolumeInput ) {
                return true;
            }

            switch( col ) {
                case (int)VAirflowAppSettingGrid.GarariCols.風量:
                case (int)VAirflowAppSettingGrid.GarariCols.有効開口面積:
                case (int)VAirflowAppSettingGrid.GarariCols.実面積:
                    return true;
            }

            return null;
        }






        /// <summary>
        /// A value is hidden only when the row index has no item; every existing cell shows its
        /// value.
        /// </summary>
        public bool IsValueVisible( int row, int col )
        {
            VAirflowGarariInfo item = viewModelGrid.GetRowItem( row );
            if( item == null ) {
                return false;
            }

            return true;
        }
    }
    }
}
