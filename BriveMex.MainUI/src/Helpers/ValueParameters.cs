/*
 * Captures the state of the current UI selection at construction. That includes the services, a
 * log writer, and the compiler and extra parameters supplied by the caller, plus a data context
 * opened for this object. It also records the ids of the current project, order, design and
 * delivery batch. None of these values follow later selection changes. Dispose closes the owned
 * context and sets it to null, so the object must not be used after disposal.
 */
using Common.DataModel.Interfaces;
using ZALRIRO.Common.Utils;
using Microsoft.Extensions.Logging;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;

namespace BriveMex.MainUI.Helpers
{
    public class ValueParameters : IDisposable
    {
        public CommonUiServices CommonUiServices { get; }
        public MainViewModel MainViewModel { get; }
        public ILogWriter Log { get; }
        public IDataContext Context { get; private set; }
        public int ProjectId { get; }
        public int OrderId { get; }
        public int DesignId { get; }
        public int DeliveryBatchId { get; }
        public CustomClassCompiler Compiler { get; }
        public Dictionary<string, object> OtherParameters { get; }

        public bool ErrorShown { get; internal set; }

        public ValueParameters(MainViewModel mainViewModel, CustomClassCompiler compiler,
            Dictionary<string, object> otherParameters)
        {
            Context = mainViewModel.CommonServices.DataContextFactory.GetContext(false, true);
            MainViewModel = mainViewModel;
            Log = mainViewModel.CommonServices.LogWriterFactory.CreateWriter(GetType().Name);
            CommonUiServices = mainViewModel.CommonServices;
            Compiler = compiler;
            OtherParameters = otherParameters;

            ProjectId = MainViewModel.ProjectId;

            // -1 marks an id for which nothing is selected.
            OrderId = -1;
            DesignId = -1;
            DeliveryBatchId = -1;

            if (MainViewModel.SelectedOrderMainViewModel != null)
            {
                OrderId = MainViewModel.SelectedOrderMainViewModel.Id;
            }
            // A design id is taken only when the selected order's designs tab is active and has a
            // selected item. The delivery batch is checked only when that fails, so at most one of
            // DesignId and DeliveryBatchId differs from -1. For example, with a design selected on
            // the designs tab, DeliveryBatchId stays -1 even if a batch is selected.
            if (MainViewModel.SelectedOrderMainViewModel != null &&
                MainViewModel.SelectedOrderMainViewModel.IsDesignsTabSelected &&
                MainViewModel.SelectedOrderMainViewModel.OrderDesignsViewModel.SelectedItem != null)
            {
                DesignId = MainViewModel.SelectedOrderMainViewModel.OrderDesignsViewModel.SelectedItem.Id;
            }
            else if (MainViewModel.SelectedDeliveryMainViewModel != null &&
 MainViewModel.SelectedDeliveryMainViewModel.SelectedDeliveryBatchesViewModel != null &&
 MainViewModel.SelectedDeliveryMainViewModel.SelectedDeliveryBatchesViewModel.SelectedItem != null)
            {
                DeliveryBatchId = MainViewModel.SelectedDeliveryMainViewModel.SelectedDeliveryBatchesViewModel.SelectedItem.Id;
            }
        }

        public void Dispose()
        {
            Context.Dispose();
            Context = null;
        }
    }
}
