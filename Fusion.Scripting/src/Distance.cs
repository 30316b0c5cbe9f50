namespace Fusion.Scripting {
    using System;
    using System.Globalization;

    public partial struct Distance {
        /// <summary>
        /// Millimetres per unit; Null and Index are counts, not lengths, and convert as 1.
        /// </summary>
        private static double MillimetresPer(Distance.EUnit units) {
            switch (units) {
                case EUnit.Imperial32: return 25.4 / 32.0;
                case EUnit.Imperial100: return 25.4 / 100.0;
                case EUnit.Imperial16: return 25.4 / 16.0;
                case EUnit.Points: return 25.4 / 72.0;
                case EUnit.Pica: return 25.4 / 6.0;
                case EUnit.MetricCM: return 10.0;
                case EUnit.MetricMicron: return 0.001;
                case EUnit.MetricMetre: return 1000.0;
                case EUnit.VSInternal: return 0.1;
                default: return 1.0;
            }
        }

        private static string Suffix(Distance.EUnit units) {
            switch (units) {
                case EUnit.MetricMM: return "mm";
                case EUnit.MetricCM: return "cm";
                case EUnit.MetricMetre: return "m";
                case EUnit.MetricMicron: return "um";
                case EUnit.Imperial16:
                case EUnit.Imperial32:
                case EUnit.Imperial100: return "\"";
                case EUnit.Points: return "pt";
                case EUnit.Pica: return "pc";
                default: return "";
            }
        }

        /// <summary>
        /// The same length in other units; Null and Index values are not lengths and keep their
        /// number.
        /// </summary>
        public Distance GetDistanceAs(Distance.EUnit units) {
            if (units == fUnits || fUnits == EUnit.Null || fUnits == EUnit.Index || units == EUnit.Null || units == EUnit.Index) {
                return new Distance(units, fValue);
            }
            return new Distance(units, fValue * MillimetresPer(fUnits) / MillimetresPer(units));
        }

        /// <summary>
        /// The value in its own units; imperial units show inches.
        /// </summary>
        public string GetDistanceAsStr() {
            double value = fValue;
            if (fUnits == EUnit.Imperial16 || fUnits == EUnit.Imperial32 || fUnits == EUnit.Imperial100) {
                value = fValue * MillimetresPer(fUnits) / 25.4;
            }
            return value.ToString("0.###", CultureInfo.InvariantCulture) + Suffix(fUnits);
        }
    }
}
