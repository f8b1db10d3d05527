/*
 * Declares a view model whose constructor and Update override do nothing.
 */
namespace Belnedex.Seacd.ViewModel
{
    class VAirflowViewModel : ViewModelBase
    {
        public VAirflowViewModel() 
        {
        }

        public override void Update()
        {
        }
    }
}
