/*
 * Renders a row of tabs inside a grid, one equal-width star column per tab element, and keeps the
 * elements' IsSelected flags in step with the current choice. Callers register a callback with
 * Configure, then call Initialize to build the tab views and mark the starting tab. A tap on a
 * tab, or a SelectTab call, sets the flag on the matching id, clears it on every other element,
 * and passes the id to the callback if one is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Model;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux
{
    public partial class VeltalixTabs : Grid
    {
        private List<VeltalixTabElement> _Tabs;

        private Func<string, Task> _ActOnTabSelected;

        public VeltalixTabs()
        {
            InitializeComponent();
        }

        private void BuildGridContent()
        {
            VeltalixTabsLayout.Children.Clear();
            VeltalixTabsLayout.ColumnDefinitions.Clear();
            
            // Clearing comes first, so a null or empty list leaves no stale tabs or columns
            // behind.
            if (Tabs == null || Tabs.Count <= 0) return;
            
            for (int i = 0; i < Tabs.Count; i++)
            {
                VeltalixTabsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            }

            foreach (var item in Tabs)
            {
                // A lone tab gets the single-item style before its view is bound.
                if (Tabs.Count == 1)
                {
                    item.SetSingleItemTabStyle();
                }

                var tab = new VeltalixTab
                {
                    BindingContext = item
                };

                tab.Configure((tabId) => HandleTabSelected(tabId));

                // The column is the element's index in Tabs, and the row is always 0.
                VeltalixTabsLayout.Add(tab, Tabs.IndexOf(item), 0);
            }
        }

        private void HandleTabSelected(string tabId)
        {
            Tabs?.ForEach(x => x.IsSelected = x.Id == tabId);

            // Flags are updated before the callback runs, so the handler sees the new selection.
            ActOnTabSelected?.Invoke(tabId);
        }

        private List<VeltalixTabElement> Tabs
        {
            get => _Tabs;
            set
            {
                if (Equals(_Tabs, value)) return;
                _Tabs = value;
                OnPropertyChanged(nameof(Tabs));
            }
        }
        private Func<string, Task> ActOnTabSelected
        {
            get => _ActOnTabSelected;
            set
            {
                if (Equals(_ActOnTabSelected, value)) return;
                _ActOnTabSelected = value;
                OnPropertyChanged(nameof(ActOnTabSelected));
            }
        }

        public void Configure(Func<string, Task> actOnTabSelected)
        {
            ActOnTabSelected = actOnTabSelected;
        }

        public void Initialize(IEnumerable<VeltalixTabElement> tabElements, string selectedTabId)
        {
            // A null argument keeps the previous tabs and only reapplies the selection.
            if (tabElements != null)
            {
                Tabs = tabElements.ToList();
                BuildGridContent();
            }

            // If no id matches, every tab ends unselected; for example, ids "a" and "b" with "c"
            // passed.
            Tabs?.ForEach(x => x.IsSelected = x.Id == selectedTabId);
        }

        public bool SelectTab(string tabId, bool raiseEvent = true)
        {
            Tabs?.ForEach(x => x.IsSelected = x.Id == tabId);

            if (raiseEvent)
                ActOnTabSelected?.Invoke(tabId);

            // This returns true whether or not any tab matched tabId.
            return true;
        }
    }
}
