using System.Resources;
using System.Text;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.Tests.MainUI
{
    /// <summary>
    /// The main program's compiled views (the BAML in its g.resources), read as text without WPF: a
    /// view can't be loaded here, but its markup names what it binds to.
    /// </summary>
    internal static class CompiledViews
    {
        public static string Markup(string view)
        {
            using (var resources = new ResourceReader(typeof(MainViewModel).Assembly.GetManifestResourceStream("BriveMex.MainUI.g.resources")))
            {
                resources.GetResourceData("views/" + view.ToLowerInvariant() + ".baml", out _, out byte[] data);
                return Encoding.UTF8.GetString(data);
            }
        }
    }
}
