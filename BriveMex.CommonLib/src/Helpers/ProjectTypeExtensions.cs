/*
 * Converts the two handled ProjectType values to localized text and back. AsString translates with
 * a built-in default, FromString reverses it by comparing each value's current translation, and
 * ToList gives the captions in enum order.
 */
using System;
using System.Collections.Generic;
using BriveMex.DataModel.Models;
using Tomers.WPF.Localization;

namespace BriveMex.CommonLib.Helpers
{
    public static class ProjectTypeExtensions
    {
        public static string AsString(this ProjectType type)
        {
            switch (type)
            {
                case ProjectType.FreshTarget: 
                    return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.ProjectType.Text.FreshTarget", "Text", "Uudiskohde");
                case ProjectType.ReDevelopTarget: 
                    return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.ProjectType.Text.ReDevelopTarget", "Text", "Saneerauskohde");
                default:
                    // An unhandled value, such as a cast integer, throws here, and both ToList and
                    // FromString pass the exception on.
                    throw new ArgumentOutOfRangeException("Project type");
            }
        }

        /// <summary>
        /// Matching is exact against the active language's text, so a caption saved under another
        /// language raises ArgumentException.
        /// </summary>
        public static ProjectType FromString(this string type)
        {
            foreach (ProjectType value in Enum.GetValues(typeof(ProjectType)))
            {
                if (AsString(value) == type)
                {
                    return value;
                }
            }

            throw new ArgumentException($"{type} does not match any ProjectType");
        }

        public static List<string> ToList()
        {
            var list = new List<string>();
            foreach (ProjectType value in Enum.GetValues(typeof(ProjectType)))
            {
                list.Add(AsString(value));
            }

            return list;
        }
    }
}
