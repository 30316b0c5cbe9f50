/*
 * Covers custom fields. They are defined with CustomField.GetExistingOrNew, and their values are
 * stored, read, converted and deleted through CustomFieldContainer, the dynamic CF view and the
 * entity's CustomFieldContainer property. Most tests define a field with a fresh key for one
 * entity type and save an entity in one context. They then write through SetAndSave in a second
 * context and read through Read or CountValues in a third, so each check sees what the database
 * holds. The helpers create each container inside a using block and finish with it before that
 * context is disposed.
 */
using System;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class CustomFieldTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// Without a key the field gets a unique Cf key; key lets a test fix the name. defaultValue
        /// is passed as text.
        /// </summary>
        private static CustomField CreateField(Type tableType, Type valueType, string defaultValue = null, string key = null)
        {
            using (var context = Factory.GetContext())
            {
                return CustomField.GetExistingOrNew(context, key ?? $"Cf{TestData.Next()}", "Field", null, tableType, valueType, false, defaultValue);
            }
        }

        /// <summary>
        /// Adds and saves entity in its own context, so the returned object carries its new Id
        /// after that context is gone.
        /// </summary>
        private static T Save<T>(T entity) where T : Common.DataModel.Models.EntityBase
        {
            using (var context = Factory.GetContext())
            {
                context.Add(entity);
                context.SaveChanges();
            }
            return entity;
        }

        private static int CountValues(int fieldId, int referenceId)
        {
            using (var context = Factory.GetContext())
            {
                return context.GetQuery<CustomFieldValue>().Count(x => x.CustomFieldId == fieldId && x.ReferenceId == referenceId);
            }
        }

        private static void SetAndSave(int customerId, string key, object value)
        {
            using (var context = Factory.GetContext())
            {
                var customer = context.GetQuery<Customer>().Single(x => x.Id == customerId);
                // SetValue takes the value first and the key second. The container's SaveChanges
                // is called with context to store the change.
                var container = customer.GetCustomFields(context);
                container.SetValue(value, key);
                container.SaveChanges(context);
            }
        }

        /// <summary>
        /// The container is handed to read while its context is still open.
        /// </summary>
        private static void Read(int customerId, Action<CustomFieldContainer> read)
        {
            using (var context = Factory.GetContext())
            {
                read(context.GetQuery<Customer>().Single(x => x.Id == customerId).GetCustomFields(context));
            }
        }

        [TestMethod]
        public void GetExistingOrNewCreatesOnceWithTheNextOrder()
        {
            var key = $"Cf{TestData.Next()}";
            using (var context = Factory.GetContext())
            {
                // The trailing argument sets this field's Order explicitly; the field created next
                // is expected to get that Order plus one.
                var explicitOrder = CustomField.GetExistingOrNew(context, $"Cf{TestData.Next()}", "First", null, typeof(Customer), typeof(int), false, null, 1_000_000 + TestData.Next());
                var created = CustomField.GetExistingOrNew(context, key, "Text", "Loc.Uid", typeof(Customer), typeof(int), true, "3");
                Assert.AreEqual(explicitOrder.Order + 1, created.Order);
                Assert.AreEqual("Customer", created.TableTypeText);
                // TableTypeText holds the entity type's name, and ValueType holds the CLR type
                // passed in.
                Assert.AreEqual(typeof(int), created.ValueType);
            }
            using (var context = Factory.GetContext())
            {
                // The key already exists, so the stored field comes back unchanged: its Text is
                // still Text, and no second row appears.
                var existing = CustomField.GetExistingOrNew(context, key, "Other", null, typeof(Customer), typeof(string), false, null);
                Assert.AreEqual("Text", existing.Text);
                Assert.AreEqual(1, context.GetQuery<CustomField>().Count(x => x.Key == key));
            }
        }

        [TestMethod]
        public void ContainerStoresAndReadsTypedValue()
        {
            var field = CreateField(typeof(Customer), typeof(int));
            var customer = Save(new Customer { Name = TestData.Name("Customer") });
            SetAndSave(customer.Id, field.Key, 42);

            Read(customer.Id, container =>
            {
                Assert.AreEqual(42, container.GetValue<int>(field.Key));
                Assert.AreEqual("42", container.GetValueAsString(field.Key));
            });
        }

        [TestMethod]
        public void SetValueNullRemovesTheStoredValue()
        {
            var field = CreateField(typeof(Customer), typeof(int));
            var customer = Save(new Customer { Name = TestData.Name("Customer") });
            SetAndSave(customer.Id, field.Key, 42);
            Assert.AreEqual(1, CountValues(field.Id, customer.Id));

            // Setting null deletes the value row rather than storing an empty one.
            SetAndSave(customer.Id, field.Key, null);
            Assert.AreEqual(0, CountValues(field.Id, customer.Id));
            Read(customer.Id, container => Assert.IsNull(container.GetValue(field.Key)));
        }

        [TestMethod]
        public void SetValueNullOnFieldWithoutValueStoresNothing()
        {
            var field = CreateField(typeof(Customer), typeof(int));
            int customerId;
            using (var context = Factory.GetContext())
            {
                var customer = new Customer { Name = TestData.Name("Customer") };
                context.Add(customer);
                context.SaveChanges();
                customerId = customer.Id;
                // The container is built directly on the tracked customer, and the change is saved
                // with the context's own SaveChanges.
                new CustomFieldContainer(customer, context, false).SetValue(null, field.Key);
                context.SaveChanges();
            }
            Assert.AreEqual(0, CountValues(field.Id, customerId));
        }

        [TestMethod]
        public void DefaultValueIsStoredOnFirstRead()
        {
            var field = CreateField(typeof(Tag), typeof(int), "7");
            var tag = Save(new Tag { Text = TestData.Name("tag") });
            using (var context = Factory.GetContext())
            {
                context.Attach(tag);
                var container = new CustomFieldContainer(tag, context, false);
                // No value row exists yet, so the read returns the field's default of 7.
                Assert.AreEqual(7, container.GetValue<int>(field.Key));
            }
            // The block never calls SaveChanges, yet a row exists afterwards, so the read stored
            // the default itself.
            Assert.AreEqual(1, CountValues(field.Id, tag.Id));
        }

        [TestMethod]
        public void TextThatDoesNotConvertIsInvalid()
        {
            var field = CreateField(typeof(Customer), typeof(int));
            var customer = Save(new Customer { Name = TestData.Name("Customer") });
            // Text that is not an int is still accepted and stored.
            SetAndSave(customer.Id, field.Key, "abc");

            Read(customer.Id, container =>
            {
                // ValueDictionary is keyed by field key and holds the CustomFieldValue rows.
                // IsValid answers without throwing, while ValidateValue throws FormatException.
                Assert.IsFalse(container.IsValid(container.ValueDictionary[field.Key]));
                Assert.ThrowsExactly<FormatException>(() => container.ValidateValue(container.ValueDictionary[field.Key]));
                // A safe read gives the type's default instead.
                Assert.AreEqual(0, container.GetValue<int>(field.Key));
                // A value row with the text 12 converts, so it is valid.
                Assert.IsTrue(container.IsValid(new CustomFieldValue(field.Id, customer.Id, "12")));
            });
        }

        [TestMethod]
        public void EnumFieldReadsTheChosenEntry()
        {
            // typeof(Enum) makes a field whose choices are CustomFieldEnumValue rows linked by
            // CustomFieldId.
            var field = CreateField(typeof(FusionCatalogue), typeof(Enum));
            var oak = Save(new CustomFieldEnumValue { CustomFieldId = field.Id, Text = "Oak", Value = "oak" });
            Save(new CustomFieldEnumValue { CustomFieldId = field.Id, Text = "Ash", Value = "ash" });
            var catalogue = Save(new FusionCatalogue { Id = TestData.Next(), Name = TestData.Name("Catalogue") });
            using (var context = Factory.GetContext())
            {
                var container = context.GetQuery<FusionCatalogue>().Single(x => x.Id == catalogue.Id).GetCustomFields(context);
                // An enum field is set with the chosen entry's Id.
                container.SetValue(oak.Id, field.Key);
                container.SaveChanges(context);
            }
            using (var context = Factory.GetContext())
            {
                var container = context.GetQuery<FusionCatalogue>().Single(x => x.Id == catalogue.Id).GetCustomFields(context);
                // GetValue returns the entry itself, while GetValue<string> gives its Value, oak,
                // not its Text, Oak.
                Assert.AreEqual(oak.Id, ((CustomFieldEnumValue)container.GetValue(field.Key)).Id);
                Assert.AreEqual("oak", container.GetValue<string>(field.Key));
            }
        }

        [TestMethod]
        public void DynamicContainerReadsAndWritesFieldsByName()
        {
            // The key is fixed because the dynamic member name below must match it;
            // GetExistingOrNew reuses the field if it already exists.
            CreateField(typeof(ProjectState), typeof(string), key: "DynamicColour");
            int stateId;
            using (var context = Factory.GetContext())
            {
                var state = new ProjectState { Name = TestData.Name("State") };
                context.Add(state);
                context.SaveChanges();
                stateId = state.Id;
                dynamic cf = state.CF;
                // Assigning a dynamic member sets the field of that name, and the context's
                // SaveChanges stores it.
                cf.DynamicColour = "red";
                context.SaveChanges();
            }
            using (var context = Factory.GetContext())
            {
                dynamic cf = context.GetQuery<ProjectState>().Single(x => x.Id == stateId).CF;
                Assert.AreEqual("red", (string)cf.DynamicColour);
                // A name with no field fails at run time with RuntimeBinderException.
                Assert.ThrowsExactly<RuntimeBinderException>(() => (object)cf.NoSuchField);
            }
        }

        [TestMethod]
        public void ContainerOfEntityTouchedBeforeTrackingWorksOnceTracked()
        {
            var customer = new Customer { Name = TestData.Name("Customer") };
            // Untracked: no context to read the field definitions from.
            Assert.Throws<Exception>(() => customer.CustomFieldContainer);
            using (var context = Factory.GetContext())
            {
                context.Add(customer);
                context.SaveChanges();
                // After Add and SaveChanges, the same instance's container works and carries the
                // new Id.
                Assert.AreEqual(customer.Id, customer.CustomFieldContainer.EntityId);
            }
        }
    }
}
