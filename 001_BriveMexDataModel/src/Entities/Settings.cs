using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using System.ComponentModel.DataAnnotations;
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
		[StringLength(255)]
		public virtual string Key { get; set; }
		[StringLength(255)]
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
	}
}
