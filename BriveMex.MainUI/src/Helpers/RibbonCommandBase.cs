/*
 * Base for ribbon commands that act on a view model. Subclasses supply placement, text, icon,
 * condition and action, and the constructor wraps these into a DelegateCommand and a UserAction.
 * Each call casts the parameter to TViewModel.
 */
namespace BriveMex.MainUI.Helpers;

using Common.UITelerik.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using Telerik.Windows.Controls;

#pragma warning disable CS8618

public abstract class RibbonCommandBase<TViewModel> : IRibbonCommand
    where TViewModel : IViewModelBaseExtension
{
    public abstract int Order { get; }

    public abstract bool CreateTab { get; }

    public abstract string RibbonTab { get; }

    public abstract string RibbonGroup { get; }

    public abstract TranslationObject Text { get; }

    public abstract Uri Icon { get; }

    public DelegateCommand Command { get; }
    public UserAction UserAction { get; }

    public abstract bool ButtonCondition(TViewModel viewModel);

    public abstract void ButtonAction(TViewModel viewModel);

    public RibbonCommandBase()
    {
        this.Command = new DelegateCommand(CommandMethod, CommandConditionMethod);
        // Text and Icon are read during the base constructor, before the subclass constructor body
        // runs, so their overrides must not depend on fields set there.
        this.UserAction = new UserAction(Text, Icon, this.Command);
    }

    private bool CommandConditionMethod(object param)
    {
        return this.ButtonCondition((TViewModel)param);
    }

    private void CommandMethod(object param)
    {
        this.ButtonAction((TViewModel)param);
    }
}
