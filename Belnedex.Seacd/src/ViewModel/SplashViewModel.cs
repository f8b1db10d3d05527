using System;
using System.Windows;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Properties;


namespace Belnedex.Seacd.ViewModel
{
    // スプラッシュ ViewModel
    public class SplashViewModel : ViewModelBase
    {
        private int progressValue = 0;


        public SplashViewModel()
        {
        }


        // タイトル
        public string Title
        {
            // Example: title T and program version V give T, a blank line, then Version V.
            get { return Root.Title + Environment.NewLine + Environment.NewLine + "Version " + Root.ProgramVersion; }
        }



        // 版名
        public string EditionText
        {
            get { return EditionManager.GetEditionText(Root.EditionMode); }
        }


        // 試用の表示
        public Visibility TrialVisibility
        {
            get
            {
                // Stays collapsed when there is no license manager. It is shown for either trial
                // kind.
                Visibility value = Visibility.Collapsed;
                if(Root.LicenseManager != null)
                {
                    if(Root.LicenseManager.IsTrialUser || Root.LicenseManager.IsNoLimitTrialUser)
                    {
                        value = Visibility.Visible;
                    }
                }
                return value;
            }
        }



        // 著作権情報
        public string Copyright
        {
            get
            {
                // Read from the assembly's AssemblyCopyrightAttribute.
                return ((System.Reflection.AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Root.Assembly, typeof(System.Reflection.AssemblyCopyrightAttribute))).Copyright;
            }
        }



        // バージョン情報
        public string Version
        {
            // Formatted by Version.ToString from the assembly name, not from Root.ProgramVersion
            // as in Title.
            get { return Root.AssemblyName.Version.ToString(); }
        }



        // プログレス バー
        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                // Setting the same value again raises no event.
                if(value != progressValue)
                {
                    progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }
    }
}
