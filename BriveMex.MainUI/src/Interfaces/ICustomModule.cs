/*
 * Module contract: Initialize hands it a data context factory, a dialog service and a log writer,
 * and the module reports an order number and supplies ribbon commands.
 */
using System.Collections.Generic;
using Common.DataModel.Interfaces;
using ZALRIRO.Common.Utils;
using Common.UITelerik.Interfaces;

namespace BriveMex.MainUI.Interfaces
{
  public interface ICustomModule
  {
    int InitializationOrder { get; }

    void Initialize(IDataContextFactory dataContextFactory, IDialogService dialogService, ILogWriter log);

    IEnumerable<IRibbonCommand> GetRibbonCommands();
  }
}
