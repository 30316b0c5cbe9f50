/*
 * Represents one pricing-group node in a tree, backed by a PricingGroup entity. Each node holds
 * its child nodes and reports any change to them through a callback it receives at construction.
 * It also offers OK and Cancel commands for an edit dialog. OK writes the whole entity back to the
 * database. Cancel refreshes the node before closing. ParentId is registered for auto-save.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.UI.Collections;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupCategoryViewModel : EntityEditorViewModelBase<PricingGroup, IViewModelBaseExtension>
    {
        public DelegateCommand OkCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// PricingGroup's name
        /// </summary>
        public string Name
        {
            get { return Entity.Name; }
            set
            {
                Entity.Name = value;
                OnPropertyChanged(nameof(Name));
                // Text is derived from Name, so views bound to Text must be told it changed as
                // well.
                OnPropertyChanged(nameof(Text));
            }
        }

        public int? ParentId
        {
            get { return Entity.ParentId; }
            set
            {
                Entity.ParentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        private ObservableCollectionEx<PricingGroupCategoryViewModel> _items;

        public ObservableCollectionEx<PricingGroupCategoryViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));

                // The handler is attached to each newly assigned collection, so adding or removing
                // children raises PropertyChanged for Items. The property-changed handler then
                // passes that on to _childrenChanged.
                Items.CollectionChanged += Items_CollectionChanged;
            }
        }

        public override string Text => Name;

        public virtual bool AllowDrop => true;

        public virtual FontWeight FontWeight => FontWeights.Bold;

        private Action<NotifyCollectionChangedEventArgs> _childrenChanged;

        public PricingGroupCategoryViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, PricingGroup pg, Action<NotifyCollectionChangedEventArgs> childrenChanged) : base(parent, commonServices, pg)
        {
            // This must be assigned before the handler is attached and before Items is set.
            // Setting Items raises PropertyChanged(Items), which immediately invokes
            // _childrenChanged(null).
            _childrenChanged = childrenChanged;
            PropertyChanged += PricingGroupCategoryViewModel_PropertyChanged;
            Items = new ObservableCollectionEx<PricingGroupCategoryViewModel>();
            Name = pg.Name;

            OkCommand = new DelegateCommand(OkCommand_Execute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);

            IsAutoInvalidateEnabled = true;
            IsAutoSaveEnabled = true;
            AutoSaveProperties.Add(nameof(ParentId));
        }

        private void PricingGroupCategoryViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Items))
            {
                // We dont' use the NotifyCollectionChanged event because ionly the top level of the tree is populated in the first place
                _childrenChanged(null);
            }
        }

        protected override Task<PricingGroup> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // Reloads the entity by this view model's Id. First throws if the row no longer
            // exists.
            return Task.FromResult(context.GetQuery<PricingGroup>().First(x => x.Id == Id));
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Items));
        }

        protected virtual void OkCommand_Execute(object obj)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                context.Attach(Entity);
                // Marking the attached entity Modified makes SaveChanges write every column of the
                // entity, not only the ones edited in the dialog.
                context.SetState(Entity, EntityState.Modified);
                context.SaveChanges();
            }

            Close();
        }

        private async void CancelCommand_Execute(object obj)
        {
            // The refresh is awaited before Close, so the node has finished reloading before the
            // dialog goes away.
            await Refresh(minorRefresh: true);

            Close();
        }
    }
}
