using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Linq;
using Tomers.WPF.Localization;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities
{
    public class CustomField : ExtendedEntityBase<CustomField>
    {
        #region DTO fields
        /// <summary>
        /// Key and TableTypeText together must be unique across all rows.
        /// </summary>
        [StringLength(SmallFieldMaxLength)]
        [IndexColumn("IX_KeyAndTableTypeText",1,IsUnique = true)]
        [Required]
        public virtual string Key { get; set; }
        [StringLength(SmallFieldMaxLength)]
        public virtual string Text { get; set; }
        [StringLength(SmallFieldMaxLength)]
        public virtual string LocalizationUid { get; set; }
        [StringLength(SmallFieldMaxLength)]
        [IndexColumn("IX_KeyAndTableTypeText",2,IsUnique = true)]
        public virtual string TableTypeText { get; set; }
        [StringLength(SmallFieldMaxLength)]
        public virtual string ValueTypeText { get; set; }
		public virtual int Order { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string DefaultValue { get; set; }
		public virtual bool ShowInGrids { get; set; }

        #endregion

        #region RELATION CustomField - CustomFieldValue
        public virtual ICollection<CustomFieldValue> Values { get; set; }
        #endregion
        #region RELATION CustomField - CustomFieldEnumValue
        public virtual ICollection<CustomFieldEnumValue> EnumValues { get; set; }
        #endregion

        #region COMPUTED TableType
        [NotMapped]
        [IgnoreDataMember]
        public Type TableType
        {
            get
            {
                // A short name (as GetExistingOrNew stores it) is looked up among the entities.
                return Type.GetType(TableTypeText) ?? typeof(CustomField).Assembly.GetType($"{typeof(CustomField).Namespace}.{TableTypeText}");
            }
        }
        #endregion
        #region COMPUTED ValueType
        [NotMapped]
        [IgnoreDataMember]
        public Type ValueType
        {
            get
            {
                return Type.GetType(ValueTypeText);
            }
        }
        #endregion

        public override string ToString()
		{
            // Text is the fallback when LocalizationUid has no entry in the current dictionary.
            return LanguageDictionary.Current.Translate(LocalizationUid, "Text", Text);
		}


		#region STATIC GetExistingOrNew
		/// <summary>
		/// Get (or create) a CustomField of a specific Key-TableType-combination
		/// </summary>
		/// <param name="key">The value of the Key-field</param>
		/// <param name="text">The text shown in the UI if the localizationUid is not found in the dictionary</param>
		/// <param name="localizationUid">The key for looking up the text in the translation in the dictionary</param>
		/// <param name="tableType">The tableType for which the CustomField will be valid</param>
		/// <param name="showInGrids">Whether the CustomField will be shown in a column in grids</param>
		/// <param name="order">The relative sort-order among all CustomFields with the same TableType. If set to -1, a new non-conflicting order value will be generated</param>
		public static CustomField GetExistingOrNew(IDataContext context, string key, string text, string localizationUid, Type tableType, Type valueType, bool showInGrids, string defaultValue, int order = -1)
        {
            // Matches on the type's short Name, the same form stored in TableTypeText below.
            var cf = context.GetQuery<CustomField>().FirstOrDefault(x => x.Key == key && x.TableTypeText == tableType.Name);
            if (cf == null)
            {
				string tableTypeText = tableType.Name;
				if(order < 0)
				{
					var orders = context.GetQuery<CustomField>()
						.Where(x => x.TableTypeText == tableTypeText)
						.Select(x => x.Order)
						.OrderByDescending(x => x);
					// Next order after the highest for this table type: orders 3 and 5 give 6; no
					// rows gives 0 + 1 = 1.
					order = orders.FirstOrDefault() + 1;
				}
				// ValueTypeText stores the full name, while TableTypeText stores the short name.
				cf = new CustomField() { Key = key, Text = text, LocalizationUid=localizationUid, TableTypeText = tableTypeText, ValueTypeText = valueType.FullName, Order = order, ShowInGrids = showInGrids, DefaultValue = defaultValue };
                context.Add(cf);
                // Saved at once, so a second insert with the same Key and table type fails on the
                // unique index.
                context.SaveChanges();
                return cf;
            }
            else
            {
                return cf;
            }
        }
		#endregion
	}
}
