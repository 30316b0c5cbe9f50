// Stand-in for Telerik UI for WPF's docking compass and its event data, which no registry here serves.
using System;

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>Where a split container is docked.</summary>
    public enum DockState
    {
        DockedLeft,
        DockedBottom,
        DockedRight,
        DockedTop,
        FloatingDockable,
        FloatingOnly
    }

    /// <summary>A place the compass offers for dropping a pane.</summary>
    public enum DockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>The drop indicators shown while a pane is dragged.</summary>
    public class Compass
    {
        public bool IsCenterIndicatorVisible { get; set; } = true;
        public bool IsLeftIndicatorVisible { get; set; } = true;
        public bool IsTopIndicatorVisible { get; set; } = true;
        public bool IsRightIndicatorVisible { get; set; } = true;
        public bool IsBottomIndicatorVisible { get; set; } = true;
    }

    /// <summary>Raised before the compass shows: its indicators may be hidden, or the compass cancelled.</summary>
    public class PreviewShowCompassEventArgs : EventArgs
    {
        public PreviewShowCompassEventArgs(object draggedElement, RadPaneGroup targetGroup, Compass compass)
        {
            DraggedElement = draggedElement;
            TargetGroup = targetGroup;
            Compass = compass;
        }

        public object DraggedElement { get; }

        public RadPaneGroup TargetGroup { get; }

        public Compass Compass { get; }

        public bool Canceled { get; set; }
    }
}
