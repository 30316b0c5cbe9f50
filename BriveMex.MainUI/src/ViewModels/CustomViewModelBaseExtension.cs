/*
 * Two base classes, one plain and one typed by its parent, give view models the shared
 * CommonUiServices bundle. Both cache its data context factory in _dataContextFactory, which
 * derived classes use to open contexts. The plain one reads commonServices members directly in its
 * base call, so it needs a non-null argument; the generic one passes nulls through with ?.
 */
using Common.Utils.Misc;
using Common.UITelerik.Classes;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    public abstract class CustomViewModelBaseExtension : ViewModelBaseExtension, ICustomViewModelBaseExtension
    {
        protected IDataContextFactory _dataContextFactory;

        public CommonUiServices CommonServices { get; }

        public CustomViewModelBaseExtension(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices.LogWriterFactory, commonServices.DialogService)
        {
            CommonServices = commonServices;
            _dataContextFactory = commonServices?.DataContextFactory;
        }
    }

	public abstract class CustomViewModelBaseExtension<TParent> : ViewModelBaseExtension<TParent>, ICustomViewModelBaseExtension where TParent : IViewModelBaseExtension
	{
		protected IDataContextFactory _dataContextFactory;

		public CommonUiServices CommonServices { get; }

		public CustomViewModelBaseExtension(TParent parent, CommonUiServices commonServices) : base(parent, commonServices?.LogWriterFactory, commonServices?.DialogService)
		{
			CommonServices = commonServices;
			_dataContextFactory = commonServices?.DataContextFactory;
		}
	}
}
