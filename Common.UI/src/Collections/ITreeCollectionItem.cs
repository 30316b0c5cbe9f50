using System.Collections.Generic;
using System.ComponentModel;

namespace Common.UI.Collections
{
    /// <summary>
    /// An item of a tree shown as a flat list (TreeCollectionManager): its depth, its children and
    /// whether they are shown. Children must be an IList for items to be added under it.
    /// </summary>
    public interface ITreeCollectionItem : INotifyPropertyChanged
    {
        int Level { get; set; }

        bool IsExpanded { get; set; }

        bool HasChildren { get; }

        IEnumerable<ITreeCollectionItem> Children { get; }
    }
}
