/*
 * Persisted length-limited value string tying one script variable to one project; both keys are
 * non-nullable, so each value needs both links.
 */
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class VariableValue : ExtendedEntityBase<VariableValue>
    {
        [StringLength(SmallFieldMaxLength)]
        public virtual string Value { get; set; }

        public virtual int ProjectId { get; set; }

        public virtual Project Project { get; set; }

        public virtual int VariableId { get; set; }

        public virtual ScriptVariable Variable { get; set; }
    }
}
