/*
 * Offers a choice among appliance figures from the master equipment data, filtered to a single
 * appliance type, with the figure whose image file name matches the given one preselected. OK and
 * Cancel both close the view, but through different calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;

namespace Belnedex.Seacd.ViewModel
{
    public class UserEqIConViewModel : ViewModelBase
    {
        public UserEqIConViewModel(string imageFileName, bool isVAppliance, bool isOutdoor = true)
        {
            FigureImages = new List<ApplianceFigureEntity>();
            IEnumerable<ApplianceFigureEntity> images;

            // isVAppliance takes precedence over isOutdoor, so (true, false) still yields VApp
            // figures.
            if (isVAppliance)
            {
                images = MasterData.Current.EqData.FigureEntityContainer.Items
                    .Where(item => item.ApplianceType == ApplianceFigureEntity.ApplianceTypes.VApp);
            }
            else if(isOutdoor)
            {
                images = MasterData.Current.EqData.FigureEntityContainer.Items
                    .Where(item => item.ApplianceType == ApplianceFigureEntity.ApplianceTypes.Outdoor);
            }
            else
            {
                images = MasterData.Current.EqData.FigureEntityContainer.Items
                    .Where(item => item.ApplianceType == ApplianceFigureEntity.ApplianceTypes.Indoor);
            }
            // AddRange runs the deferred Where query once, so FigureImages is a snapshot taken at
            // construction.
            FigureImages.AddRange(images);

            // Null when no figure in the filtered list has this file name.
            SelectedItem = FigureImages.FirstOrDefault(item => item.ImageFileName == imageFileName);

            this.OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            // Cancel is always enabled and calls CloseView, whereas OK calls EnterCloseView.
            this.CancelCommand = new DelegateCommand(() => { return true; }, () => { this.CloseView(); });

        }

        public List<ApplianceFigureEntity> FigureImages { get; private set; }

        public ApplianceFigureEntity SelectedItem { get; set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private void OkExecute()
        {
            this.EnterCloseView();
        }

        /// <summary>
        /// Always true, so OK stays enabled even while SelectedItem is null.
        /// </summary>
        private bool OkCanExecute()
        {
            return true;
        }
    }
}
