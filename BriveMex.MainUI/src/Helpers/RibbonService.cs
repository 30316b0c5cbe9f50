/*
 * Builds Telerik ribbon tabs from ribbon commands, grouped by tab header, then by group header,
 * and ordered by Order within a group. The grouping is computed lazily in thread-safe mode and is
 * reset whenever changed report templates replace the ReportCommand entries in Commands.
 * CreateRibbonTabs refreshes templates, marks every CreateTab command as unplaced, adds the
 * caller's default tabs, and then gives each still-unplaced command a tab under its own header.
 * FillRibbonTab and CreateTab use _unusedCommands, which only CreateRibbonTabs assigns, so
 * CreateRibbonTabs must run first.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Helpers
{
    public class RibbonService
    {
        IDataContextFactory _dataContextFactory;
        /// <summary>
        /// Commands with CreateTab set that are not yet on a ribbon. FillRibbonTab removes each
        /// command it visits, whether or not a button already existed.
        /// </summary>
        List<IRibbonCommand> _unusedCommands;
        Auto<Dictionary<string, Dictionary<string, List<IRibbonCommand>>>> _ribbonTabs;
        public List<IRibbonCommand> Commands { get; }

        Dictionary<string, Dictionary<string, List<IRibbonCommand>>> RibbonTabs => _ribbonTabs.Value;

        /// <summary>
        /// Starts at MinValue so the first date comparison against any existing template counts as
        /// a change.
        /// </summary>
        DateTime _lastReportTemplateRefresh = DateTime.MinValue;
        private RibbonService(IDataContextFactory dataContextFactory, IEnumerable<IRibbonCommand> commands)
        {
            _dataContextFactory = dataContextFactory;
            Commands = commands.ToList();
            _ribbonTabs = Auto.Create(() => Commands
                .GroupBy(x => x.RibbonTab)
                .ToDictionary(x => x.Key, x => x
                        .GroupBy(y => y.RibbonGroup)
                        .ToDictionary(y => y.Key, y => y
                                .OrderBy(z => z.Order)
                                .ToList())),
                LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public static RibbonService Create(IDialogService dialogService, IDataContextFactory dataContextFactory,
            ZALRIRO.Common.Utils.ILogWriter log, IEnumerable<IRibbonCommand> commands)
        {
            var ret = new RibbonService(dataContextFactory, commands);
            ret.RefreshReportTemplates();
            return ret;
        }

        /// <summary>
        /// A first context does only cheap checks: it compares the template count with the number
        /// of ReportCommand entries and, when they match, compares the newest ModifiedDate with the
        /// last one seen. For example, 3 templates and 3 report commands with a newer date mark the
        /// list dirty and store that date.
        /// </summary>
        void RefreshReportTemplates()
        {
            var reportCommands = Commands.Where(x => x is ReportCommand).ToArray();
            // check if changed
            var dirty = false;
            List<ReportTemplate> ts;
            using (var context = _dataContextFactory.GetContext())
            {
                var count = context.GetQuery<ReportTemplate>().Count();
                if (count != reportCommands.Length)
                {
                    dirty = true;
                }
                else
                {
                    if (count > 0)
                    {
                        var last = context.GetQuery<ReportTemplate>().Max(x => x.ModifiedDate);
                        if (last > _lastReportTemplateRefresh)
                        {
                            dirty = true;
                            _lastReportTemplateRefresh = last;
                        }
                    }
                }
            }
            if (dirty)
            {
                // When dirty, all templates are reloaded in a second context and every old
                // ReportCommand is removed. Each template that names a RibbonGroup then gets a new
                // command, and resetting the grouping makes the next RibbonTabs read regroup the
                // new list.
                using (var context = _dataContextFactory.GetContext())
                {
                    ts = context.GetQuery<ReportTemplate>().ToList();
                }

                foreach (var x in reportCommands)
                {
                    Commands.Remove(x);
                }
                foreach (var template in ts.Where(x => !string.IsNullOrEmpty(x.RibbonGroup)))
                {
                    Commands.Add(new ReportCommand(template, _dataContextFactory));
                }

                _ribbonTabs.ResetValue();
            }
        }

        /// <summary>
        /// Finds the tab's commands by its header text and returns the tab unchanged when none are
        /// registered. Groups are matched by header and buttons by text, so a repeated call on the
        /// same tab adds only what is missing.
        /// </summary>
        public RadRibbonTab FillRibbonTab(RadRibbonTab tab, IViewModelBaseExtension param)
        {
            var key = tab.Header.ToString();
            if (RibbonTabs.ContainsKey(key))
            {
                var dict = RibbonTabs[key];
                foreach (var groupHeaderText in dict.Keys)
                {
                    var cmds = dict[groupHeaderText];
                    // The groups are copied into a new list. When a group is added, ItemsSource is
                    // replaced by that list so the tab picks it up. Cast throws if ItemsSource
                    // holds anything but RadRibbonGroup.
                    var groups = tab.ItemsSource.Cast<RadRibbonGroup>().ToList();
                    var groupTab = groups.FirstOrDefault(x => x.Header.ToString() == groupHeaderText);
                    if (groupTab == null)
                    {
                        groupTab = new RadRibbonGroup
                        {
                            Header = groupHeaderText,
                            VariantsSource = RibbonHelper.Variants
                        };
                        groups.Add(groupTab);
                        tab.ItemsSource = groups;
                    }

                    foreach (var command in cmds)
                    {
                        _unusedCommands.Remove(command);
                        var button = groupTab.Items.Cast<RadRibbonButton>().FirstOrDefault(x => x.Text == (string)command.Text);
                        if (button == null)
                        {
                            // The same command instance is reused if the view model already holds
                            // it. Otherwise it is added to param.Commands before the button binds
                            // to it.
                            var delegateCommand = param.Commands.FirstOrDefault(x => x == command.Command);
                            if (delegateCommand == null)
                            {
                                delegateCommand = command.Command;
                                param.Commands.Add(delegateCommand);
                            }
                            button = RibbonHelper.CreateButton(command.Text, command.Icon, delegateCommand, param);
                            groupTab.Items.Add(button);
                        }
                    }
                }
            }

            return tab;
        }

        public RadRibbonTab CreateTab(IViewModelBaseExtension param, string header, IEnumerable<RadRibbonGroup> itemsSource)
        {
            var ret = new RadRibbonTab();
            ret.Header = header;
            ret.ItemsSource = new ObservableCollectionEx<RadRibbonGroup>(itemsSource);
            return FillRibbonTab(ret, param);
        }

        /// <summary>
        /// _unusedCommands is reset before createDefaultTabs runs, so any FillRibbonTab call made
        /// while building those tabs already removes its commands.
        /// </summary>
        public ObservableCollectionEx<RadRibbonTab> CreateRibbonTabs(MainViewModel mainVm, Func<IEnumerable<RadRibbonTab>> createDefaultTabs)
        {
            RefreshReportTemplates();
            _unusedCommands = Commands.Where(x => x.CreateTab).ToList();
            var hasSelected = false;
            var tabs = new ObservableCollectionEx<RadRibbonTab>();
            foreach (var defaultTab in createDefaultTabs())
            {
                if (defaultTab.IsSelected)
                {
                    hasSelected = true;
                }
                tabs.Add(defaultTab);
            }
            foreach (var defaultTab in CreateReportTabs(mainVm, tabs))
            {
                if (defaultTab.IsSelected)
                {
                    hasSelected = true;
                }
            }
            // With a project open and nothing selected, the first tab is selected. First throws if
            // there are no tabs at all.
            if (mainVm.ProjectId != 0 && !hasSelected)
            {
                tabs.First().IsSelected = true;
            }
            return tabs;
        }

        IEnumerable<RadRibbonTab> CreateReportTabs(MainViewModel mainVm, ObservableCollectionEx<RadRibbonTab> currentTabs)
        {
            // Iterates a snapshot because FillRibbonTab removes from _unusedCommands during the
            // loop. The method is lazy and runs only when enumerated. A tab can be yielded once
            // per command, and later commands on an already filled tab find their buttons by text.
            var unusedCommands = _unusedCommands.ToArray();
            foreach (var command in unusedCommands)
            {
                var tab = currentTabs.FirstOrDefault(x => x.Header.ToString() == command.RibbonTab);
                if (tab == null)
                {
                    tab = new RadRibbonTab();
                    tab.Header = command.RibbonTab;
                    tab.ItemsSource = new List<RadRibbonGroup>();
                    currentTabs.Add(tab);
                }
                FillRibbonTab(tab, mainVm);
                yield return tab;
            }
        }
    }
}
