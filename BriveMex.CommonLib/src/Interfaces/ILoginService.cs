/*
 * Defines a contract for logging users in and out, keeping remembered credentials and default
 * admin details, and checking whether any user exists.
 */
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Interfaces
{
    public interface ILoginService
    {
        string DefaultAdmin { get; }
        string DefaultAdminPassword { get; }
        User LoggedInUser { get; }
        User Login(string username, string password);
        void Logout();
        (string, string) GetRememberMeLoginInfo();
        void SetRememberMeLoginInfo(string username, string password);
        void ForgetRememberMeLoginInfo();
        bool HasUsers();
        void Refresh();
    }
}
