// Stand-in for C1.WPF.Docking.C1DockControl (ComponentOne WPF docking): a plain container of dock groups and tab controls; it draws no docking picker.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace C1.WPF.Docking
{
    public enum DockMode
    {
        Docked,
        Floating,
        Sliding,
    }

    public class C1DockControl : ItemsControl
    {
        /// <summary>Raised before the docking picker shows while a pane is dragged; there is no dragging here.</summary>
        public event EventHandler<PickerLoadingEventArgs> PickerLoading;

        /// <summary>Raised when a tab control of this dock control changes its DockMode.</summary>
        public event EventHandler<ItemDockModeChangedEventArgs> ItemDockModeChanged;

        /// <summary>
        /// Applies a saved layout: every element of <paramref name="layout"/> (itself included) with a Name
        /// attribute that names a tab control of this dock control sets that control's DockMode and Dock
        /// from its attributes of the same names, where they are given.
        /// </summary>
        public void Load(XElement layout, bool ignoreMissingItems)
        {
            foreach (XElement element in layout.DescendantsAndSelf())
            {
                string name = (string)element.Attribute("Name");
                if (name == null)
                {
                    continue;
                }
                C1DockTabControl tab = this.FindTabControl(this, name);
                if (tab == null)
                {
                    if (!ignoreMissingItems)
                    {
                        throw new InvalidOperationException("No dock tab control named " + name);
                    }
                    continue;
                }
                string dockMode = (string)element.Attribute("DockMode");
                if (dockMode != null)
                {
                    tab.DockMode = (DockMode)Enum.Parse(typeof(DockMode), dockMode);
                }
                string dock = (string)element.Attribute("Dock");
                if (dock != null)
                {
                    tab.Dock = (Dock)Enum.Parse(typeof(Dock), dock);
                }
            }
        }

        private C1DockTabControl FindTabControl(ItemsControl parent, string name)
        {
            foreach (object item in parent.Items)
            {
                if (item is C1DockTabControl tab && tab.Name == name)
                {
                    return tab;
                }
                if (item is C1DockGroup group)
                {
                    C1DockTabControl found = this.FindTabControl(group, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal void OnItemDockModeChanged(C1DockTabControl item, DockMode oldMode, DockMode newMode)
        {
            this.ItemDockModeChanged?.Invoke(this, new ItemDockModeChangedEventArgs(item, oldMode, newMode));
        }
    }

    /// <summary>A group of dock groups and tab controls placed together on one side.</summary>
    public class C1DockGroup : ItemsControl
    {
        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(C1DockGroup), new PropertyMetadata(Dock.Left));

        public Dock Dock
        {
            get => (Dock)this.GetValue(DockProperty);
            set => this.SetValue(DockProperty, value);
        }
    }

    public class C1DockTabControl : TabControl
    {
        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(C1DockTabControl), new PropertyMetadata(Dock.Left));

        public static readonly DependencyProperty DockModeProperty = DependencyProperty.Register(
            nameof(DockMode), typeof(DockMode), typeof(C1DockTabControl), new PropertyMetadata(DockMode.Docked, OnDockModeChanged));

        public Dock Dock
        {
            get => (Dock)this.GetValue(DockProperty);
            set => this.SetValue(DockProperty, value);
        }

        public DockMode DockMode
        {
            get => (DockMode)this.GetValue(DockModeProperty);
            set => this.SetValue(DockModeProperty, value);
        }

        private static void OnDockModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The owning dock control is the nearest one up the logical tree (through any dock groups).
            DependencyObject parent = LogicalTreeHelper.GetParent(d);
            while (parent != null && !(parent is C1DockControl))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            (parent as C1DockControl)?.OnItemDockModeChanged((C1DockTabControl)d, (DockMode)e.OldValue, (DockMode)e.NewValue);
        }
    }

    public class C1DockTabItem : TabItem
    {
    }

    public class ItemDockModeChangedEventArgs : EventArgs
    {
        internal ItemDockModeChangedEventArgs(C1DockTabControl item, DockMode oldMode, DockMode newMode)
        {
            this.Item = item;
            this.OldDockMode = oldMode;
            this.NewDockMode = newMode;
        }

        public C1DockTabControl Item { get; }
        public DockMode OldDockMode { get; }
        public DockMode NewDockMode { get; }
    }

    /// <summary>Which drop targets the docking picker offers while <see cref="Source"/> is dragged over <see cref="Target"/>.</summary>
    public class PickerLoadingEventArgs : EventArgs
    {
        internal PickerLoadingEventArgs(object source, C1DockTabControl target)
        {
            this.Source = source;
            this.Target = target;
        }

        public object Source { get; }
        public C1DockTabControl Target { get; }
        public bool ShowBottomInnerPart { get; set; } = true;
        public bool ShowBottomOuterPart { get; set; } = true;
        public bool ShowLeftInnerPart { get; set; } = true;
        public bool ShowLeftOuterPart { get; set; } = true;
        public bool ShowOverInnerPart { get; set; } = true;
        public bool ShowRightInnerPart { get; set; } = true;
        public bool ShowRightOuterPart { get; set; } = true;
        public bool ShowTopInnerPart { get; set; } = true;
        public bool ShowTopOuterPart { get; set; } = true;
    }
}
