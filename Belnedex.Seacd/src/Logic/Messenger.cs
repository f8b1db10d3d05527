/*
 * Lets logic code ask for a dialog without showing one itself. Send wraps a MessengerMessage in
 * MessengerEventArgs and raises ShowMessage. A subscriber shows the dialog and writes the user's
 * choice into the args, and Send returns that choice. With no subscriber, nothing is shown and the
 * result stays MessageBoxResult.None.
 */
using System.Windows;

namespace Belnedex.Seacd.Logic
{
    #region Messengerクラス

    /// <summary>
    /// 汎用メッセージクラス。
    /// 実際にメッセージダイアログを表示するにはイベント登録が必要になる。
    /// </summary>
    public class Messenger
    {
        #region ShowMessageイベント

        public delegate void ShowMessageEventHandler(object sender, MessengerEventArgs e);

        /// <summary>
        /// Subscribers run synchronously inside Send and all share one args object, so the Result
        /// written by the last handler to run is the one returned.
        /// </summary>
        public event ShowMessageEventHandler ShowMessage;

        #endregion

        /// <summary>
        /// メッセージを送信する。
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public MessageBoxResult Send(MessengerMessage message)
        {
            var e = new MessengerEventArgs(message);
            OnSend(e);
            // Read only after OnSend returns, so it holds whatever the handlers wrote. If none
            // wrote anything, it is the default MessageBoxResult.None.
            return e.Result;
        }

        protected void OnSend(MessengerEventArgs e)
        {
            if (ShowMessage != null)
            {
                ShowMessage(this, e);
            }
        }
    }

    #endregion

    #region MessengerMessageクラス

    /// <summary>
    /// 指定したメッセージを保持するクラス。
    /// </summary>
    public class MessengerMessage
    {
        /// <summary>
        /// メッセージダイアログのメッセージ。
        /// </summary>
        public string MessageText { get; set; }
        /// <summary>
        /// メッセージダイアログのタイトル。
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// メッセージダイアログのボタン。
        /// </summary>
        public MessageBoxButton Button { get; set; }
        /// <summary>
        /// メッセージダイアログのアイコン。
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// メッセージダイアログ用メッセージを指定してメッセージフォームを初期化する。
        /// </summary>
        /// <param name="messageText">メッセージダイアログのメッセージ</param>
        /// <param name="caption">メッセージダイアログのタイトル</param>
        /// <param name="button">メッセージダイアログのボタン</param>
        /// <param name="icon">メッセージダイアログのアイコン</param>
        public MessengerMessage(string messageText, string caption,
            MessageBoxButton button, MessageBoxImage icon)
        {
            MessageText = messageText;
            Caption = caption;
            Button = button;
            Icon = icon;
        }

        /// <summary>
        /// ステータス用メッセージを指定してメッセージフォームを初期化する。
        /// </summary>
        /// <param name="statusMessageText"></param>
        public MessengerMessage(string statusMessageText)
        {
            // Caption stays null, and Button and Icon keep their enum defaults,
            // MessageBoxButton.OK and MessageBoxImage.None.
            MessageText = statusMessageText;
        }

        /// <summary>
        /// メッセージダイアログ用Exceptionを指定してメッセージフォームを初期化する。
        /// </summary>
        /// <param name="ex"></param>
        public MessengerMessage(System.Exception ex)
        {
            // The text comes from ExceptionLogic.GetMessage with a null second argument. The
            // dialog is fixed to an OK button with an error icon, captioned with Root.Title.
            MessageText = ExceptionLogic.GetMessage(ex, null);
            Caption = Root.Title;
            Button = MessageBoxButton.OK;
            Icon = MessageBoxImage.Error;
        }
    }
    #endregion

    #region MessengerEventArgs

    /// <summary>
    /// Messenger.ShowMessageイベントの内容。
    /// </summary>
    public class MessengerEventArgs : System.EventArgs
    {
        public MessengerEventArgs(MessengerMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// Read-only, so handlers pass data back only through Result.
        /// </summary>
        public MessengerMessage Message { get; }

        /// <summary>
        /// 操作結果。
        /// </summary>
        public MessageBoxResult Result { get; set; }
    }
    #endregion
}
