/*
 * Decides which docking-compass indicators appear while a pane is dragged in a Telerik RadDocking
 * layout. PreviewShowCompass computes the five indicators only when the drag has no target group.
 * For each position it asks whether every pane in the dragged split container allows that
 * position, based on the pane type that ConditionalDockingHelper reports. Over a target group all
 * indicators are hidden, and the compass is cancelled whenever no indicator is left visible.
 */
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Models;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace BriveMex.MainUI.Helpers
{
    public static class DockHelper
    {
        public static void PreviewShowCompass(PreviewShowCompassEventArgs args)
        {
            if (args.TargetGroup == null)
            {
                args.Compass.IsCenterIndicatorVisible = CanDock(args.DraggedElement, DockPosition.Center);
                args.Compass.IsLeftIndicatorVisible = CanDock(args.DraggedElement, DockPosition.Left);
                args.Compass.IsTopIndicatorVisible = CanDock(args.DraggedElement, DockPosition.Top);
                args.Compass.IsRightIndicatorVisible = CanDock(args.DraggedElement, DockPosition.Right);
                args.Compass.IsBottomIndicatorVisible = CanDock(args.DraggedElement, DockPosition.Bottom);
            }
            else
            {
                // Over a target group every indicator is off, so the cancel check below always
                // suppresses the compass in this branch.
                args.Compass.IsCenterIndicatorVisible = false;
                args.Compass.IsLeftIndicatorVisible = false;
                args.Compass.IsTopIndicatorVisible = false;
                args.Compass.IsRightIndicatorVisible = false;
                args.Compass.IsBottomIndicatorVisible = false;
            }

            args.Canceled = !CompassNeedsToShow(args.Compass);
        }

        /// <summary>
        /// Normal panes dock anywhere, Restricted panes only Left or Right, and any other pane type
        /// nowhere. For example, a Restricted pane asked about Top returns false.
        /// </summary>
        static bool CanDock(RadPane paneToDock, DockPosition position)
        {
            switch (GetPaneType(paneToDock))
            {
                case PaneType.Normal:
                    return true;
                case PaneType.Restricted:
                    return position != DockPosition.Center
                        && position != DockPosition.Top
                        && position != DockPosition.Bottom;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Anything other than a RadSplitContainer cannot dock. Within a container, one pane that
        /// refuses a position refuses it for the whole drag, and a container with no panes returns
        /// true because Any finds nothing.
        /// </summary>
        static bool CanDock(object dragged, DockPosition position)
        {
            var paneToDock = dragged as RadSplitContainer;
            return paneToDock != null && !paneToDock.EnumeratePanes().Any(p => !CanDock(p, position));
        }

        static PaneType GetPaneType(RadPane pane)
        {
            return ConditionalDockingHelper.GetPaneType(pane);
        }

        static bool CompassNeedsToShow(Compass compass)
        {
            return
                compass.IsLeftIndicatorVisible ||
                compass.IsTopIndicatorVisible ||
                compass.IsRightIndicatorVisible ||
                compass.IsBottomIndicatorVisible ||
                compass.IsCenterIndicatorVisible;
        }
    }
}
