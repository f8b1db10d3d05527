/*
 * Supplies the start screen with the long license message, its colour and its visibility, all
 * recomputed from Root.LicenseManager on each get. The recent-file list is loaded once and cached
 * until Update clears it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Seacd.LicenseDialog;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Properties;


namespace Belnedex.Seacd.ViewModel
{
    // スタート画面 ViewModel
    internal class StartViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first read and again after Update. Otherwise it holds the list returned
        /// by FileAccessInfo.GetItems.
        /// </summary>
        private IList<FileAccessInfo> accessFileInfos;



        public StartViewModel()
        {
        }



        // ライセンス情報
        public string LicenseInfo
        {
            get
            {
                string licenseInfo = null;
                licenseInfo = LicenseMessage.GetLongMessage(Root.LicenseManager);
                return licenseInfo;
            }
        }


        // ライセンス情報の文字色
        public Brush LicenseInfoForeground
        {
            get
            {
                Brush foreground = null;
                foreground = LicenseMessage.GetMessageBrush(Root.LicenseManager);
                return foreground;
            }
        }


        // ライセンス情報の可視性
        public Visibility LicenseInfoVisibility
        {
            get
            {
                Visibility visibility = Visibility.Hidden;
                visibility = LicenseMessage.GetMessageVisibility(Root.LicenseManager);
                return visibility;
            }
        }


        // 最近使ったファイル
        public IList<FileAccessInfo> FileAccessInfos
        {
            get
            {
                // Loads the list on the first read only, so later changes to the recent files
                // appear only after Update.
                if(accessFileInfos == null)
                {
                    accessFileInfos = FileAccessInfo.GetItems();
                }
                return accessFileInfos;
            }
        }


        public override void Update()
        {
            // Clearing the cache makes the next FileAccessInfos read reload the list. No
            // PropertyChanged is raised here.
            accessFileInfos = null;
        }
    }
}
