/*
 * Holds the limits and feature ids a license grants, either passed in directly or parsed from a
 * text block of key=value lines. Parsing starts from the parameterless defaults: check on, one
 * database user, one concurrent user, no trial. It then overwrites only the keys it recognizes and
 * can parse, so bad or missing entries keep those defaults. JsonProperty attributes expose the
 * private feature list and the private-setter limits to Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Common.Licensing
{
    public class LicenseAuthDataParameters
    {
        private const string MaxConcurrentUsersKey  = "max_concur_users";
        private const string MaxDatabaseUsersKey    = "max_db_users";
        private const string LicenseCheckKey        = "licence_check";
        private const string FeaturesKey            = "features";

        internal LicenseAuthDataParameters() : this(true, 1, 1, false)
        {
        }

        [JsonProperty]
        private List<Guid> EnabledFeatures { get; set; } = new List<Guid>();

        internal LicenseAuthDataParameters(bool licenseCheck, int maxDatabaseUsers, int maxConcurrentUsers, bool trial = false)
        {
            MaxConcurrentUsers = maxConcurrentUsers;
            MaxDatabaseUsers = maxDatabaseUsers;
            LicenseCheck = licenseCheck;
            Trial = trial;
        }

        internal LicenseAuthDataParameters(string authData) : this()
        {
            ParseAuthData(authData);
        }

        private void ParseAuthData(string authData)
        {
            // Splits on '\n', trims each piece and drops blank lines. For example,
            // "max_db_users=25\nlicence_check=false" becomes two entries. A null authData throws
            // here.
            var keyValuePairs = authData.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(o => o.Trim()).ToList();

            // Starts the feature list empty so that only ids from this text count.
            EnabledFeatures.Clear();

            foreach (var keyValuePair in keyValuePairs)
            {
                // Splitting only at the first '=' keeps any later '=' inside the value; an entry
                // with no '=' is skipped. Keys must match exactly, so "max_db_users = 5" is
                // ignored.
                var vals = keyValuePair.Split(new[] { '=' }, 2, StringSplitOptions.None);
                if (vals.Length != 2)
                {
                    continue;
                }                

                switch (vals[0])
                {
                    case MaxConcurrentUsersKey:
                        // NumberStyles.None accepts digits only: "12" parses, but "-1", "+3" or "4
                        // " fail and leave the previous value in place.
                        if (!int.TryParse(vals[1], NumberStyles.None, CultureInfo.InvariantCulture, out var maxConcurrentUsers))
                        {
                            continue;
                        }

                        MaxConcurrentUsers = maxConcurrentUsers;
                        continue;
                    
                    case MaxDatabaseUsersKey:
                        if (!int.TryParse(vals[1], NumberStyles.None, CultureInfo.InvariantCulture, out var maxDatabaseUsers))
                        {
                            continue;
                        }

                        MaxDatabaseUsers = maxDatabaseUsers;
                        continue;

                    case LicenseCheckKey:
                        // Accepts "true" or "false" in any letter case; anything else keeps the
                        // default of true.
                        if (!bool.TryParse(vals[1], out var licenseCheck))
                        {
                            continue;
                        }

                        LicenseCheck = licenseCheck;
                        continue;

                    case FeaturesKey:
                        // Ids in the comma list that fail to parse are skipped one by one. A
                        // repeated features key appends to the list, duplicates included.
                        var featureGuids = vals[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < featureGuids.Length; i++)
                        {
                            if (!Guid.TryParse(featureGuids[i], out var feature))
                            {
                                continue;
                            }

                            EnabledFeatures.Add(feature);
                        }
                        
                        continue;
                }
            }
        }

        [JsonProperty]
        public int MaxConcurrentUsers { get; private set; }

        [JsonProperty]
        public int MaxDatabaseUsers { get; private set; }

        [JsonProperty]
        public bool LicenseCheck { get; private set; }

        /// <summary>
        /// Set only through the constructor; parsing never changes it, and it carries no
        /// JsonProperty, unlike the three limits.
        /// </summary>
        public bool Trial { get; private set; }

        public bool IsFeatureEnabled(Guid featureId)
        {
            return EnabledFeatures.Contains(featureId);
        }
    }
}
