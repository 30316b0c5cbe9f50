/*
 * Builds "#FF"-prefixed hex color strings by filling the pattern for the current index with that
 * index's intensity, then advances the index.
 */
namespace Common.UI.Helpers
{
    public class ColorGenerator
    {
        private IntensityGenerator intensityGenerator = new IntensityGenerator();
        
        private int index = 0;

        public string NextColor()
        {
            string next = "#FF" + string.Format(PatternGenerator.NextPattern(index), intensityGenerator.NextIntensity(index));

            index++;
            
            return next;
        }
    }
}
