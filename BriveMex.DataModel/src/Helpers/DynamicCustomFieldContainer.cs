/*
 * Exposes a CustomFieldContainer as a dynamic object, so field keys read and write like
 * properties; for example, obj.Color = "red" goes through the container's indexer. Only keys in
 * TypeDictionary bind, and for any other name the members return false, which makes the runtime
 * binder throw.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using BriveMex.DataModel.Helpers;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Helpers
{
    public class DynamicCustomFieldContainer : DynamicObject
    {
        private readonly CustomFieldContainer _cfContainer;

        public DynamicCustomFieldContainer(CustomFieldContainer cfContainer)
        {
            _cfContainer = cfContainer;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _cfContainer.TypeDictionary.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_cfContainer.TypeDictionary.ContainsKey(binder.Name))
            {
                // Reads go through the indexer, so values come back converted in safe mode.
                result = _cfContainer[binder.Name];

                return true;
            }

            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (_cfContainer.TypeDictionary.ContainsKey(binder.Name))
            {
                _cfContainer[binder.Name] = value;
                return true;
            }

            return false;
        }
    }
}
