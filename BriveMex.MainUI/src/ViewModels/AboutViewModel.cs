using System;
using System.Reflection;
using Common.Licensing;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// The about page of the backstage: the program's version and the state of its licence, whose
    /// details the licence service shows.
    /// </summary>
    public class AboutViewModel : CustomViewModelBaseExtension
    {
        public DelegateCommand ShowLicenseDetailsCommand { get; }

        public Version ProgramVersion { get; } = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

        public string Copyright { get; } = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly())
            .GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

        public LicenseStatus LicenseStatus => CommonServices.LicenseService?.GetLicenseStatus() ?? LicenseStatus.Unlicensed;

        public AboutViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
            _text = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.About", "Text", "Tietoja");
            // Enabled only when a licence service exists, so the execute delegate never meets a
            // null service.
            ShowLicenseDetailsCommand = new DelegateCommand(_ => CommonServices.LicenseService.ShowLicenseDetailsDialog(), _ => CommonServices.LicenseService != null);
            SetCommands(ShowLicenseDetailsCommand);
        }

        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            // LicenseStatus is not cached, so this change makes the binding query the service
            // again.
            OnPropertyChanged(nameof(LicenseStatus));
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
