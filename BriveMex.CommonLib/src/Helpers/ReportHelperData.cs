/*
 * Holds the state ReportHelper works from: the user, the data context, the selected entity ids and
 * four id-keyed caches of PriceRowProvider. Its members are internal, so only code in this
 * assembly reads them. Disposing it disposes and removes every cached provider, which leaves the
 * caches empty so that later GetPricing calls build new providers.
 */
using System;
using System.Collections.Generic;
using Common.DataModel.Interfaces;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using System.Linq;

namespace BriveMex.CommonLib.Helpers
{
    public class ReportHelperData : IDisposable
    {
        internal User CurrentUser { get; }

        internal IDataContext Context { get; }

        internal int ProjectId { get; }

        internal int OrderId { get; }

        internal int DesignId { get; }

        internal int DeliveryBatchId { get; }

        /// <summary>
        /// Each cache is filled by ReportHelper.GetPricing and holds its providers until Dispose.
        /// </summary>
        internal Dictionary<int, PriceRowProvider> OrderPricingCache { get; } = new Dictionary<int, PriceRowProvider>();

        internal Dictionary<int, PriceRowProvider> DeliveryBatchPricingCache { get; } = new Dictionary<int, PriceRowProvider>();

        internal Dictionary<int, PriceRowProvider> ApartmentDesignPricingCache { get; } = new Dictionary<int, PriceRowProvider>();

        internal Dictionary<int, PriceRowProvider> DesignPricingCache { get; } = new Dictionary<int, PriceRowProvider>();

        public ReportHelperData(User currentUser, IDataContext context, 
            int projectId, int orderId, int designId, int deliveryBatchId)
        {
            CurrentUser = currentUser;
            Context = context;
            ProjectId = projectId;
            OrderId = orderId;
            DesignId = designId;
            DeliveryBatchId = deliveryBatchId;
        }


        /// <summary>
        /// Only the cached providers are disposed here; the user and the data context are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            // The loop walks a copied key array because removing entries while enumerating Keys
            // itself would throw InvalidOperationException.
            foreach (var orderPrice in OrderPricingCache.Keys.ToArray())
            {
                OrderPricingCache[orderPrice].Dispose();
                OrderPricingCache.Remove(orderPrice);
            }

            foreach (var deliveryBatchPrice in DeliveryBatchPricingCache.Keys.ToArray())
            {
                DeliveryBatchPricingCache[deliveryBatchPrice].Dispose();
                DeliveryBatchPricingCache.Remove(deliveryBatchPrice);
            }

            foreach (var apartmentDesignPrice in ApartmentDesignPricingCache.Keys.ToArray())
            {
                ApartmentDesignPricingCache[apartmentDesignPrice].Dispose();
                ApartmentDesignPricingCache.Remove(apartmentDesignPrice);
            }

            foreach (var designPrice in DesignPricingCache.Keys.ToArray())
            {
                DesignPricingCache[designPrice].Dispose();
                DesignPricingCache.Remove(designPrice);
            }
        }
    }
}
