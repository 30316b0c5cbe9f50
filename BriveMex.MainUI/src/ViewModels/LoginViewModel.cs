/*
 * Runs user login. DoLogin tries these steps in order: a default admin login when the service has
 * no users, an existing logged-in user, the remembered credentials, and finally a modal dialog.
 * After each step, success is judged only by the login service's LoggedInUser. In the dialog,
 * LoginCommand logs in with the typed user name and the password from the PasswordBox passed as
 * its parameter. On success it either stores the credentials, with the password encrypted, or
 * clears them, depending on RememberMe. On failure it sets a translated error message and leaves
 * the dialog open.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Common.DataModel;
using Common.Utils;
using Common.Utils.Security;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Telerik.Windows.Controls;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.Windows;
using System.Windows.Controls;
using BriveMex.CommonLib.Interfaces;
using BriveMex.DataModel;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class LoginViewModel : CustomViewModelBaseExtension
    {
        #region data members
        private string _userName = string.Empty;
        private Uri _logoImagePath;
        private string _error = string.Empty;
        private bool _rememberMe;
        /// <summary>
        /// Shared login service taken from the common services. It holds the logged-in user that
        /// DoLogin keeps checking.
        /// </summary>
        private readonly ILoginService _loginService;
        #endregion

        public LoginViewModel(CommonUiServices commonServices) : base(null, commonServices)
        {
            #region initialize instances
            _loginService = commonServices.LoginService;
            #endregion

            #region initialize commands
            #region LoginCommand
            LoginCommand = new DelegateCommand(LoginCommandExecuted, LoginCommandCanExecute);
            #endregion
            #region CancelCommand
            CancelCommand = new DelegateCommand(CancelCommandExecuted, CancelCommandCanExecute);
            #endregion
            #endregion
        }
        #region Properties
        public string Display => (string)GetTranslation.LoggingIn;
        #region UserName
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region RememberMe
        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                _rememberMe = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region LogoImagePath
        public Uri LogoImagePath
        {
            get { return _logoImagePath; }
            set
            {
                _logoImagePath = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Error
        /// <summary>
        /// Error is read-only here, and SetError is its only writer. SetError raises the
        /// notification for Error because the property has no setter to do so.
        /// </summary>
        public override string Error => _error;

        internal void SetError(string value)
        {
            _error = value;
            OnPropertyChanged(nameof(Error));
        }
        #endregion
        #endregion

        #region Commands

        #region LoginCommand
        public DelegateCommand LoginCommand { get; }

        private void LoginCommandExecuted(object param)
        {
            // The password is read from the PasswordBox given as the command parameter. The view
            // model keeps no password property of its own.
            var passwordBox = param as PasswordBox;

            // A non-null result from Login counts as success. The dialog closes only in that case.
            if (_loginService.Login(UserName, passwordBox.Password) != null)
            {
                if (RememberMe)
                {
                    // RememberLoggedInUser throws when the service has no logged-in user, so it is
                    // called only inside the successful-login branch.
                    RememberLoggedInUser(passwordBox.Password);
                }
                else _loginService.ForgetRememberMeLoginInfo();
                Close();
            }
            else
            {
                // Only the error text changes on failure. The dialog stays open so the user can
                // try again.
                SetError(LanguageDictionary.Current.Translate<string>("Loc.Sales.LoginFailed", "Text", "Login failed"));
            }
        }

        private bool LoginCommandCanExecute(object param)
        {
            return true;
        }
        #endregion

        #region CancelCommand
        public DelegateCommand CancelCommand { get; }

        private void CancelCommandExecuted(object param)
        {
            Close();
        }

        private bool CancelCommandCanExecute(object param)
        {
            return true;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Loads the remembered user name and logs in with the remembered password.
        /// </summary>
        private void LoadRememberMeInformation()
        {
            // An empty or whitespace remembered user name means nothing was remembered. In that
            // case no login is attempted and the checkbox stays cleared.
            var (rememberedUserName, rememberedPassword) = _loginService.GetRememberMeLoginInfo();

            UserName = rememberedUserName;

            // just for check box
            RememberMe = !string.IsNullOrWhiteSpace(UserName);

            // The result of this login is ignored. DoLogin checks LoggedInUser afterwards to see
            // whether it worked.
            if (!string.IsNullOrWhiteSpace(UserName))
                _loginService.Login(UserName, rememberedPassword);
        }

        /// <summary>
        /// Saves logged in user name and encrypted password.
        /// </summary>
        /// <param name="password">
        /// Not encrypted password
        /// </param>
        private void RememberLoggedInUser(string password)
        {
            if (_loginService.LoggedInUser == null) throw new InvalidOperationException("There is no logged in user!");

            // The stored name comes from the logged-in user, not from the typed UserName. Only the
            // encrypted form of the password is passed on.
            _loginService.SetRememberMeLoginInfo(_loginService.LoggedInUser.Username, password.Encrypt());
        }
        #endregion
        /// <summary>
        /// Returns true as soon as any step leaves a logged-in user. It returns false only after
        /// the modal dialog closes without a login, for example through Cancel.
        /// </summary>
        public bool DoLogin()
        {
            // With no users at all, the default admin is logged in and any remembered credentials
            // are cleared. The check that follows then returns true without showing the dialog.
            if (!_loginService.HasUsers())
            {
                _loginService.Login(_loginService.DefaultAdmin, _loginService.DefaultAdminPassword);
                _loginService.ForgetRememberMeLoginInfo();
            }

            if (_loginService.LoggedInUser != null)
                return true;

            LoadRememberMeInformation();

            if (_loginService.LoggedInUser != null)
                return true;

            // The dialog is modal at 450 by 280, so execution waits here until LoginCommand or
            // CancelCommand closes it.
            _dialogService.ShowModalDialog(this, null, 450, 280);

            if (_loginService.LoggedInUser != null)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
