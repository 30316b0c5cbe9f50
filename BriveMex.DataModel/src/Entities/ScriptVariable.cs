/*
 * Named script variable that carries its value as a string, together with the full name of the
 * .NET type that value is meant to have. Type resolves that name at runtime, and IsValid checks
 * that the needed text fields are filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
    public class ScriptVariable : ExtendedEntityBase<ScriptVariable>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string VariableName { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string TypeFullName { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string Value { get; set; }

        //FK

        public virtual ICollection<VariableValue> Values { get; set; }

        /// <summary>
        /// Type.GetType returns null when the name does not resolve and throws when TypeFullName is
        /// null.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public Type Type => Type.GetType(TypeFullName);

        public bool IsValid()
        {
            // Name is not checked here, and neither is whether TypeFullName resolves to a real
            // type.
            if (string.IsNullOrEmpty(Value) || string.IsNullOrEmpty(VariableName) || string.IsNullOrEmpty(TypeFullName))
            {
                return false;
            }

            return true;
        }
        public override string ToString()
        {
            return Name;
        }

    }
}
