// A stand-in for one of the Fusion host's catalogue price tables.
namespace FusionHost
{
    public class HostPriceTable
    {
        public int Id;
        public string Name;
    }
}
