/*
 * Extends the shared service bundle with the UI-only dialog service, ribbon service and global
 * cache, and passes the other services to the base class.
 */
#region usings

using System.Windows;
using Common.DataModel.Interfaces;
using Common.Licensing;
using Common.UITelerik.Interfaces;

using ZALRIRO.Common.Utils;


#endregion usings

namespace BriveMex.MainUI.Helpers
{
	public class CommonUiServices : CommonLib.Helpers.CommonServices
	{
		public IDialogService DialogService { get; }
		public RibbonService RibbonService { get; }

		public GlobalCache GlobalCache { get; }

		public CommonUiServices(ILogWriterFactory logWriterFactory, IDataContextFactory dataContextFactory, IDialogService dialogService, RibbonService ribbonService, ILicenseService licenseService,
			CommonLib.Interfaces.ILoginService loginService, GlobalCache globalCache) : base(
			logWriterFactory, dataContextFactory, licenseService, loginService)
		{
			DialogService = dialogService;
			RibbonService = ribbonService;
			GlobalCache = globalCache;
		}

		public override void Dispose()
		{
			// Disposing the bundle also disposes the global cache, before the base class disposes
			// its own services.
			GlobalCache.Dispose();
			base.Dispose();
		}
	}
}
