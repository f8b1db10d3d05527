/*
 * Holds a validation report's text for display; callers set ReportText after construction.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class ValidationCheckReportViewModel : ViewModelBase
    {
        public ValidationCheckReportViewModel()
        {
        }

        public string ReportText { get; set; }
    }
}
