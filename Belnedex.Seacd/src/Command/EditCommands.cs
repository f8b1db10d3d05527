/*
 * Declares the edit commands for the main window. Undo and Redo, with their range variants, are
 * DelegateCommands that act on the current project's DoRecordServer, and each execute method runs
 * the same sequence: wait cursor, WorkViewLogic.Validation, the record-server call,
 * Project.Update, ResetMainViewBind(true), then the saved cursor is restored. The other commands
 * are RoutedCommands with no logic in this class, so WPF routes them from the focused element to
 * whichever CommandBinding handles them. Each command sits in a private static field behind a
 * getter-only property, so it cannot be replaced from outside the class. Two TextBox helpers
 * supply a Delete handler for text selections.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.Command
{
  /// <summary>
  /// コマンドEditCommands
  /// </summary>
  public static class EditCommands
  {
    #region Undoプロパティ
    /// <summary>
    /// Undoプロパティ
    /// </summary>
    private static ICommand _Undo = new DelegateCommand(CanUndoExecute, UndoExecute);
    public static ICommand Undo { get { return _Undo; } }

    /// <summary>
    /// Refused when there is no project, no DoRecordServer, nothing to undo, or while GridTools
    /// reports the focused grid is editing; the null check comes before CanUndoExecute is read, so
    /// the short-circuit keeps a missing server from being dereferenced.
    /// </summary>
    public static bool CanUndoExecute()
    {
      bool ret = false;
      if (Project.IsCurrent
        && Project.Current.DoRecordServer != null
        && Project.Current.DoRecordServer.CanUndoExecute
        && !GridTools.IsFocusGridEditing())
      {
        ret = true;
      }
      return ret;
    }

    public static void UndoExecute()
    {
      //ウォッチカーソル
      Cursor cur = Mouse.OverrideCursor;
      // The previous override cursor is saved and restored at the end instead of being set to
      // null, so a wait cursor already set by a caller is kept.
      Mouse.OverrideCursor = Cursors.Wait;

      //検証
      WorkViewLogic.Validation();

      Project.Current.DoRecordServer.UndoExecute();

      //プロジェクト更新
      Project.Current.Update();

      //ビューバインド更新
      WorkViewLogic.ResetMainViewBind(true);

      //ウォッチカーソル解除
      Mouse.OverrideCursor = cur;
    }

    /// <summary>
    /// Same sequence as UndoExecute, but hands the given DoRecorder to UndoRangeExecute;
    /// CanUndoExecute is not consulted here, so the caller must ensure a current project with a
    /// DoRecordServer exists.
    /// </summary>
    public static void UndoRangeExecute(Belnedex.DoRecord.DoRecorder doRecorder)
    {
      //ウォッチカーソル
      Cursor cur = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      //検証
      WorkViewLogic.Validation();

      Project.Current.DoRecordServer.UndoRangeExecute(doRecorder);

      //プロジェクト更新
      Project.Current.Update();

      //ビューバインド更新
      WorkViewLogic.ResetMainViewBind(true);

      //ウォッチカーソル解除
      Mouse.OverrideCursor = cur;
    }
    #endregion

    #region Redoプロパティ
    /// <summary>
    /// Redoプロパティ
    /// </summary>
    private static ICommand _Redo = new DelegateCommand(CanRedoExecute, RedoExecute);
    public static ICommand Redo { get { return _Redo; } }

    /// <summary>
    /// Mirrors CanUndoExecute, using the server's CanRedoExecute flag and the same grid-editing
    /// guard.
    /// </summary>
    public static bool CanRedoExecute()
    {
      bool ret = false;
      if (Project.IsCurrent
        && Project.Current.DoRecordServer != null
        && Project.Current.DoRecordServer.CanRedoExecute
        && !GridTools.IsFocusGridEditing())
      {
        ret = true;
      }
      return ret;
    }

    public static void RedoExecute()
    {
      //ウォッチカーソル
      Cursor cur = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      //検証
      WorkViewLogic.Validation();

      // Redo runs between the same validation and the same update and rebind steps as undo, so
      // both directions leave the views in the same state.
      Project.Current.DoRecordServer.RedoExecute();
          
      //プロジェクト更新
      Project.Current.Update();

      //ビューバインド更新
      WorkViewLogic.ResetMainViewBind(true);

      //ウォッチカーソル解除
      Mouse.OverrideCursor = cur;
    }

    /// <summary>
    /// Redo counterpart of UndoRangeExecute; it also skips the can-execute check, so a current
    /// project with a DoRecordServer is a precondition.
    /// </summary>
    public static void RedoRangeExecute(Belnedex.DoRecord.DoRecorder doRecorder)
    {
      //ウォッチカーソル
      Cursor cur = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      //検証
      WorkViewLogic.Validation();

      Project.Current.DoRecordServer.RedoRangeExecute(doRecorder);

      //プロジェクト更新
      Project.Current.Update();

      //ビューバインド更新
      WorkViewLogic.ResetMainViewBind(true);

      //ウォッチカーソル解除
      Mouse.OverrideCursor = cur;
    }
    #endregion

    #region Cutプロパティ
    /// <summary>
    /// Cutプロパティ
    /// </summary>
    private static ICommand _Cut = new RoutedCommand("Cut", typeof(EditCommands));
    /// <summary>
    /// The string passed to RoutedCommand becomes its Name and typeof(EditCommands) its OwnerType;
    /// neither carries behaviour, because the handler is the CommandBinding met while the command
    /// routes through the element tree.
    /// </summary>
    public static ICommand Cut { get { return _Cut; } }
    #endregion

    #region Copyプロパティ
    /// <summary>
    /// Copyプロパティ
    /// </summary>
    private static ICommand _Copy = new RoutedCommand("Copy", typeof(EditCommands));
    /// <summary>
    /// Copy and CopyGrid are separate RoutedCommand instances, so a binding registered for one
    /// never receives the other.
    /// </summary>
    public static ICommand Copy { get { return _Copy; } }
    #endregion

    #region CopyGridプロパティ
    /// <summary>
    /// CopyGridプロパティ
    /// </summary>
    private static ICommand _CopyGrid = new RoutedCommand("CopyGrid", typeof(EditCommands));
    public static ICommand CopyGrid { get { return _CopyGrid; } }
    #endregion

    #region Pasteプロパティ
    /// <summary>
    /// Pasteプロパティ
    /// </summary>
    private static ICommand _Paste = new RoutedCommand("Paste", typeof(EditCommands));
    /// <summary>
    /// Paste and PasteSelectionAppliance are likewise distinct instances and need their own
    /// bindings.
    /// </summary>
    public static ICommand Paste { get { return _Paste; } }
    #endregion
    
    #region PasteSelectionApplianceプロパティ
    /// <summary>
    /// PasteSelectionApplianceプロパティ
    /// </summary>
    private static ICommand _PasteSelectionAppliance = new RoutedCommand("PasteSelectionAppliance", typeof(EditCommands));
    public static ICommand PasteSelectionAppliance { get { return _PasteSelectionAppliance; } }
    #endregion

    #region Deleteプロパティ
    /// <summary>
    /// Deleteプロパティ
    /// </summary>
    private static ICommand _Delete = new RoutedCommand("Delete", typeof(EditCommands));
    /// <summary>
    /// This Delete command is an EditCommands instance, separate from the built-in
    /// ApplicationCommands.Delete, so bindings for the built-in command do not handle it.
    /// </summary>
    public static ICommand Delete { get { return _Delete; } }
    #endregion

    #region DeleteKeyGestureプロパティ
    /// <summary>
    /// DeleteKeyGestureプロパティ
    /// </summary>
    private static KeyGesture _DeleteKeyGesture = new KeyGesture(Key.Delete);
    /// <summary>
    /// A KeyGesture for the Delete key with no modifier keys, exposed for use in input bindings; it
    /// is not added to the Delete command's InputGestures in this class.
    /// </summary>
    public static KeyGesture DeleteKeyGesture { get { return _DeleteKeyGesture; } }
    #endregion

    #region SelectAllプロパティ
    /// <summary>
    /// SelectAllプロパティ
    /// </summary>
    private static ICommand _SelectAll = new RoutedCommand("SelectAll", typeof(EditCommands));
    /// <summary>
    /// Created without an input gesture collection, these routed commands have empty InputGestures,
    /// so any keyboard shortcut must come from an InputBinding.
    /// </summary>
    public static ICommand SelectAll { get { return _SelectAll; } }
    #endregion

    #region Clearプロパティ
    /// <summary>
    /// Clearプロパティ
    /// </summary>
    private static ICommand _Clear = new RoutedCommand("Clear", typeof(EditCommands));
    /// <summary>
    /// When no CommandBinding in the route handles a routed command, WPF reports it as not
    /// executable, so controls bound to it are disabled.
    /// </summary>
    public static ICommand Clear { get { return _Clear; } }
    #endregion

    #region Insertプロパティ
    /// <summary>
    /// Insertプロパティ
    /// </summary>
    private static ICommand _Insert = new RoutedCommand("Insert", typeof(EditCommands));
    public static ICommand Insert { get { return _Insert; } }
    #endregion

    #region AddZoneApplianceプロパティ
    /// <summary>
    /// AddZoneApplianceプロパティ
    /// </summary>
    private static ICommand _AddZoneAppliance = new RoutedCommand("AddZoneAppliance", typeof(EditCommands));
    /// <summary>
    /// AddZoneAppliance and DeleteZoneAppliance route independently, so an element may handle one
    /// without the other.
    /// </summary>
    public static ICommand AddZoneAppliance { get { return _AddZoneAppliance; } }
    #endregion

    #region DeleteZoneApplianceプロパティ
    /// <summary>
    /// DeleteZoneApplianceプロパティ
    /// </summary>
    private static ICommand _DeleteZoneAppliance = new RoutedCommand("DeleteZoneAppliance", typeof(EditCommands));
    public static ICommand DeleteZoneAppliance { get { return _DeleteZoneAppliance; } }
    #endregion

    #region Searchプロパティ
    /// <summary>
    /// Searchプロパティ
    /// </summary>
    private static ICommand _Search = new RoutedCommand("Search", typeof(EditCommands));
    /// <summary>
    /// Search and Replace carry no state of their own; whatever they act on is decided by the
    /// handling binding.
    /// </summary>
    public static ICommand Search { get { return _Search; } }
    #endregion

    #region Replaceプロパティ
    /// <summary>
    /// Replaceプロパティ
    /// </summary>
    private static ICommand _Replace = new RoutedCommand("Replace", typeof(EditCommands));
    public static ICommand Replace { get { return _Replace; } }
    #endregion

    #region CancelSortModeプロパティ
    /// <summary>
    /// CancelSortModeプロパティ
    /// </summary>
    private static ICommand _CancelSortMode = new RoutedCommand("CancelSortMode", typeof(EditCommands));
    public static ICommand CancelSortMode { get { return _CancelSortMode; } }
    #endregion

    #region MoveFrontプロパティ
    /// <summary>
    /// MoveFrontプロパティ
    /// </summary>
    private static ICommand _MoveFront = new RoutedCommand("MoveFront", typeof(EditCommands));
    /// <summary>
    /// MoveFront and MoveBack are a pair of separate commands, each resolved by its own binding.
    /// </summary>
    public static ICommand MoveFront { get { return _MoveFront; } }
    #endregion

    #region MoveBackプロパティ
    /// <summary>
    /// MoveBackプロパティ
    /// </summary>
    private static ICommand _MoveBack = new RoutedCommand("MoveBack", typeof(EditCommands));
    public static ICommand MoveBack { get { return _MoveBack; } }
    #endregion

    #region MoveLeftプロパティ
    /// <summary>
    /// MoveLeftプロパティ
    /// </summary>
    private static ICommand  _MoveLeft = new RoutedCommand("MoveLeft", typeof(EditCommands));
    /// <summary>
    /// MoveLeft and MoveRight follow the same pattern as the front and back moves.
    /// </summary>
    public static ICommand MoveLeft { get { return _MoveLeft; } }
    #endregion

    #region MoveRightプロパティ
    /// <summary>
    /// MoveRightプロパティ
    /// </summary>
    private static ICommand  _MoveRight = new RoutedCommand("MoveRight", typeof(EditCommands));
    public static ICommand MoveRight { get { return _MoveRight; } }
    #endregion

    #region AlignLeftプロパティ
    /// <summary>
    /// AlignLeftプロパティ
    /// </summary>
    private static ICommand _AlignLeft = new RoutedCommand("AlignLeft", typeof(EditCommands));
    /// <summary>
    /// The four Align commands are separate instances, so a binding covers exactly one alignment
    /// direction.
    /// </summary>
    public static ICommand AlignLeft { get { return _AlignLeft; } }
    #endregion

    #region AlignRightプロパティ
    /// <summary>
    /// AlignRightプロパティ
    /// </summary>
    private static ICommand _AlignRight = new RoutedCommand("AlignRight", typeof(EditCommands));
    public static ICommand AlignRight { get { return _AlignRight; } }
    #endregion

    #region AlignTopプロパティ
    /// <summary>
    /// AlignTopプロパティ
    /// </summary>
    private static ICommand _AlignTop = new RoutedCommand("AlignTop", typeof(EditCommands));
    public static ICommand AlignTop { get { return _AlignTop; } }
    #endregion

    #region AlignBottomプロパティ
    /// <summary>
    /// AlignBottomプロパティ
    /// </summary>
    private static ICommand _AlignBottom = new RoutedCommand("AlignBottom", typeof(EditCommands));
    public static ICommand AlignBottom { get { return _AlignBottom; } }
    #endregion

    #region MoveAcSystemLocationプロパティ
    /// <summary>
    /// MoveAcSystemLocationプロパティ
    /// </summary>
    private static ICommand _MoveAcSystemLocation = new RoutedCommand("MoveAcSystemLocation", typeof(EditCommands));
    /// <summary>
    /// MoveAcSystemLocation, ResetAcSystemLocation and CreateAcSystem are each a separate
    /// RoutedCommand, so every one needs its own binding.
    /// </summary>
    public static ICommand MoveAcSystemLocation { get { return _MoveAcSystemLocation; } }
    #endregion

    #region ResetAcSystemLocationプロパティ
    /// <summary>
    /// ResetAcSystemLocationプロパティ
    /// </summary>
    private static ICommand _ResetAcSystemLocation = new RoutedCommand("ResetAcSystemLocation", typeof(EditCommands));
    public static ICommand ResetAcSystemLocation { get { return _ResetAcSystemLocation; } }
    #endregion

    #region CreateAcSystemプロパティ
    /// <summary>
    /// CreateAcSystemプロパティ
    /// </summary>
    private static ICommand _CreateAcSystem = new RoutedCommand("CreateAcSystem", typeof(EditCommands));
    public static ICommand CreateAcSystem { get { return _CreateAcSystem; } }
    #endregion

    #region InsertAboveプロパティ
    /// <summary>
    /// InsertAboveプロパティ
    /// </summary>
    private static ICommand _InsertAbove = new RoutedCommand("InsertAbove", typeof(EditCommands));
    /// <summary>
    /// InsertAbove and InsertBelow are distinct from Insert, so a binding for Insert does not
    /// receive them.
    /// </summary>
    public static ICommand InsertAbove { get { return _InsertAbove; } }
    #endregion

    #region InsertBelowプロパティ
    /// <summary>
    /// InsertBelowプロパティ
    /// </summary>
    private static ICommand _InsertBelow = new RoutedCommand("InsertBelow", typeof(EditCommands));
    public static ICommand InsertBelow { get { return _InsertBelow; } }
    #endregion

    #region CopyToOtherSystemプロパティ
    /// <summary>
    /// CopyToOtherSystemプロパティ
    /// </summary>
    private static ICommand _CopyToOtherSystem = new RoutedCommand("CopyToOtherSystem", typeof(EditCommands));
    public static ICommand CopyToOtherSystem { get { return _CopyToOtherSystem; } }
    #endregion

    /// <summary>
    /// True only for a TextBox with a non-empty selection; a null obj, any other control, or a
    /// TextBox with nothing selected gives false.
    /// </summary>
    public static bool TextBoxDeleteCanExecute(object obj)
    {
      TextBox t = obj as TextBox;
      bool ret = false;
      if (t != null && t.SelectedText != null && t.SelectedText.Length > 0)
      {
        ret = true;
      }
      return ret;
    }

    public static void TextBoxDeleteExecute(object obj)
    {
      TextBox t = obj as TextBox;
      if (t != null)
      {
        // Assigning SelectedText replaces the selection, so the selected characters are removed
        // and the rest of the text stays in place.
        t.SelectedText = "";
      }
    }
  }
}
