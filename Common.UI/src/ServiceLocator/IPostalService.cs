using System.Threading.Tasks;

namespace Common.UI.ServiceLocator
{
    /// <summary>
    /// Looks up the city of a postal code from a postal code list loaded by Init.
    /// </summary>
    public interface IPostalService
    {
        Task<bool> Init(string url);

        string TryGetCity(string postalCode);
    }
}
