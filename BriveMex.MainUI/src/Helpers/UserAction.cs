/*
 * Pairs a translated label and an icon URI with a DelegateCommand, optionally with a separate
 * label for context menus.
 */
namespace BriveMex.MainUI.Helpers;

using BriveMex.CommonLib.Helpers;
using System;
using Telerik.Windows.Controls;

public class UserAction
{
    private readonly TranslationObject _translation;
    private readonly TranslationObject _contextMenuTranslation;
    public Uri IconSource { get; }
    public DelegateCommand Command { get; }

    public string ContextMenuTranslation
    {
        get
        {
            // When there is no separate context-menu text, the menu uses the main label from
            // ToString.
            return _contextMenuTranslation is null ? ToString() : _contextMenuTranslation;
        }
    }

    public UserAction(TranslationObject translation, Uri iconSource, DelegateCommand command, TranslationObject contextMenuTranslation = null)
    {
        _translation = translation;
        IconSource = iconSource;
        Command = command;
        _contextMenuTranslation = contextMenuTranslation;
    }

    public override string ToString()
    {
        return _translation;
    }
}
