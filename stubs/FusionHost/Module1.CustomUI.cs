// A stand-in for the Fusion host's custom user-interface functions.
using System;
using System.Linq;
using FusionHost;

public static unsafe partial class Module1
{
    private static HostCustomUI UI(CffPPSystem* system)
    {
        return NativeHeap.Get<HostPPSystem>(system).CustomUI;
    }

    private static T* At<T>(System.Collections.Generic.List<HostAction> list, int index) where T : unmanaged
    {
        return list != null && index >= 0 && index < list.Count ? NativeHeap.Ptr<T>(list[index]) : null;
    }

    public static ulong ffCountCategories(CffPPSystem* system)
    {
        return (ulong)UI(system).Categories.Count;
    }

    public static ulong ffCountPanels(CffPPSystem* system, int category)
    {
        var categories = UI(system).Categories;
        return category >= 0 && category < categories.Count ? (ulong)categories[category].Panels.Count : 0UL;
    }

    public static ulong ffCountPanelButtons(CffPPSystem* system, int category, int panel)
    {
        var found = UI(system).Panel(category, panel);
        return found == null ? 0UL : (ulong)found.Buttons.Count;
    }

    public static CffEventCustomAction* ffGetPanelButton(CffPPSystem* system, int category, int panel, int index)
    {
        var found = UI(system).Panel(category, panel);
        return At<CffEventCustomAction>(found == null ? null : found.Buttons, index);
    }

    public static void ffInsertPanelButton(CffPPSystem* system, int category, int panel, int index, CffEventCustomAction* action)
    {
        var found = UI(system).Panel(category, panel);
        if (found == null)
            throw new ArgumentOutOfRangeException("panel", "No panel " + panel + " in category " + category);
        found.Buttons.Insert(index, NativeHeap.Get<HostAction>(action));
    }

    public static ulong ffCountBackstageButtons(CffPPSystem* system)
    {
        return (ulong)UI(system).BackstageButtons.Count;
    }

    public static CffEventCustomAction* ffGetBackstageButton(CffPPSystem* system, int index)
    {
        return At<CffEventCustomAction>(UI(system).BackstageButtons, index);
    }

    public static void ffInsertBackstageButton(CffPPSystem* system, int index, CffEventCustomAction* action)
    {
        UI(system).BackstageButtons.Insert(index, NativeHeap.Get<HostAction>(action));
    }

    public static ulong ffCountCustomMenus(CffPPSystem* system, int menuType)
    {
        return (ulong)UI(system).MenuList(menuType).Count;
    }

    public static CffCustomMenuAction* ffGetCustomMenu(CffPPSystem* system, int menuType, int index)
    {
        return At<CffCustomMenuAction>(UI(system).MenuList(menuType), index);
    }

    public static CffEventCustomAction* ffCreateAction(string text, string toolTip, string description, bool useSmallIcon)
    {
        return NativeHeap.Ptr<CffEventCustomAction>(HostSystem.Current.PP.CustomUI.CreateAction(text, toolTip, description, useSmallIcon));
    }

    public static CffEventCustomAction* ffFindAction(CffPPSystem* system, uint id)
    {
        var action = UI(system).Actions.FirstOrDefault(x => x.Id == id);
        return action == null ? null : NativeHeap.Ptr<CffEventCustomAction>(action);
    }

    public static void ffSetActionClick(CffEventCustomAction* action, Action<IntPtr> click)
    {
        NativeHeap.Get<HostAction>(action).Click = click;
    }

    public static uint ffGetActionId(CffCustomAction* action)
    {
        return NativeHeap.Get<HostAction>(action).Id;
    }

    public static string ffGetActionText(CffCustomAction* action)
    {
        return NativeHeap.Get<HostAction>(action).Text;
    }

    public static string ffGetActionToolTip(CffCustomAction* action)
    {
        return NativeHeap.Get<HostAction>(action).ToolTip;
    }

    public static string ffGetActionDescription(CffCustomAction* action)
    {
        return NativeHeap.Get<HostAction>(action).Description;
    }

    public static bool ffGetActionUseSmallIcon(CffCustomAction* action)
    {
        return NativeHeap.Get<HostAction>(action).UseSmallIcon;
    }
}
