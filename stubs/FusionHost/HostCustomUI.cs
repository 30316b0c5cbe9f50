// A stand-in for the Fusion host's custom user interface: the ribbon's categories, panels and
// buttons, the backstage buttons and the custom menus that scripts add.
using System;
using System.Collections.Generic;

namespace FusionHost
{
    public class HostAction
    {
        public uint Id;
        public string Text;
        public string ToolTip;
        public string Description;
        public bool UseSmallIcon;
        /// <summary>Runs when the user clicks; gets the system's address.</summary>
        public Action<IntPtr> Click;
    }

    public class HostPanel
    {
        public readonly List<HostAction> Buttons = new List<HostAction>();
    }

    public class HostCategory
    {
        public readonly List<HostPanel> Panels = new List<HostPanel>();
    }

    public class HostCustomUI
    {
        private uint fNextId = 1;
        public readonly List<HostCategory> Categories = new List<HostCategory>();
        public readonly List<HostAction> BackstageButtons = new List<HostAction>();
        public readonly Dictionary<int, List<HostAction>> Menus = new Dictionary<int, List<HostAction>>();
        public readonly List<HostAction> Actions = new List<HostAction>();

        public HostAction CreateAction(string text, string toolTip, string description, bool useSmallIcon)
        {
            var action = new HostAction { Id = fNextId++, Text = text, ToolTip = toolTip, Description = description, UseSmallIcon = useSmallIcon };
            Actions.Add(action);
            return action;
        }

        public List<HostAction> MenuList(int type)
        {
            List<HostAction> list;
            if (!Menus.TryGetValue(type, out list))
            {
                list = new List<HostAction>();
                Menus.Add(type, list);
            }
            return list;
        }

        public HostPanel Panel(int category, int panel)
        {
            if (category < 0 || category >= Categories.Count)
                return null;
            var panels = Categories[category].Panels;
            return panel >= 0 && panel < panels.Count ? panels[panel] : null;
        }
    }
}
