/*
 * Creates a new design for the parent's order rather than editing an existing one. It starts with
 * entity id 0 and offers the project's style collections for selection. On Create it inserts a
 * Design row plus its file record and reports the new id through DesignCreatedCallback. Cancel
 * only invokes OperationCancelledCallback, and Create stays unavailable until a name is entered.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.Linq;
using System;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class NewDesignViewModel : DesignViewModel
    {
        /// <summary>
        /// Raw file content given at construction; it becomes the design's file, and whether it was
        /// supplied decides SelectionsVisible.
        /// </summary>
        private readonly byte[] _data;
        private ObservableCollectionEx<StyleCollection> _styleCollections;
        private StyleCollection _styleCollection;

        public DelegateCommand CreateCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public Action<int> DesignCreatedCallback { get; set; }
        public Action OperationCancelledCallback { get; set; }

        public bool SelectionsVisible => _data != null;
        public int OrderId => ParentViewModel.OrderId;
        public ObservableCollectionEx<StyleCollection> StyleCollections
        {
            get => _styleCollections;
            set
            {
                _styleCollections = value; OnPropertyChanged(nameof(StyleCollections));
            }
        }

        public StyleCollection StyleCollection
        {
            get => _styleCollection;
            set { _styleCollection = value; OnPropertyChanged(nameof(StyleCollection)); }
        }

        /// <summary>
        /// Id 0 is passed because no design exists yet; whether the new design uses automatic
        /// quantities is read from the licence feature check at construction.
        /// </summary>
        public NewDesignViewModel(DesignManagerViewModel parent, CommonUiServices commonServices, string name, byte[] data = null) : base(parent, commonServices, 0)
        {
            _isAutoQuantity = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);
            _name = name;
            _data = data;
            // With the auto-save list empty, the editor base never calls SaveChanges on a property
            // change, since nothing is stored until Create runs.
            AutoSaveProperties.Clear();
            InitializeCommands();
        }

        /// <summary>
        /// Loads the project's style collections with their styles, sorted by name, for the
        /// selection list, then lets the base supply the entity.
        /// </summary>
        protected override Task<Design> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var styleCollections = context.GetQuery<StyleCollection>()
                                    .Where(o => o.Project.Id == ProjectId)
                                    .Include(o => o.Styles)
                                    .OrderBy(o => o.Name);
            StyleCollections = new ObservableCollectionEx<StyleCollection>(styleCollections);
            return base.ViewModelFromEntity(context, minorRefresh);
        }

        private void InitializeCommands()
        {
            CreateCommand = new DelegateCommand(Create_Executed, Create_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed);
            Commands.AddRange(new DelegateCommand[] { CreateCommand });

            // Name is registered for auto-invalidation because Create_CanExecute depends only on
            // Name, so command availability follows edits to it.
            AutoInvalidateProperties.Add(nameof(Name));
            IsAutoInvalidateEnabled = true;
        }

        public void Create_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var design = CreateEntity(context);

                // Setting Id stores the new key in this view model and raises its change
                // notification before the callback runs.
                Id = design.Id;

                DesignCreatedCallback?.Invoke(design.Id);
            }
        }

        public bool Create_CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(Name); 
        }

        private Design CreateEntity(IDataContext context)
        {
            // StyleCollectionId stays null when no collection was selected.
            var design = new Design
            {
                OrderId = OrderId,
                StyleCollectionId = StyleCollection?.Id,
                Name = Name,
                IsAutoQuantity = _isAutoQuantity
            };
            context.Add(design);
            // The design is saved on its own first; the file record is then built by
            // FileData.AddFile, assigned to design.RomFile and saved in a second call.
            context.SaveChanges();

            design.RomFile = FileData.AddFile(null,
                                                "Design" + App.DesignFileExtension,
                                                _data,
                                                context,
                                                false,
                                                null,
                                                true);
            context.Add(design.RomFile);
            context.SaveChanges();

            return design;
        }

        private void Cancel_Executed(object parameter)
        {
            OperationCancelledCallback?.Invoke();
        }
    }
}
