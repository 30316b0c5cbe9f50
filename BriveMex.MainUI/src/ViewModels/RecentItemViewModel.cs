using System;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// A line of the recent projects list: a group header, a "-" for an empty group, or a project
    /// that can be opened.
    /// </summary>
    public class RecentItemViewModel : CustomViewModelBaseExtension
    {
        /// <summary>
        /// The group the line is listed under (today, older).
        /// </summary>
        public string Group { get; }

        public int ProjectId { get; }

        /// <summary>
        /// When the project was last modified; default for headers and empty lines.
        /// </summary>
        public DateTime ModifiedDate { get; }

        /// <summary>
        /// The font weight of the line ("Bold" for headers, "Normal" else), as a XAML FontWeight name.
        /// </summary>
        public string FontWeight { get; }

        /// <summary>
        /// The left indent of the line.
        /// </summary>
        public int Indent { get; }

        /// <summary>
        /// Headers and empty lines are only shown; they open nothing.
        /// </summary>
        public bool IsPlaceholder { get; }

        public bool IsSelectable => !IsPlaceholder;

        public RecentItemViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, string group, string text,
            int projectId, DateTime modifiedDate, string fontWeight, int indent, bool isPlaceholder) : base(parent, commonServices)
        {
            Group = group;
            _text = text;
            ProjectId = projectId;
            ModifiedDate = modifiedDate;
            FontWeight = fontWeight;
            Indent = indent;
            IsPlaceholder = isPlaceholder;
        }
    }
}
