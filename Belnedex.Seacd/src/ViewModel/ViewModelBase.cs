/*
 * Base for the view models. It raises PropertyChanged and a PreviewPropertyChanged event meant to
 * come before it, offers optional callbacks the view sets for closing or focusing, and owns one
 * Messenger per instance. Update and ClearData are empty hooks that derived models override. A
 * binding reset is sent as a change to the property name this.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;


namespace Belnedex.Seacd.ViewModel
{
    // ViewModel 基底クラス
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        // データ束縛をリセットするプロパティ名
        public const string BindResetPropertyName = "this";


        // 変更前のプロパティに対するイベント
        public event PropertyChangedEventHandler PreviewPropertyChanged;

        // プロパティに対するイベント
        public event PropertyChangedEventHandler PropertyChanged;


        // 確定して、View を閉じる際に呼び出される
        public Action EnterCloseViewHandler { protected get; set; }

        // View を閉じる際に呼び出される
        public Action CloseViewHandler { protected get; set; }

        // View の OK ボタンにフォーカスを設定する際に呼び出される
        public Action SetOkButtonFocusHandler { protected get; set; }


        // 確定して、View を閉じる
        protected void EnterCloseView()
        {
            // Each view callback is optional. When none is set, the call does nothing.
            if(EnterCloseViewHandler != null)
            {
                EnterCloseViewHandler();
            }
        }



        // View を閉じる
        protected void CloseView()
        {
            if(CloseViewHandler != null)
            {
                CloseViewHandler();
            }
        }



        // フォーカスを設定する
        protected void SetOkButtonFocus()
        {
            if(SetOkButtonFocusHandler != null)
            {
                SetOkButtonFocusHandler();
            }
        }



        // メッセージャ
        public Messenger Messenger { get; } = new Messenger();



        // 変更前のプロパティに対するイベントを呼び出す
        public virtual bool RaisePreviewPropertyChangedEvent(string name)
        {
            bool raised = false;
            // Returns whether any handler received the event. OnBindReset uses this result to
            // choose between the preview event and PropertyChanged.
            if(PreviewPropertyChanged != null)
            {
                PreviewPropertyChanged(this, new PropertyChangedEventArgs(name));
                raised = true;
            }
            return raised;
        }


        // 変更前のプロパティに対して
        protected virtual void OnPreviewPropertyChanged(string name)
        {
            RaisePreviewPropertyChangedEvent(name);
        }


        // プロパティに対するイベントを呼び出す
        public virtual bool RaisePropertyChangedEvent(string name)
        {
            // Returns true only when a PropertyChanged handler was attached and invoked.
            bool raised = false;
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
                raised = true;
            }
            return raised;
        }


        // プロパティに対して
        protected virtual void OnPropertyChanged(string name)
        {
            // Derived view models call this with a property name. Overriders can intercept the
            // notifications raised through it.
            RaisePropertyChangedEvent(name);
        }


        // データ束縛をリセット
        public virtual void OnBindReset()
        {
            // 変更前のプロパティに対するイベントを呼び出す
            if(!RaisePreviewPropertyChangedEvent(BindResetPropertyName))
            {
                // 変更前のプロパティに対するイベントが未設定なら、プロパティに対するイベントを呼び出す
                RaisePropertyChangedEvent(BindResetPropertyName);
            }
        }


        // データ束縛リセットの確定前に
        public virtual void OnPreviewBindReset()
        {
            // Raises only the preview event for this, even when no preview handler exists.
            // OnBindReset, by contrast, falls back to PropertyChanged when no preview handler is
            // attached.
            RaisePreviewPropertyChangedEvent(BindResetPropertyName);
        }


        // 最新状態への更新
        public virtual void Update()
        {
        }


        // データの消去
        public virtual void ClearData()
        {
        }
    }
}
