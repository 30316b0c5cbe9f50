using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Settings view with one row per pricing column type. Rows for types that are missing from the
    /// database are created here on refresh.
    /// </summary>
    public class PricingColumnManagerViewModel : ObjectManagerViewModel<PricingColumnViewModel, IViewModelBaseExtension>, ISettingsView
    {
        public string Group { get; } = GetTranslation.Pricing;
        public Uri Image { get; } = Icons.PriceSmall;

        public PricingColumnManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            Text = GetTranslation.PricingColumns;
        }

        /// <summary>
        /// All the work runs synchronously inside one context, and an already completed task is
        /// returned.
        /// </summary>
        protected override Task OnRefresh(bool minorRefresh)
        {
            using (var context = CommonServices.DataContextFactory.GetContext())
            {
                var all = context.GetQuery<PricingColumn>().ToList();

                // In Entity Framework Core, there's no default way to represent enum entities by default as they do with Dynamics365 or Oracle.
                // So we need to manually check if there are missing rows in the database i.e. all the enum entities aren't populated in the database.
                var missingValues = PricingColumnTypeExtensions.Values.Except(all.Select(x => x.Type));
                // Each missing type is added and saved on its own. A row saved before a later
                // failure therefore stays in the database.
                foreach (var missingValue in missingValues)
                {
                    PricingColumn newColumn = null; // Because it's modified in the lambda, we have to captured it to keep the reference.
                    CodeHelper.RepeatOnFailure(new Action(() =>
                    {
                        newColumn = new PricingColumn()
                        {
                            Type = missingValue,
                            Text = missingValue.AsString(),
                        };
                        context.Add(newColumn);
                        context.SaveChanges();
                    }));
                    all.Add(newColumn); // We add the new value to all, so that it is not populated in the database again the next time this function is called.
                }

                // Items is replaced rather than updated, so every refresh builds new view models
                // from the entities loaded above.
                Items = new ObservableCollectionEx<PricingColumnViewModel>(all.Select(x => new PricingColumnViewModel(this, CommonServices, x)));
            }

            return Task.CompletedTask;
        }
    }
}
