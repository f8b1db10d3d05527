/*
 * Helpers for a docking control whose tab controls can sit inside nested groups.
 * DockTabControls.GetAll walks the items recursively, and every other class here uses it to find
 * tab controls. TabFloatingManager records each tab's dock mode and side when it is built so its
 * command can restore them; it also shows or hides floating tabs and writes the layout as XML.
 * DockControlManager replaces a bottom tab's floating with a window supplied by the caller.
 * DockControlInfo reads, applies and stores the layout as JSON in the app config under a key for
 * each screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Model;
using C1.WPF.Docking;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ドッキング画面のタブコントロールを探す共通処理
    /// </summary>
    internal static class DockTabControls
    {
        /// <summary>ドッキング画面の中のすべてのタブコントロール（グループの中も含む）</summary>
        public static IEnumerable<C1DockTabControl> GetAll(ItemsControl parent)
        {
            // Items that are neither tab controls nor ItemsControls are skipped. A nested
            // ItemsControl has its tabs yielded in its place, in item order.
            foreach (object item in parent.Items)
            {
                if (item is C1DockTabControl tab)
                {
                    yield return tab;
                }
                else if (item is ItemsControl group)
                {
                    foreach (var child in GetAll(group))
                    {
                        yield return child;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 作業画面の一部（タブ）をフローティングにして表示するドッキング画面の管理
    /// </summary>
    public class TabFloatingManager
    {
        private readonly C1DockControl dockCtrl;
        private readonly List<C1DockTabControl> initialTabControls;
        private readonly Dictionary<C1DockTabControl, (DockMode Mode, Dock Dock)> initialLayout;

        /// <param name="dockCtrl">ドッキング画面</param>
        /// <param name="tabControls">初めからあるタブコントロール（null ならドッキング画面にあるものすべて）</param>
        public TabFloatingManager(C1DockControl dockCtrl, C1DockTabControl[] tabControls)
        {
            this.dockCtrl = dockCtrl;
            // With null, every tab found now is taken. ToList makes a copy either way, so later
            // changes to the passed array do not affect it.
            initialTabControls = (tabControls ?? DockTabControls.GetAll(dockCtrl).ToArray()).ToList();
            // Records the mode and side of every tab present now, whatever tabControls was. Tabs
            // added later are not recorded, so the reset leaves them alone.
            initialLayout = DockTabControls.GetAll(dockCtrl).ToDictionary(tab => tab, tab => (tab.DockMode, tab.Dock));
            // The reset command can always execute.
            ResetWindowLayoutCommand = new DelegateCommand(() => true, ResetWindowLayout);
        }

        /// <summary>タブの配置を初めの配置に戻すコマンド</summary>
        public ICommand ResetWindowLayoutCommand { get; }

        private void ResetWindowLayout()
        {
            foreach (var item in initialLayout)
            {
                item.Key.DockMode = item.Value.Mode;
                item.Key.Dock = item.Value.Dock;
            }
        }

        /// <summary>フローティングのタブの表示・非表示（作業画面を切り替えたとき）</summary>
        public void SetAllFloatingWindowVisible(Visibility visibility)
        {
            // Only tabs floating at the time of the call change; docked tabs keep their
            // visibility.
            foreach (var tab in DockTabControls.GetAll(dockCtrl).Where(tab => tab.DockMode == DockMode.Floating))
            {
                tab.Visibility = visibility;
            }
        }

        /// <summary>
        /// タブの配置を文字列（ドッキング画面の Load で読める XML）にします。
        /// </summary>
        public string GetLocationInfo()
        {
            // Tabs without a Name are left out, because the name is the only way to match a tab
            // again. The enum values are written by their names.
            var root = new XElement("DockLayout",
                DockTabControls.GetAll(dockCtrl).Where(tab => !string.IsNullOrEmpty(tab.Name)).Select(tab =>
                    new XElement("TabControl",
                        new XAttribute("Name", tab.Name),
                        new XAttribute("DockMode", tab.DockMode),
                        new XAttribute("Dock", tab.Dock))));
            return root.ToString();
        }

        /// <summary>コントロールを表示しているウィンドウの状態（ウィンドウが無ければ Normal）</summary>
        public static WindowState GetWindowState(Control control)
        {
            Window window = control == null ? null : Window.GetWindow(control);
            // A null control, or one that is not in any window, gives Normal.
            return window?.WindowState ?? WindowState.Normal;
        }

        /// <summary>コントロールが、ドッキング画面に初めからはないタブコントロールか</summary>
        public static bool IsNewTabControl(C1DockControl dockCtrl, Control control)
        {
            // This gives false for anything that is not a tab control or when dockCtrl is null.
            // Otherwise it is true when the tab is not found anywhere in the docking control,
            // nested groups included.
            return control is C1DockTabControl tab && dockCtrl != null && !DockTabControls.GetAll(dockCtrl).Contains(tab);
        }
    }

    /// <summary>
    /// ドッキング画面の下のタブのフローティングを、作業画面が用意する別ウィンドウでの表示に置き換えます。
    /// </summary>
    public class DockControlManager
    {
        private readonly Func<object, bool> canFloating;
        private readonly Action<object> floating;

        /// <param name="dockCtrl">ドッキング画面</param>
        /// <param name="bottomTab">フローティングにできるタブコントロール</param>
        /// <param name="canFloating">フローティングにできるか</param>
        /// <param name="floating">フローティングの別ウィンドウを表示する処理</param>
        /// <param name="canResetWindowLayout">配置を戻せるか</param>
        /// <param name="resetWindowLayout">配置を戻す処理</param>
        public DockControlManager(C1DockControl dockCtrl, C1DockTabControl bottomTab,
            Func<object, bool> canFloating, Action<object> floating, Func<bool> canResetWindowLayout, Action resetWindowLayout)
        {
            this.canFloating = canFloating;
            this.floating = floating;
            ResetWindowLayoutCommand = new DelegateCommand(canResetWindowLayout, resetWindowLayout);
            dockCtrl.ItemDockModeChanged += (sender, e) =>
            {
                if (e.Item == bottomTab && e.NewDockMode == DockMode.Floating)
                {
                    // The tab is put straight back to docked, so the control's own floating never
                    // stays. The supplied window is shown only when canFloating agrees; otherwise
                    // the tab simply stays docked.
                    bottomTab.DockMode = DockMode.Docked;
                    if (this.canFloating(bottomTab))
                    {
                        this.floating(bottomTab);
                    }
                }
            };
        }

        /// <summary>配置を戻すコマンド</summary>
        public ICommand ResetWindowLayoutCommand { get; }
    }

    /// <summary>
    /// ドッキング画面のタブの配置（設定ファイルにJSONで保存する）
    /// </summary>
    [DataContract]
    public class DockControlInfo
    {
        /// <summary>タブコントロールの配置</summary>
        [DataContract]
        public class TabInfo
        {
            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public DockMode DockMode { get; set; }

            [DataMember]
            public Dock Dock { get; set; }
        }

        [DataMember]
        public List<TabInfo> Tabs { get; set; } = new List<TabInfo>();

        /// <summary>いまの配置を取得します。</summary>
        public static DockControlInfo GetInfo(C1DockControl dockCtrl)
        {
            return new DockControlInfo
            {
                Tabs = DockTabControls.GetAll(dockCtrl).Where(tab => !string.IsNullOrEmpty(tab.Name))
                    .Select(tab => new TabInfo { Name = tab.Name, DockMode = tab.DockMode, Dock = tab.Dock }).ToList(),
            };
        }

        /// <summary>配置を戻します（名前の合うタブコントロールだけ）。</summary>
        public static void SetInfo(C1DockControl dockCtrl, DockControlInfo info)
        {
            if (info == null)
            {
                return;
            }
            foreach (var tab in DockTabControls.GetAll(dockCtrl))
            {
                // The first saved entry with the tab's name is used. A tab with no matching entry
                // keeps its current layout.
                TabInfo tabInfo = info.Tabs.FirstOrDefault(item => item.Name == tab.Name);
                if (tabInfo != null)
                {
                    tab.DockMode = tabInfo.DockMode;
                    tab.Dock = tabInfo.Dock;
                }
            }
        }

        /// <summary>
        /// 保存した配置を読みます（無いか読めなければ defaultInfo）。
        /// </summary>
        /// <param name="name">保存名（画面のクラス名）</param>
        public static DockControlInfo Load(C1DockControl dockCtrl, AppConfig config, string name, DockControlInfo defaultInfo)
        {
            // The key is the screen name, an underscore and the DockCtrl constant, the same key
            // Save writes, so one screen's layout never overwrites another's.
            string json = config.GetValue(name + "_" + AppConfigConstants.DockCtrl, (string)null);
            if (json == null)
            {
                return defaultInfo;
            }
            try
            {
                // If the text parses to null or throws any exception, defaultInfo is returned, so
                // a bad stored value never stops the screen.
                return EntityBase.DeserializeJsonString<DockControlInfo>(json) ?? defaultInfo;
            }
            catch
            {
                return defaultInfo;
            }
        }

        /// <summary>配置を保存します。</summary>
        public void Save(AppConfig config, string name)
        {
            // The config file is written to disk right after the value is set, so the layout is
            // stored even if the app does not save again.
            config.SetValue(name + "_" + AppConfigConstants.DockCtrl, EntityBase.SerializeJson(this));
            config.SaveFile();
        }
    }
}
