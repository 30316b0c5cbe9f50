using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities
{
	public class Settings : ExtendedEntityBase<Settings>
	{
		public Settings()
		{
			// New settings default to text with an empty value rather than null.
			this.SettingType = Models.SettingType.Text;
			this.Value = string.Empty;
		}

		/// <summary>
		/// Keys are unique, so a lookup matches at most one row.
		/// </summary>
		[IndexColumn(IsUnique = true)]
		[StringLength(SmallFieldMaxLength)]
		public virtual string Key { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string Value { get; set; }

		public virtual Models.SettingType SettingType { get; set; }

		/// <summary>
		/// Returns null when the key is absent, which tells a missing setting apart from an empty
		/// one.
		/// </summary>
		public static string GetSettingValue(IDataContext context, string key)
		{
			string result = null;
			var settings = context.GetQuery<Settings>().Where(o => o.Key == key).FirstOrDefault();
			if (settings != null)
			{
				result = settings.Value;
			}
			return result;
		}

		/// <summary>
		/// Reads the setting as T. A missing setting is created with the default value and type,
		/// saved at once, and the default is returned. When another context saves the same key
		/// first (the key is unique), its row is read instead.
		/// </summary>
		public static T GetExistingOrNew<T>(IDataContext context, string key, T defaultValue, Models.SettingType settingType = Models.SettingType.Text)
		{
			var settings = context.GetQuery<Settings>().FirstOrDefault(o => o.Key == key);
			if (settings == null)
			{
				settings = new Settings { Key = key, Value = Convert.ToString(defaultValue, CultureInfo.InvariantCulture), SettingType = settingType };
				context.Add(settings);
				try
				{
					context.SaveChanges();
					return defaultValue;
				}
				catch (DbUpdateException)
				{
					context.Detach(settings);
					settings = context.GetQuery<Settings>().FirstOrDefault(o => o.Key == key);
					if (settings == null)
						throw;
				}
			}
			return (T)Convert.ChangeType(settings.Value, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}
