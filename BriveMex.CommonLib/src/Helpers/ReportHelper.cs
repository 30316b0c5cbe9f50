/*
 * Gives report code static access to the current user, the data context and the selected project,
 * order, design and delivery batch, and caches one pricing provider per entity. Initialize must
 * run first, because every member reads the _data it stores and throws NullReferenceException
 * before then. The GetMaterials overloads flatten design styles into Materials so that designs
 * with identical selections can be grouped.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Common.DataModel.Interfaces;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Helpers
{
    public static class ReportHelper
    {
        /// <summary>
        /// This is the one shared state. A later Initialize replaces it, and the earlier object's
        /// providers are disposed only through that object's own Dispose.
        /// </summary>
        private static ReportHelperData _data;

        public static User CurrentUser => _data.CurrentUser;

        public static IDataContext Context => _data.Context;

        public static Project Project
        {
            get
            {
                // An id of 0 or less gives null without a query. Otherwise every read runs a new
                // query, and a missing row also gives null.
                return (_data.ProjectId > 0) ? Context.GetQuery<Project>().FirstOrDefault(x => x.Id == _data.ProjectId) : null;
            }
        }

        public static Order Order
        {
            get
            {
                return (_data.OrderId > 0) ? Context.GetQuery<Order>().FirstOrDefault(x => x.Id == _data.OrderId) : null;
            }
        }

        public static Design Design
        {
            get
            {
                return (_data.DesignId > 0) ? Context.GetQuery<Design>().FirstOrDefault(x => x.Id == _data.DesignId) : null;
            }
        }

        public static DeliveryBatch DeliveryBatch
        {
            get
            {
                return (_data.DeliveryBatchId > 0) ? Context.GetQuery<DeliveryBatch>().FirstOrDefault(x => x.Id == _data.DeliveryBatchId) : null;
            }
        }

        public static ReportHelperData Initialize(User currentUser, IDataContext context,
            int projectId, int orderId, int designId, 
            int deliveryBatchId)
        {
            _data = new ReportHelperData(currentUser, context, projectId,
                orderId, designId, deliveryBatchId);
            return _data;
        }

        public static PriceRowProvider GetPricing(this Order order)
        {
            // Each provider is built once per order id and then reused. Building it reads
            // Project.Id, so ProjectId must point at an existing project, or the null Project
            // throws.
            if (!_data.OrderPricingCache.ContainsKey(order.Id))
            {
                var p = new PriceRowProvider(new PricingParameters(order, Context), Context, Project.Id, true, PricingModeFlags.CalculateEverything);
                _data.OrderPricingCache.Add(order.Id, p);
            }

            return _data.OrderPricingCache[order.Id];
        }

        public static Dictionary<List<Design>, Materials> GetMaterials(this Order order, params int[] dltTypes)
        {
            return order.GetMaterials(null, dltTypes);
        }

        /// <summary>
        /// Designs fall together only when the text of their materials matches, and that text
        /// depends on the order of the values too. Each List key is a new list compared by
        /// reference, so the dictionary is read by enumerating it, and each value is rebuilt from
        /// the group's first design.
        /// </summary>
        public static Dictionary<List<Design>, Materials> GetMaterials(this Order order, int[] fusionCatalogueIds, params int[] dltTypes)
        {
            return order.Designs.GroupBy(x => GetMaterials(x.GetStyles(fusionCatalogueIds), dltTypes).ToString()).ToDictionary(x => x.ToList(), 
                x => GetMaterials(x.First().GetStyles(fusionCatalogueIds), dltTypes));
        }

        public static PriceRowProvider GetPricing(this ApartmentDesign apartmentDesign)
        {
            // The cache is keyed by DesignId, so apartment designs that share a DesignId share one
            // provider.
            var apartmentDesignId = apartmentDesign.DesignId;
            if (!_data.ApartmentDesignPricingCache.ContainsKey(apartmentDesignId))
            {
                var p = new PriceRowProvider(new PricingParameters(apartmentDesign, Context), Context, Project.Id, true, PricingModeFlags.CalculateEverything);
                _data.ApartmentDesignPricingCache.Add(apartmentDesignId, p);
            }

            return _data.ApartmentDesignPricingCache[apartmentDesignId];
        }

        public static PriceRowProvider GetPricing(this Design design)
        {
            if (!_data.DesignPricingCache.ContainsKey(design.Id))
            {
                var p = new PriceRowProvider(new PricingParameters(design, Context), Context, Project.Id, true, PricingModeFlags.CalculateEverything);
                _data.DesignPricingCache.Add(design.Id, p);
            }

            return _data.DesignPricingCache[design.Id];
        }

        public static Materials GetMaterials(this Design design, params int[] dltTypes)
        {
            return design.GetStyles(null).GetMaterials(dltTypes);
        }

        /// <summary>
        /// A null array keeps every style, while an empty one, which a call with no ids passes,
        /// keeps none. The filter uses FusionCatalogue.UniqueCatalogueId, not the FusionCatalogueId
        /// that Materials groups by.
        /// </summary>
        public static IEnumerable<Style> GetStyles(this Design design, params int[] fusionCatalogueIds)
        {
            IEnumerable<Style> styles = design.Styles;

            if (fusionCatalogueIds != null)
            {
                styles = styles.Where(x => fusionCatalogueIds.Contains(x.FusionCatalogue.UniqueCatalogueId));
            }

            return styles;
        }

        public static Materials GetMaterials(this IEnumerable<Style> styles, params int[] dltTypes)
        {
            // An empty dltTypes keeps every selected value; otherwise only listed types stay, so
            // {7} keeps DltTypeId 7 only. A null array throws on Length.
            return new Materials(styles.SelectMany(x => x.SelectedSelectionValues).Where(x => dltTypes.Length == 0 || dltTypes.Contains(x.Value.SelectionType.DltTypeId)).ToList());
        }

        public static PriceRowProvider GetPricing(this DeliveryBatch deliveryBatch)
        {
            if (!_data.DeliveryBatchPricingCache.ContainsKey(deliveryBatch.Id))
            {
                var p = new PriceRowProvider(new PricingParameters(deliveryBatch, Context), Context, Project.Id, true, PricingModeFlags.CalculateEverything);
                _data.DeliveryBatchPricingCache.Add(deliveryBatch.Id, p);
            }

            return _data.DeliveryBatchPricingCache[deliveryBatch.Id];
        }
    }
}
