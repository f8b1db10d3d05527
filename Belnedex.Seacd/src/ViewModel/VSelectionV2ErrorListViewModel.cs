using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;

namespace Belnedex.Seacd.ViewModel
{
  /// <summary>
  /// VSelectionV2ErrorListViewModel Class
  /// </summary>
  internal class VSelectionV2ErrorListViewModel : ViewModelBase
  {
    #region Private Fields

    // A list of error information linked to VSelectionV2.
    private IEnumerable<ErrorInfo> errorInfos;

    #endregion

    #region Events
    /// <summary>
    /// If you select error information registered in the Property
    /// This event will fire.
    /// </summary>
    public event ErrorInfoSelectedEventHandler ErrorInfoSelected;

    /// <summary>
    /// Defines a delegate for an event that processes an event
    /// that occurs when error information is selected.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    public delegate void ErrorInfoSelectedEventHandler(object sender, ErrorInfoSelectedEventArgs e);

    /// <summary>
    /// Data for events that handle events that occur when error information is selected.
    /// </summary>
    public class ErrorInfoSelectedEventArgs : EventArgs
    {
      /// <summary>
      /// Get property is Selected Error Information.
      /// </summary>
      public ErrorInfo ErrorInfo { get; private set; }

      /// <summary>
      /// ErrorInfoSelectedEventArgs Constructor
      /// </summary>
      /// <param name="errorInfo">Selected ErrorInfo</param>
      public ErrorInfoSelectedEventArgs(ErrorInfo errorInfo)
      {
        this.ErrorInfo = errorInfo;
      }
    }

    /// <summary>
    /// Fire Event that Error Information is selected.
    /// </summary>
    /// <param name="e">e</param>
    protected void OnErrorInfoSelected(ErrorInfoSelectedEventArgs e)
    {
      // Raising with no subscribers is a no-op rather than a NullReferenceException.
      if (this.ErrorInfoSelected != null)
      {
        this.ErrorInfoSelected(this, e);
      }
    }

    #endregion

    #region Public Constructors

    /// <summary>
    /// VSelectionV2ErrorListViewModel Constructor.
    /// </summary>
    public VSelectionV2ErrorListViewModel() : base()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Fire Event that Error Information is selected.
    /// </summary>
    public void RaiseErrorInfoSelected()
    {
      // SelectedItem may still be null here, and the event is then raised with a null ErrorInfo.
      this.OnErrorInfoSelected(new ErrorInfoSelectedEventArgs(this.SelectedItem));
    }

    #endregion

    #region Public Properties/Indexers
    /// <summary>
    /// Get/Set property is Selected Error Information.
    /// </summary>
    public ErrorInfo SelectedItem { get; set; }

    /// <summary>
    /// Get property is a list of error information linked to VSelectionV2.
    /// </summary>
    public IEnumerable<ErrorInfo> ErrorInfos
    {
      get
      {
        // Loaded on first read and cached until Update clears it, so later reads do not go back to
        // the project container.
        if (this.errorInfos == null)
        {
          this.errorInfos = Project.Current.ErrorInfoContainer.GetVSelectionErrorInfos();
        }
        return this.errorInfos;
      }
    }
    #endregion

    #region ViewModelBase Method
    /// <summary>
    /// Update ViewModel
    /// </summary>
    public override void Update()
    {
      // Only drops the cache; the list is fetched again from Project.Current on the next read of
      // ErrorInfos. No property change is raised here.
      this.errorInfos = null;
    }
    #endregion
  }
}
