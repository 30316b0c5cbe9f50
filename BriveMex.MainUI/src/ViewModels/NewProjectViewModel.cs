/*
 * View model for the form that creates a project. The constructor loads the project states ordered
 * by Index, proposes the next project number and selects the first state. Create builds a Project
 * from the form, saves it, reports its id through ProjectCreatedCallback and then clears the form.
 * Cancel clears the form and calls OperationCancelledCallback.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels;

public class NewProjectViewModel : CustomViewModelBaseExtension
{
    private long? _number;
    private string _name;
    private bool _isFreshTarget;
    private bool _isReDevelopTarget;
    private ProjectState _state;
    private List<ProjectState> _states;
    private AddressViewModel _addressViewModel;

    public DelegateCommand CreateCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }
    public Action<int> ProjectCreatedCallback { get; set; }
    public Action OperationCancelledCallback { get; set; }

    private void InitializeCommands()
    {
        CreateCommand = new DelegateCommand(CreateCommand_Executed, CanExecuteCreate);
        CancelCommand = new DelegateCommand(CancelCommand_Executed, CanExecuteCancel);
    }

    private void CreateCommand_Executed(object parameter)
    {
        using (var context = _dataContextFactory.GetContext())
        {
            var entity = CreateEntity(context);

            context.Add(entity);
            context.SaveChanges();
            ProjectCreatedCallback?.Invoke(entity.Id);

            // Clear sets Number to null, so Create stays disabled until a new number is entered.
            Clear();
        }
    }

    /// <summary>
    /// Needs a number and a non-empty name. State, type and address are not checked.
    /// </summary>
    public bool CanExecuteCreate(object parameter) => Number.HasValue && !string.IsNullOrEmpty(Name);

    private void CancelCommand_Executed(object parameter)
    {
        Clear();
        OperationCancelledCallback?.Invoke();
    }

    public bool CanExecuteCancel(object parameter) => true;

    public NewProjectViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
    {
        // Commands must exist before Number is set below, because the Number and Name setters call
        // CreateCommand.InvalidateCanExecute.
        InitializeCommands();
        // Set through the field, so no change notification is raised during construction.
        _isFreshTarget = true;
        using (var context = _dataContextFactory.GetContext())
        {
            States = context.GetQuery<ProjectState>().OrderBy(o => o.Index).ToList();
            Number = Project.GetNextSequenceValue(context);
        }

        // Yields null when no states exist.
        State = States.FirstOrDefault();
        AddressViewModel = new AddressViewModel(this, commonServices);
    }

    public long? Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChanged();
            // The Number and Name setters re-evaluate Create on every change, since both feed
            // CanExecuteCreate.
            CreateCommand.InvalidateCanExecute();
        }
    }
    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
            CreateCommand.InvalidateCanExecute();
        }
    }
    public bool IsFreshTarget
    {
        get => _isFreshTarget;
        set
        {
            _isFreshTarget = value;
            OnPropertyChanged();
        }
    }
    public bool IsReDevelopTarget
    {
        get => _isReDevelopTarget;
        set
        {
            _isReDevelopTarget = value;
            OnPropertyChanged();
        }
    }
    public ProjectState State
    {
        get => _state;
        set
        {
            _state = value;
            OnPropertyChanged();
        }
    }
    public List<ProjectState> States
    {
        get => _states;
        set
        {
            _states = value;
            OnPropertyChanged();
        }
    }
    public AddressViewModel AddressViewModel
    {
        get => _addressViewModel;
        set
        {
            _addressViewModel = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Resets only the type flags, name and number. State, the state list and the address keep
    /// their values.
    /// </summary>
    public void Clear()
    {
        IsFreshTarget = true;
        IsReDevelopTarget = false;
        Name = string.Empty;
        Number = null;
    }

    private Project CreateEntity(IDataContext context)
    {
        var entity = new Project();
        // A null Number becomes 0, though Create is enabled only when Number has a value.
        entity.Number = Number.HasValue ? Number.Value : 0;
        entity.Name = Name;
        // Only IsFreshTarget decides the type. IsReDevelopTarget is not read, so both flags false
        // gives ReDevelopTarget.
        entity.Type = IsFreshTarget ? ProjectType.FreshTarget : ProjectType.ReDevelopTarget;
        // The state is looked up again by name in the saving context, so the entity references a
        // state from that context rather than the instance held in States.
        entity.State = context.GetQuery<ProjectState>().Where(o => o.Name == State.Name).FirstOrDefault();
        AddressViewModel.CopyToEntity(entity.Address);
        return entity;
    }
}
