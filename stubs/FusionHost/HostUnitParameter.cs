// A stand-in for the Fusion host's unit parameter: a named value a script hands to the host.
namespace FusionHost
{
    public class HostUnitParameter
    {
        public string Name;
        public double Value;
    }
}
