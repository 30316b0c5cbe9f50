/*
 * Signs users in against the User table, keeps the signed-in user's row marked active, and keeps
 * remember-me credentials in application settings. Login and Refresh both load a user and pass it
 * to SetUser. SetUser stores it, touches its row at once and starts a 30-second timer whose ticks
 * touch it again through fresh contexts. TouchUser and Logout share _touchLock, so a tick and a
 * logout never update the row together.
 */
namespace BriveMex.MainUI.Helpers;

using Common.DataModel.Interfaces;
using Common.UI;
using Common.UI.Helpers;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Common.Utils;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Interfaces;
using BriveMex.DataModel.Entities;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Tomers.WPF.Localization;
using Timer = System.Timers.Timer;

public class LoginService : ILoginService
{
    private Timer _touchTimer;
    private readonly IDataContextFactory _dataContextFactory;
    private readonly IDialogService _dialogService;

    public User LoggedInUser { get; private set; }

    public string DefaultAdmin { get; } = "Admin";
    public string DefaultAdminPassword { get; } = "admin";

    private readonly object _touchLock = new();
    private const int TouchInterval = 30000;

    public LoginService(IDataContextFactory dataContextFactory, IDialogService dialogService)
    {
        _dataContextFactory = dataContextFactory;
        _dialogService = dialogService;
    }

    /// <summary>
    /// Returns whether any user existed before the call. If none did, it creates the default admin
    /// account linked to the IsUserCompany customer, creating that customer first if needed, so a
    /// later call returns true.
    /// </summary>
    public bool HasUsers()
    {
        bool hasUsers = false;

        using (var context = _dataContextFactory.GetContext())
        {
            hasUsers = context.GetQuery<User>().Any();
            if (!hasUsers)
            {
                // Create default user
                var customer = context.GetQuery<Customer>().FirstOrDefault(x => x.IsUserCompany);
                if (customer is null)
                {
                    customer = new()
                    {
                        IsUserCompany = true,
                        Name = GetTranslation.Default
                    };
                    customer.CreatedDate = DateTime.Now;
                }

                var user = new User()
                {
                    Username = DefaultAdmin,
                    PasswordHash = SHA1Calculator.CalculateHash(DefaultAdminPassword),
                    LastActivity = DateTime.Now,
                    Customer = customer
                };
                context.Add(user);
                context.SaveChanges();
            }
        }

        return hasUsers;
    }

    public User Login(string username, string password)
    {
        var hashedPass = SHA1Calculator.CalculateHash(password);

        using (var context = _dataContextFactory.GetContext())
        {
            // Matches on the username and the SHA-1 hash of the password. A wrong pair gives null,
            // and SetUser then clears LoggedInUser. More than one matching row makes
            // SingleOrDefault throw.
            var user = context.GetQuery<User>().Include(x => x.Customer).SingleOrDefault(o => o.Username == username && o.PasswordHash == hashedPass);
            // A user with IsLoggedInValidly set counts as already signed in, so the login is
            // refused with an error dialog and LoggedInUser stays as it was.
            if (user is not null && user.IsLoggedInValidly)
            {
                var msg = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Sales.LoginService.UserAlreadyLoggedIn", "Text", @"Tämä käyttäjä on jo kirjautunut sisälle!");
                _dialogService.ShowErrorDialog(msg);
                return null;
            }

            SetUser(context, user);

            return user;
        }
    }

    public void Refresh()
    {
        if (LoggedInUser is not null)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var existingUser = context.GetQuery<User>().Include(x => x.Customer).SingleOrDefault(x => x.Id == LoggedInUser.Id);
                SetUser(context, existingUser);
            }
        }
    }

    private void SetUser(IDataContext context, User existingUser)
    {
        LoggedInUser = existingUser;
        TouchUser(context);
        if (LoggedInUser != null)
        {
            DataGridEx.UiSettingsScope = $"USER_{LoggedInUser.Id}".FormatEx();
            // The old timer's handler is removed first, so its ticks stop touching the user and
            // only the new timer drives TouchUser.
            if (_touchTimer != null)
            {
                UnwireTouchTimer();
            }

            CreateTouchTimer();
        }
    }

    private void CreateTouchTimer()
    {
        _touchTimer = new Timer(TouchInterval);
        _touchTimer.Elapsed += TouchTimer_Elapsed;
        _touchTimer.Start();
    }

    private void UnwireTouchTimer()
    {
        if (_touchTimer is not null)
        {
            _touchTimer.Elapsed -= TouchTimer_Elapsed;
        }
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick opens its own
    /// context instead of sharing one with the UI thread.
    /// </summary>
    private void TouchTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        using (var context = _dataContextFactory.GetContext())
        {
            TouchUser(context);
        }
    }

    private void TouchUser(IDataContext context)
    {
        // Prevent multiple touches at once
        lock (_touchLock)
        {
            // Logout clears LoggedInUser inside the same lock. A tick that was waiting on the lock
            // therefore stops here and does not mark a logged-out user as active again.
            if (LoggedInUser is null) return;

            var exception = false;
            try
            {
                var currentUser = context.GetQuery<User>().Single(u => u.Id == LoggedInUser.Id);
                currentUser.LastActivity = DateTime.Now;
                currentUser.IsLoggedIn = true;
                context.SaveChanges(false);
            }
            catch (AccessViolationException)
            {
                exception = true;
            }
            catch (DbUpdateConcurrencyException)
            {
                exception = true;
            }

            // Each retry calls TouchUser again, so a retry that fails schedules another one.
            // Retries go on every second until one succeeds or LoggedInUser is cleared.
            if (exception)
            {
                exception = true;
                OnTouchExceptions(context);
            }
        }
    }

    private void OnTouchExceptions(IDataContext context)
    {
        // Try touching user once more if exception occurred
        Task.Factory.StartNew(() =>
        {
            // The retry runs one second later on a background task, after this call has released
            // _touchLock.
            Thread.Sleep(1000);
            TouchUser(context);
        });
    }

    public void Logout()
    {
        if (LoggedInUser is not null)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var currentUser = context.GetQuery<User>().SingleOrDefault(u => u.Id == LoggedInUser.Id);

                // Prevent logout while touching
                lock (_touchLock)
                {
                    LoggedInUser = null;
                    UnwireTouchTimer();
                    currentUser.LastActivity = DateTime.Now;
                    currentUser.IsLoggedIn = false;
                    context.SaveChanges();
                }
            }
        }
    }
    public (string, string) GetRememberMeLoginInfo()
    {
        // An empty stored password means nothing is remembered. Any failure while decrypting gives
        // (null, null) instead of an exception.
        if (!string.IsNullOrEmpty(Properties.Settings.Default.RememberPassword))
        {
            try
            {
                return (Properties.Settings.Default.RememberUsername, StringProtector.Decrypt(Properties.Settings.Default.RememberPassword));
            }
            catch (Exception)
            {
                return (null, null);
            }
        }
        return (null, null);
    }

    public void SetRememberMeLoginInfo(string username, string password)
    {
        Properties.Settings.Default.RememberUsername = username;
        Properties.Settings.Default.RememberPassword = password;
        Properties.Settings.Default.Save();
    }

    public void ForgetRememberMeLoginInfo()
    {
        Properties.Settings.Default.RememberUsername = string.Empty;
        Properties.Settings.Default.RememberPassword = string.Empty;
        Properties.Settings.Default.Save();
    }
}
