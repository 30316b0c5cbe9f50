/*
 * Holds the state of one drag-and-drop indicator: the dragged item, the item under the pointer,
 * the drop position and a drop index. The setters raise PropertyChanged only when a value actually
 * changes, and DropPositionText is derived from CurrentDropPosition for display.
 */
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.Helpers
{
    public class DropIndicationDetails : ViewModelBase
    {
        private object currentDraggedItem;

        private DropPosition currentDropPosition;

        private object currentDraggedOverItem;

        public object CurrentDraggedOverItem
        {
            get { return currentDraggedOverItem; }
            set
            {
                // For object properties != compares references, so a different but equal object
                // still counts as a change and raises the event.
                if (currentDraggedOverItem != value)
                {
                    currentDraggedOverItem = value;
                    this.OnPropertyChanged(nameof(this.CurrentDraggedOverItem));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no change notification.
        /// </summary>
        public int DropIndex { get; set; }

        public DropPosition CurrentDropPosition
        {
            get { return currentDropPosition; }
            set
            {
                if (currentDropPosition != value)
                {
                    currentDropPosition = value;
                    this.OnPropertyChanged(nameof(this.CurrentDropPosition));
                    // DropPositionText has no setter, so this setter announces its change too.
                    this.OnPropertyChanged(nameof(this.DropPositionText));
                }
            }
        }

        public string DropPositionText
        {
            get
            {
                switch (currentDropPosition)
                {
                    case DropPosition.Before:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Before", "Text", "Ennen");
                    case DropPosition.After:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.After", "Text", "Jälkeen");
                    case DropPosition.Inside:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Inside", "Text", "Sisällä");
                    // Any position other than the three above shows the undefined text.
                    default:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Undefined", "Text", "Määrittelemätön");
                }
            }
        }

        public object CurrentDraggedItem
        {
            get { return currentDraggedItem; }
            set
            {
                if (currentDraggedItem != value)
                {
                    currentDraggedItem = value;
                    this.OnPropertyChanged(nameof(this.CurrentDraggedItem));
                }
            }
        }
    }
}
