/*
 * View model contract that clones as an IViewModelBaseExtension and exposes the shared
 * CommonUiServices.
 */
using BriveMex.MainUI.Helpers;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;

namespace BriveMex.MainUI.Interfaces
{
  public interface ICustomViewModelBaseExtension : IViewModelBaseExtension, ICloneable<IViewModelBaseExtension>
  {
    CommonUiServices CommonServices { get; }
  }
}
