/*
 * Backs a dialog for choosing an appliance figure. The constructor filters the master figure list
 * by category and preselects the entry whose image file name matches the one passed in. It also
 * wires OK and Cancel commands that close the view. SelectedItem is public and settable, and holds
 * the selection when the view closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.ViewModel
{
    public class UserIConViewModel:ViewModelBase
    {
        #region Fields
        List<string> outdoorKey = new List<string>() { "EHP-01-O", "PAC-01-O", "PAC-02-O", "GHP-01-O" };
        #endregion

        #region Methods
        public UserIConViewModel(string imageFileName, bool isVAppliance, bool isOutdoor = true)
        {
            // リストから選ぶ
            FigureImages = new List<ApplianceFigureEntity>();
            // isVAppliance takes precedence: when true, only the three categories in the last
            // filter are listed and isOutdoor is ignored. Otherwise isOutdoor picks the three
            // outdoor-unit categories or the single indoor-unit category.
            var vAppliances = !isVAppliance ? isOutdoor ?  MasterData.Current.ApplianceFigureEntityContainer.Items.Where(item =>
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室外機 ||
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_マルチ ||
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室外機_GHP) :
                                        MasterData.Current.ApplianceFigureEntityContainer.Items.Where(item => item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室内機)://室内機
                                       MasterData.Current.ApplianceFigureEntityContainer.Items.Where(item =>
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.送風機_給排気 ||
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.外気処理機_全熱交換なし ||
                                            item.CategoryCode == EqDataConstants.ApplianceCategoryCodes.全熱交換器);

            FigureImages.AddRange(vAppliances);
            // 現在の値
            SelectedItem = FigureImages.FirstOrDefault(item => item.ImageFileName == imageFileName);

            // OK calls EnterCloseView and Cancel calls CloseView; both commands can always
            // execute.
            OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }
        #endregion

        #region Properties
        public List<ApplianceFigureEntity> FigureImages { get; private set; }
        public ApplianceFigureEntity SelectedItem { get; set; }
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        #endregion

        #region Commands
        void OkExecute()
        {
            EnterCloseView();
        }

        bool OkCanExecute()
        {
            return true;
        }
        #endregion
    }
}
