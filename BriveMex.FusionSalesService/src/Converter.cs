/*
 * Builds a TransactionCom object graph from a delivery batch and its project, customer, user,
 * supplier and apartment designs. ToTransactionCom is the entry point: it fills the header, merges
 * custom field values, collects batch-level extra prices, picks the consignee address, and then
 * groups the apartment designs into rooms. Each room comes from ToRoomCom, which creates its own
 * PriceRowProvider and passes it to ToUnitCom, which recurses into child units. The smaller
 * extension methods map addresses, users, dealers, selection types, colors and coordinates.
 * ToTransactionCom writes ProductionOrder onto the passed ApartmentDesign objects before building
 * rooms, because ToRoomCom copies that value.
 */
using Common.DataModel.Interfaces;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Helpers;
using ZALRIRO.Common.Utils.Extensions;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.FusionSalesService.CustomFields;
using BriveMex.FusionSalesService.FusionSalesService;

namespace BriveMex.FusionSalesService
{
    public static class Converter
    {
        public static TransactionCom ToTransactionCom(this DeliveryBatch deliveryBatch, Project project, List<ApartmentDesign> apartments, Customer customer, User user, int[] uniqueCatalogueIds, Supplier supplier, bool isPreOrder, IDataContext context)
        {
            // TryGet can return null. In that case the number is the decimal text of the project
            // number followed by the batch Id, parsed as a long. For example, project 12 and batch
            // 345 give 12345.
            var getTransactionNumber = Services.TryGet<GlobalServiceTypes.GetTransactionNumberCallback>();

            // The offer expires one month after now. The type is chosen by isPreOrder. Guid comes
            // from the last sent-batch record for this supplier, or is Guid.Empty if none matches.
            var transactionCom = new TransactionCom
            {
                Username = user.Username,
                Number = getTransactionNumber?.Invoke(deliveryBatch, context) ?? long.Parse($"{project.Number}{deliveryBatch.Id}"),
                Title = $"{project.Name} {deliveryBatch.DateTimeFrom:d}",
                DepositDate = DateTime.Now,
                OfferExpirationDate = DateTime.Now.AddMonths(1),
                DeliveryDate = deliveryBatch.DateTimeFrom,
                DeliveryDateEnd = deliveryBatch.DateTimeTo,
                Comment = deliveryBatch.Comment,
                VatPercentage = PriceRowProvider.VatPercent,
                Project = project.ToProjectCom(context),
                Type = isPreOrder ? TransactionCom.TransactionType.TransferAgreement : TransactionCom.TransactionType.FinalOffer,
                Guid = deliveryBatch.SentDeliveryBatches.LastOrDefault(x => x.SupplierId == supplier.Id)?.FssGuid ?? Guid.Empty
            };

            // The dictionary must exist before the merges below, because GetCustomFieldValues
            // reads and writes it directly.
            transactionCom.CustomFieldValues = new Dictionary<string, string>();

            // Sources are merged in a fixed order: project, delivery batch, customer, then one
            // design. A key that repeats across sources goes through the existing-key branch of
            // GetCustomFieldValues.
            var customFields = project.GetCustomFields(context);
            GetCustomFieldValues(transactionCom, customFields);
            customFields = deliveryBatch.GetCustomFields(context);
            GetCustomFieldValues(transactionCom, customFields);
            customFields = customer.GetCustomFields(context);
            GetCustomFieldValues(transactionCom, customFields);

            // Only the first design returned by this query contributes custom fields, even when
            // the apartments reference several designs.
            var designIds = apartments.Select(x => x.DesignId).Distinct().ToList();
            var spDesigns = context.GetQuery<Design>().Where(x => designIds.Contains(x.Id)).ToList();
            if (spDesigns != null && spDesigns.Count > 0)
            {
                customFields = spDesigns[0].GetCustomFields(context);
                GetCustomFieldValues(transactionCom, customFields);
            }

            // These are batch-level rows. ToRoomCom builds a separate per-design provider for room
            // and unit prices.
            var rows = new PriceRowProvider(new PricingParameters(deliveryBatch, context), context, deliveryBatch.ProjectId).Rows;
            var additionalPricesCom = new List<AdditionalPriceCom>();

            // The last two rows are skipped, and of the rest only PriceRow instances become
            // additional prices. With 5 rows, indices 0 to 2 are checked. With fewer than 3 rows
            // the loop does not run.
            for (var i = 0; i < rows.Count() - 2; i++)
            {
                var row = rows.ElementAt(i);
                if (row is PriceRow pr)
                    additionalPricesCom.Add(new AdditionalPriceCom
                    {
                        Name = row.Header.Value,
                        Value = row.Total.Value.Value
                    });
            }            

            transactionCom.AdditionalPrices = additionalPricesCom.ToArray();

            // This batch custom field switches the consignee between the user's own company (its
            // own storage) and the end customer.
            var deliveryToOwnStorage = deliveryBatch.GetCustomFieldsFss(context).DeliveryToOwnStorage;

            var consignee = deliveryToOwnStorage ? user.Customer : customer;

            // For own-storage delivery the address is the user's company address. Otherwise it is
            // built from the batch's delivery fields.
            AddressCom consigneeAddress;
            if(deliveryToOwnStorage)
            {
                consigneeAddress = user.Customer.Address.ToAddressCom();
            }
            else
            {
                consigneeAddress = new Address()
                {
                    City = deliveryBatch.DeliveryCity,
                    Country = deliveryBatch.DeliveryCountry,
                    Index = deliveryBatch.DeliveryIndex,
                    Street = deliveryBatch.DeliveryStreetAddress
                }.ToAddressCom();
            }

            // ToAddressCom always leaves Name empty, so the consignee name has to be set here.
            consigneeAddress.Name = consignee.Name;

            // The consignee address becomes the customer's delivery address. Home and billing
            // addresses still come from the customer's own Address.
            transactionCom.Customer = customer.ToCustomerCom(consigneeAddress, context);

            transactionCom.Dealer = user.Customer.ToDealerCom(user, context);

            // Production order is the reverse of delivery order. After sorting ascending, element
            // i takes the DeliveryOrder of element n-1-i, so delivery orders 1, 2, 3 give
            // production orders 3, 2, 1. This mutates the shared ApartmentDesign instances that
            // the grouping below reads.
            var orderedApartments = apartments.OrderBy(x => x.DeliveryOrder).ToArray();

            for (int i = 0; i < orderedApartments.Length; i++)
            {
                orderedApartments[i].ProductionOrder = orderedApartments[orderedApartments.Length - 1 - i].DeliveryOrder;
            }

            var roomCom = new List<RoomCom>();
            // Rows with the same apartment, design and delivery order collapse into one room, and
            // the group size becomes the room quantity.
            foreach (var group in apartments.GroupBy(x => $"{x.ApartmentId} {x.DesignId} {x.DeliveryOrder}"))
            {
                // The first member stands for the whole group when the room is built.
                var apDesign = group.First();
                // Only root units are taken here. Child units reach the output through SubUnits in
                // ToUnitCom.
                var rootUnits = apDesign.Design.Units.Where(x => !x.ParentId.HasValue);

                // An empty id array means no catalogue filter, so every root unit is kept.
                if (uniqueCatalogueIds.Length > 0)
                {
                    rootUnits = rootUnits.Where(x => uniqueCatalogueIds.Contains(x.Style.FusionCatalogue.UniqueCatalogueId));
                }

                var spUnits = rootUnits.ToList();
                // A group with no remaining units produces no room.
                if (spUnits.Count > 0)
                {
                    var apartmentRoomCom = apDesign.ToRoomCom((short)group.Count(), spUnits, context);
                    // Every room starts as non-main. Only the first room in the final array is
                    // marked main below.
                    apartmentRoomCom.IsMain = false;
                    roomCom.Add(apartmentRoomCom);
                }
            }

            transactionCom.Rooms = roomCom.ToArray();

            if (transactionCom.Rooms.Length > 0)
            {
                transactionCom.Rooms[0].IsMain = true;
            }

            return transactionCom;
        }

        /// <summary>
        /// Copies each value in the container into the transaction's CustomFieldValues. An enum
        /// field stores its resolved enum Value instead of the raw value.
        /// </summary>
        private static void GetCustomFieldValues(TransactionCom transactionCom, CustomFieldContainer container)
        {
            // ToList iterates over a snapshot of the container's dictionary.
            foreach (var sp in container.ValueDictionary.ToList())
            {
                var enumValue = container.GetEnumValue(true, sp.Key);

                if (enumValue == null)
                {
                    // New keys are added with Add. Existing keys go to ReflectionHelper.SetValue,
                    // because Dictionary.Add throws on a duplicate key.
                    if (!transactionCom.CustomFieldValues.ContainsKey(sp.Key))
                    {
                        // A null raw value is stored as a null string.
                        transactionCom.CustomFieldValues.Add(sp.Key, sp.Value?.Value);
                    }
                    else
                    {
                        ReflectionHelper.SetValue(transactionCom.CustomFieldValues, sp.Key, sp.Value?.Value);
                    }
                }
                else
                {
                    if (!transactionCom.CustomFieldValues.ContainsKey(sp.Key))
                    {
                        transactionCom.CustomFieldValues.Add(sp.Key, enumValue.Value);
                    }
                    else
                    {
                        ReflectionHelper.SetValue(transactionCom.CustomFieldValues, sp.Key, enumValue.Value);
                    }                        
                }                    
            }
        }

        public static ProjectCom ToProjectCom(this Project project, IDataContext dataContext)
        {
            // An optional callback may supply the project number. Without one, the project's own
            // Number is cast to int.
            var getProjectNumber = Services.TryGet<GlobalServiceTypes.GetProjectNumberCallback>();

            return new ProjectCom
            {
                Name = project.Name,
                Number = getProjectNumber?.Invoke(project, dataContext) ?? (int)project.Number,
            };
        }

        public static CustomerCom ToCustomerCom(this Customer customer, AddressCom deliveryAddress, IDataContext dataContext)
        {
            // The customer's ReferenceId is used both as the numeric Number and, as text, as the
            // Reference.
            var number = customer.GetCustomFieldsFss(dataContext).ReferenceId;

            // Personal contact fields are sent as empty strings. Only company name, business id
            // and the reference carry data.
            var customerCom = new CustomerCom
            {
                Reference = number.ToString(),
                FirstName = string.Empty,
                LastName = string.Empty,
                FirstName2 = string.Empty,
                LastName2 = string.Empty,
                IsPrivate = false,
                CompanyName = customer.Name,
                BusinessId = customer.CompanyId ?? "",
                PhoneMobile = string.Empty,
                PhoneWork = string.Empty,
                Phone = string.Empty,
                Fax = string.Empty,
                Email = string.Empty,
                Number = number
            };

            customerCom.DeliveryAddress = deliveryAddress;

            // Home and billing address share one AddressCom instance, so changing one changes the
            // other.
            var ad = customer.Address.ToAddressCom();
            customerCom.HomeAddress = ad;
            customerCom.BillingAddress = ad;

            return customerCom;
        }

        public static DealerCom ToDealerCom(this Customer customer, User user, IDataContext context)
        {
            // The dealer number is the same FSS ReferenceId lookup as the customer number, applied
            // to the dealer's company.
            var number = customer.GetCustomFieldsFss(context).ReferenceId;

            return new DealerCom
            {
                Number = number.ToString(),
                Address = customer.Address.ToAddressCom(),
                Email = string.Empty,
                Name = customer.Name,
                Phone = string.Empty,
                Fax = string.Empty,
                SellerName = user.Username,
                User = user.ToUserCom()
            };
        }

        public static AddressCom ToAddressCom(this Address address)
        {
            // Null address parts become empty strings. Name is left empty for the caller to fill.
            return new AddressCom
            {
                Name = string.Empty,
                Street = address.Street ?? "",
                Index = address.Index ?? "",
                City = address.City ?? "",
                Country = address.Country ?? ""
            };
        }

        public static UserCom ToUserCom(this User user)
        {
            return new UserCom
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Phone = user.Phone
            };
        }

        public static RoomCom ToRoomCom(this ApartmentDesign apartmentDesign, short quantity, ICollection<Unit> spUnits, IDataContext dataContext)
        {
            // The room name combines floor, stair, identifier and design name. For example, floor
            // 3, stair A, identifier 12 and design Kitchen give "3_A12: Kitchen".
            var apartment = apartmentDesign.Apartment;

            var roomCom = new RoomCom
            {
                IsMain = false,
                Name = $"{apartment.Floor}_{apartment.Stair}{apartment.Identifier}: {apartmentDesign.Design.Name}",
                GeneralTexts = new GeneralTextCom[0],
                Comment = apartmentDesign.Design.Comment,
                Quantity = quantity,
                House = apartmentDesign.Apartment.House.Name,
                Floor = apartmentDesign.Apartment.Floor.ToString(),
                Stair = apartmentDesign.Apartment.Stair,
                Apartment = apartmentDesign.Apartment.Identifier,
                ProductionOrder = apartmentDesign.ProductionOrder
            };

            // Prices the single apartment design with factory price and profit hidden. The
            // second-to-last row holds the room totals, which is one of the two rows the batch
            // loop in ToTransactionCom skips.
            var priceRowProvider = new PriceRowProvider(new PricingParameters(apartmentDesign, dataContext), dataContext, apartmentDesign.Design.Order.ProjectId, true, PricingModeFlags.HideFactoryPrice | PricingModeFlags.HideProfit);
            var row = priceRowProvider.Rows.ElementAt(priceRowProvider.Rows.Count() - 2);
            roomCom.CustomerPrice = row.DisplayTotal.Value.Value;
            roomCom.SellerProfit = row.ProfitMoney.Value.Value;

            // Defaults come from the distinct styles of every unit in the design, not only the
            // filtered root units passed in.
            roomCom.DltTypeDefaults = apartmentDesign.Design.Units
                .Select(x => x.Style)
                .Distinct()
                .SelectMany(x => x.SelectedSelectionValues)
                .Select(x => x.Value.SelectionType.ToDltTypeCom(x))
                .ToArray();

            var units = new List<UnitCom>();
            // Each unit is priced against the same provider, so unit prices match this room's
            // totals.
            foreach (var unit in spUnits)
            {
                var unitCom = unit.ToUnitCom(priceRowProvider);
                units.Add(unitCom);                
            }

            roomCom.Units = units.ToArray();

            return roomCom;
        }

        public static UnitCom ToUnitCom(this Unit unit, PriceRowProvider priceRowProvider)
        {
            // Catalogue data comes from the unit type, while the filter in ToTransactionCom checks
            // the style's catalogue.
            var spCatalogue = unit.UnitType.FusionCatalogue;

            // Child units are converted recursively with the same provider, so a unit tree of any
            // depth is priced from this one room's rows.
            var unitCom = new UnitCom
            {
                IsRemoved = false,
                Amount = unit.Amount,
                CatalogueId = spCatalogue.UniqueCatalogueId,
                CatalogueVersion = spCatalogue.Version,
                CatalogueName = spCatalogue.Name,
                Code = unit.Name,
                Description = unit.Description,
                CargoUnits = unit.UnitType.CargoUnits,
                Coordinates = unit.Coordinates.ToCoordinatesCom(),
                Dimensions = new DimensionsCom
                {
                    X = unit.Width,
                    Y = unit.Length,
                    Z = unit.Height,
                    IsFixed = !unit.SpecialDimensions
                },
                DltType = unit.UnitType.PricingType.ToDltTypeCom(unit.PricingTypeSelectedValue),
                HandednessStr = unit.Handedness,
                InstallationUnits = unit.UnitType.InstallUnits,
                Name = unit.OrderCode,
                NodeUsageValue = unit.UnitType.GeneralNumber,
                FusionIndexPath = unit.Index,
                AnnotationNumber = unit.AnnotationNumber,
                SubUnits = unit.Children.Select(o => o.ToUnitCom(priceRowProvider)).ToArray()
            };

            unitCom.DltTypeDefaults = unit.Style.SelectedSelectionValues
                .Select(x => x.Value.SelectionType.ToDltTypeCom(x))
                .ToArray();

            // If no sub-row matches the unit, the three price fields keep their default values.
            var pricingGroup = priceRowProvider.GetPricingGroup(unit);
            var row = priceRowProvider.GetPricingRow(pricingGroup).GetCorrectSubRow(unit);
            if (row != null)
            {
                // We need to divide the price by the multiplier because it's the price of the whole unit and not a
                // single unit. The output from priceRowProvider is the mulitplied price.
                var multiplier = row.PriceSource.Multiplier;

                // With a multiplier of 3 and an initial price of 300, the unit gets 100.
                unitCom.FusionPrice = row.InitialPrice.Value.Value / multiplier;
                unitCom.FactoryPrice = row.CostPrice.Value.Value / multiplier;
                unitCom.CustomerPrice = row.DisplayTotal.Value.Value / multiplier;
            }

            return unitCom;
        }

        /// <summary>
        /// A null selection type returns an empty DltTypeCom with default field values.
        /// </summary>
        public static DltTypeCom ToDltTypeCom(this SelectionType selectionType, SelectedSelectionValue selectedSelectionValue)
        {
            var spDlt = new DltTypeCom();

            if (selectionType != null)
            {
                // A missing selected value gives DltEntryId 0 and a null entry name.
                var value = selectedSelectionValue?.Value;
                var spDltCatalogue = selectionType.FusionCatalogue;

                spDlt.Id = selectionType.DltTypeId;
                spDlt.DltEntryId = value?.DltEntryId ?? 0;
                spDlt.Description = selectionType.Name;
                spDlt.DltEntryName = value?.Value;
                spDlt.FusionCatalogueName = spDltCatalogue.Name;
                spDlt.FusionCatalogueId = spDltCatalogue.UniqueCatalogueId;
                spDlt.FusionCatalogueVersion = spDltCatalogue.Version;
                // Colors stays null when no value is selected, rather than becoming an empty
                // array.
                spDlt.Colors = selectedSelectionValue?.SelectedColors.Select(x => x.Color).Select(c => c.ToColorCom()).ToArray();
            }

            return spDlt;
        }

        public static ColorCom ToColorCom(this Color color)
        {
            // Fields are renamed on the way out: Name takes the color's Description, and Type
            // takes its Name.
            return new ColorCom
            {
                Id = color.FusionId,
                Name = color.Description,
                Type = color.Name
            };
        }

        public static CoordinatesCom ToCoordinatesCom(this Coordinates coordinates)
        {
            // Copies the three axes unchanged. ToUnitCom uses this to send a unit's position.
            return new CoordinatesCom
            {
                X = coordinates.X,
                Y = coordinates.Y,
                Z = coordinates.Z
            };
        }
    }
}
