/*
 * Gives a two-digit hex intensity for each color index: "FF" at index zero, a fresh walker value
 * at each later multiple of seven (index 7 gives 128, "80"), and otherwise the previous value.
 */
namespace Common.UI.Helpers
{
    public class IntensityGenerator
    {
        private IntensityValueWalker walker;
        
        private int current;

        public string NextIntensity(int index)
        {
            if (index == 0)
            {
                current = 0xFF;
            }
            else if (index % 7 == 0)
            {
                if (walker == null)
                {
                    walker = new IntensityValueWalker();
                }
                else
                {
                    walker.MoveNext();
                }

                current = walker.Current.Value;
            }

            string resp = current.ToString("X");

            // Pads to two digits, so a value of 8 yields "08".
            if (resp.Length == 1)
            {
                resp = "0" + resp;
            }

            return resp;
        }
    }
}
