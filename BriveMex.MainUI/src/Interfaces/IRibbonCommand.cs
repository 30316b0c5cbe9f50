/*
 * Describes one ribbon command: its tab and group, whether a tab is created, its order, translated
 * text, icon and the command it runs.
 */
using System;
using BriveMex.CommonLib.Helpers;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Interfaces
{
  public interface IRibbonCommand
  {
    int Order { get; }
    bool CreateTab { get; }
    string RibbonTab { get; }
    string RibbonGroup { get; }
    TranslationObject Text { get; }
    Uri Icon { get; }
    DelegateCommand Command { get; }
  }
}
