/*
 * Edits one user record for a create or edit dialog. Most fields read and write the User entity
 * directly, but the password and its confirmation are kept only in this view model. The password
 * is written to the entity, as a hash, when OK is pressed and the password is not empty. Refresh
 * loads the companies marked as user companies and selects the one matching the entity's
 * CustomerId. OK and Cancel set DialogResult and close, which the manager reads to decide whether
 * to save.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class UserViewModel : EntityEditorViewModelBase<User, UserManagerViewModel>
    {
        private string _title;
        private string _okButtonText;
        /// <summary>
        /// The password fields never hold a stored value. Initialize sets both to empty, so OK with
        /// a blank password leaves the existing hash unchanged.
        /// </summary>
        private string _password;
        private string _passwordConfirmation;
        private CustomerViewModel _selectedCompany;
        private ObservableCollectionEx<CustomerViewModel> _companies;

        public DelegateCommand OkCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string OkButtonText
        {
            get => _okButtonText;
            set
            {
                _okButtonText = value;
                OnPropertyChanged(nameof(OkButtonText));
            }
        }

        public string Username
        {
            get => Entity.Username;
            set
            {
                Entity.Username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string FirstName
        {
            get => Entity.FirstName;
            set
            {
                Entity.FirstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }

        public string LastName
        {
            get => Entity.LastName;
            set
            {
                Entity.LastName = value;
                OnPropertyChanged(nameof(LastName));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string PasswordConfirmation
        {
            get => _passwordConfirmation;
            set
            {
                _passwordConfirmation = value;
                OnPropertyChanged(nameof(PasswordConfirmation));
            }
        }

        public string Email
        {
            get => Entity.Email;
            set
            {
                Entity.Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Phone
        {
            get => Entity.Phone;
            set
            {
                Entity.Phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        public ObservableCollectionEx<CustomerViewModel> Companies
        {
            get => _companies;
            set
            {
                _companies = value;
                OnPropertyChanged(nameof(Companies));
            }
        }

        /// <summary>
        /// Keeps Entity.CustomerId in step with the selection. Null or a company with Id 0 or below
        /// sets it to 0, and the id is written only when it differs.
        /// </summary>
        public CustomerViewModel SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                _selectedCompany = value;
                if (value != null && value.Id > 0)
                {
                    if (Entity.CustomerId != value.Id)
                    {
                        Entity.CustomerId = value.Id;
                    }
                }
                else
                {
                    Entity.CustomerId = 0;
                }
                OnPropertyChanged(nameof(SelectedCompany));
            }
        }

        /// <summary>
        /// This constructor creates a new, empty User and sets the create texts. The other
        /// constructor wraps an existing User and sets the modify texts.
        /// </summary>
        public UserViewModel(UserManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, new User())
        {
            SetTextsForCreatePopup();
            Initialize();
        }

        public UserViewModel(UserManagerViewModel parent, CommonUiServices commonServices, User user) : base(parent, commonServices, user)
        {
            SetTextsForModifyPopup();
            Initialize();
        }

        private void Initialize()
        {
            this._password = "";
            this._passwordConfirmation = "";

            OkCommand = new DelegateCommand(OkCommand_Executed, OkCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Executed);

            Commands.AddRange(new DelegateCommand[] { OkCommand, CancelCommand });
            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Company ids are read first, and each CustomerViewModel is then built from its id and
        /// refreshed. The refreshes are awaited synchronously, so SelectedCompany is matched only
        /// after every company has loaded. If no company matches Entity.CustomerId, SelectedCompany
        /// becomes null, which sets CustomerId to 0.
        /// </summary>
        protected override Task<User> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var companies = context.GetQuery<Customer>()
                .Where(x => x.IsUserCompany)
                .Select(x => x.Id)
                .ToList()
                .Select(id => new CustomerViewModel(this, CommonServices, id))
                .ToList();

            Companies = new ObservableCollectionEx<CustomerViewModel>(companies);
            Task.WhenAll(companies.Select(async x => await x.Refresh(minorRefresh: false))).GetAwaiter().GetResult();
            SelectedCompany = companies.FirstOrDefault(x => x.Id == Entity.CustomerId);

            return Task.FromResult(Entity);
        }

        private void SetTextsForCreatePopup()
        {
            Title = GetTranslation.NewUser;
            OkButtonText = GetTranslation.Create;
        }

        private void SetTextsForModifyPopup()
        {
            Title = GetTranslation.User;
            OkButtonText = GetTranslation.Save;
        }

        /// <summary>
        /// Refresh is awaited before the dialog closes. The texts are reset to the modify form
        /// because this view model can be shown again later to edit the same user.
        /// </summary>
        protected async void CancelCommand_Executed(object parameter)
        {
            await Refresh();
            SetTextsForModifyPopup();
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Switches to the modify texts because a created user stays in the manager's list and is
        /// later edited through this same instance. LastActivity is stamped on every confirmed
        /// save.
        /// </summary>
        protected void OkCommand_Executed(object parameter)
        {
            SetTextsForModifyPopup();

            if (this.Password.Length > 0)
            {
                Entity.PasswordHash = SHA1Calculator.CalculateHash(this.Password);
            }
            Entity.LastActivity = DateTime.Now;
            DialogResult = true;
            Close();
        }

        private bool HasValidEmail()
        {
            // An empty email is accepted. Otherwise the only requirement is an '@' anywhere in it,
            // so "a@" passes.
            return string.IsNullOrEmpty(Email) || Email.Contains('@');
        }

        /// <summary>
        /// A null Username makes the length comparison false. Two empty password fields are equal,
        /// so a user can be saved without entering a password.
        /// </summary>
        protected bool OkCommand_CanExecute(object parameter)
        {
            return this.Username?.Length > 0 && Password == PasswordConfirmation && HasValidEmail() && SelectedCompany != null;
        }
    }
}
