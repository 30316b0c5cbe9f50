/*
 * Groups the log writer factory, data context factory, license service and login service into one
 * disposable object that is passed around as a unit; disposing it logs out through the login
 * service.
 */
using System;
using Common.DataModel.Interfaces;
using Common.Licensing;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Interfaces;

namespace BriveMex.CommonLib.Helpers
{
    public class CommonServices : IDisposable
    {
        public ILogWriterFactory LogWriterFactory { get; }
        public IDataContextFactory DataContextFactory { get; }
        public ILicenseService LicenseService { get; }
        public ILoginService LoginService { get; }


        /// <summary>
        /// Arguments are stored as given with no null checks, so a null login service makes Dispose
        /// throw.
        /// </summary>
        public CommonServices(ILogWriterFactory logWriterFactory, IDataContextFactory dataContextFactory, ILicenseService licenseService, ILoginService loginService)
        {
            LogWriterFactory = logWriterFactory;
            DataContextFactory = dataContextFactory;
            LicenseService = licenseService;
            LoginService = loginService;
        }

        public virtual void Dispose()
        {
            LoginService.Logout();
        }
    }
}
