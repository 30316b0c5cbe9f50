/*
 * One selectable value of an enum-typed CustomField, with display text, stored value, localization
 * key and sort order.
 */
using Common.DataModel.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tomers.WPF.Localization;

namespace BriveMex.DataModel.Entities
{
	public class CustomFieldEnumValue : ExtendedEntityBase<CustomFieldEnumValue>
    {
        #region DTO fields
        [StringLength(SmallFieldMaxLength)]
        public virtual string Text { get; set; }
        [StringLength(SmallFieldMaxLength)]
		public virtual string Value { get; set; }
		[StringLength(SmallFieldMaxLength)]
        public virtual string LocalizationUid { get; set; }
        public virtual int Order { get; set; }
        #endregion

        #region RELATION CustomField - CustomFieldEnumValue

        public virtual int CustomFieldId { get; set; }
        public virtual CustomField CustomField { get; set; }
		#endregion

		/// <summary>
		/// Looks up LocalizationUid in the current LanguageDictionary and passes Text as the
		/// fallback, the same way CustomField.ToString builds its display text.
		/// </summary>
		public override string ToString()
		{
            return LanguageDictionary.Current.Translate(LocalizationUid, "Text", Text);
		}

	}
}
