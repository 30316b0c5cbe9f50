/*
 * Project state with a sort Index and a Name, owning the projects in that state. AddDefaultStates
 * seeds an empty table.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Entities
{
    public class ProjectState : ExtendedEntityBase<ProjectState>
    {
        public virtual int Index { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        public virtual ICollection<Project> Projects { get; set; }

        /// <summary>
        /// A project needs a state, so the start gives an empty table these, in this order.
        /// </summary>
        public static void AddDefaultStates(IDataContext context)
        {
            // Any existing row, even one, skips seeding entirely, so repeat calls add nothing and
            // a partly filled table is not topped up.
            if (context.GetQuery<ProjectState>().Any())
                return;
            string[] names = { "Uusi", "Käynnissä", "Valmis" };
            for (int i = 0; i < names.Length; i++)
            {
                // Index follows array position, so the three states get 0, 1 and 2, and one
                // SaveChanges stores them together.
                context.Add(new ProjectState { Index = i, Name = names[i] });
            }
            context.SaveChanges();
        }
    }
}
