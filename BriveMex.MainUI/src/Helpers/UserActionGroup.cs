/*
 * A list of user actions under one translated heading, which ToString returns and UserActionTab
 * uses as the ribbon group header.
 */
namespace BriveMex.MainUI.Helpers;

using BriveMex.CommonLib.Helpers;
using System.Collections.Generic;

public class UserActionGroup : List<UserAction>
{
    private TranslationObject _translation;

    public UserActionGroup(TranslationObject translation, params UserAction[] userActions)
        : base(userActions)
    {
        _translation = translation;
    }

    public override string ToString()
    {
        return _translation;
    }
}
