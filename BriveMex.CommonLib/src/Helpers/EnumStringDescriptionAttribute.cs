using System;

namespace BriveMex.CommonLib.Helpers
{
    /// <summary>
    /// The text shown for an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumStringDescriptionAttribute : Attribute
    {
        public string Description { get; }

        public EnumStringDescriptionAttribute(string description)
        {
            Description = description;
        }
    }
}
