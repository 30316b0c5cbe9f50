/*
 * View model for the dialog that creates an order in a given project. The constructor fills in
 * defaults: the stage matching defaultStage and the next sequence number. Create, which needs a
 * name, a customer and a stage, builds and saves an Order. It then reports the new id through
 * OrderCreatedCallback, while Cancel only calls OperationCancelledCallback.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels;
public class NewOrderViewModel : OrderEditorViewModel
{
    private int _projectId;


    public DelegateCommand CreateCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }
    public DelegateCommand SearchCustomerCommand { get; private set; }

    private void InitializeCommands()
    {
        CreateCommand = new DelegateCommand(Create_Executed, Create_CanExecute);
        CancelCommand = new DelegateCommand(Cancel_Executed);
        SearchCustomerCommand = new DelegateCommand(SearchCustomerl_Executed);
        // Only CreateCommand is added to Commands. Cancel and customer search are always
        // executable.
        Commands.AddRange(new[] { CreateCommand });
        AutoInvalidateProperties.AddRange(new[] { nameof(Name), nameof(CustomerVM), nameof(SelectedStage) });
        IsAutoInvalidateEnabled = true;
    }

    private void Create_Executed(object parameter)
    {
        // A fresh context is used per save, so the entity and its Project lookup belong to the
        // context that saves them.
        using (var context = _dataContextFactory.GetContext())
        {
            var entity = CreateEntity(context);

            context.Add(entity);
            context.SaveChanges();
            // The id assigned on save is copied back to this view model before the callback runs.
            Id = entity.Id;
            OrderCreatedCallback?.Invoke(entity.Id);
        }
    }

    public bool Create_CanExecute(object parameter)
    {
        return !string.IsNullOrEmpty(Name) && CustomerVM != null && SelectedStage != null;
    }

    private Order CreateEntity(IDataContext context)
    {
        var entity = new Order();
        entity.Name = Name;
        // SelectedStage is non-null here whenever the command runs through Create_CanExecute.
        entity.Stage = SelectedStage.Value;
        entity.Number = Number;
        // Yields null when no project has _projectId.
        entity.Project = context.GetQuery<Project>().Where(o => o.Id == _projectId).FirstOrDefault();
        entity.IsExtraOrder = IsExtraOrder;

        if (CustomerVM != null)
        {
            entity.CustomerId = CustomerVM.Id;
            // A customer unit is written only together with a customer; without a customer it is
            // ignored.
            if (CustomerUnit != null)
                entity.CustomerUnitId = CustomerUnit.Id;
        }

        return entity;
    }

    private void Cancel_Executed(object parameter)
    {
        OperationCancelledCallback?.Invoke();
    }

    private void SearchCustomerl_Executed(object parameter)
    {
        using (_dataContextFactory.GetContext())
        {
            var searchModel = new SearchCustomerViewModel(this, CommonServices);

            var result = _dialogService.ShowModalDialog(searchModel, string.Empty, 900, 600);
            // ShowModalDialog returns a nullable bool, so both false and null leave the current
            // customer unchanged.
            if (result == true)
            {
                CustomerVM = searchModel.SelectedItem;
            }
        }
    }
    public Action<int> OrderCreatedCallback { get; set; }
    public Action OperationCancelledCallback { get; set; }

    public NewOrderViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, int projectId, OrderStage defaultStage)
        : base(parent, commonServices, projectId, new Order())
    {
        // Unit fields are shown only when the license enables the ProjectVersion feature.
        UnitsVisible = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);
        PropertyChanged += NewOrderViewModel_PropertyChanged;

        _projectId = projectId;
        SelectedStage = Stages.FirstOrDefault(x => x.Value == defaultStage);

        AutoSaveProperties.Clear(); // this is to avoid premature creation

        using (var context = _dataContextFactory.GetContext())
        {
            Number = Order.GetNextSequenceValue(context);
        }

        // Commands are created last. The PropertyChanged handler reacts only to Name and
        // CustomerVM, which the constructor never sets, so the null CreateCommand is not reached
        // before this call.
        InitializeCommands();
    }

    private void NewOrderViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // SelectedStage is not checked here. It is covered by the AutoInvalidateProperties list
        // set in InitializeCommands.
        if (e.PropertyName == nameof(Name) || e.PropertyName == nameof(CustomerVM))
        {
            CreateCommand.InvalidateCanExecute();
        }
    }
}
