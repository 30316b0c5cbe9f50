/*
 * Cloneable view model for a settings page that gives its display text, group name and image
 * location.
 */
using System;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;

namespace BriveMex.MainUI.Interfaces
{
  public interface ISettingsView : IViewModelBaseExtension, ICloneable<IViewModelBaseExtension>
  {
    string Text { get; }
    string Group { get; }
    Uri Image { get; }
  }
}
