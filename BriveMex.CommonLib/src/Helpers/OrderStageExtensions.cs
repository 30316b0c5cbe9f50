/*
 * Converts OrderStage values to and from localized display text. AsString looks up a translation
 * in the current language dictionary and passes a built-in default text as the fallback.
 * FromString and ToList both go through AsString, so their results follow whichever language is
 * active when they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.DataModel.Models;
using Tomers.WPF.Localization;

namespace BriveMex.CommonLib.Helpers
{
    public static class OrderStageExtensions
    {
        public static string AsString(this OrderStage type)
        {
            switch (type)
            {
                case OrderStage.PreOffer: 
                    return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.PreOffer", "Text", "Ennakkotarjous");
                case OrderStage.Offer: 
                    return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Offer", "Text", "Tarjous");
                case OrderStage.Order: 
                    return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Order", "Text", "Tilaus");
                default:
                    // Any value without a case lands here, including an integer cast to
                    // OrderStage, and FromString throws this too if it meets such a value before a
                    // match.
                    throw new ArgumentOutOfRangeException("Order state");
            }
        }

        /// <summary>
        /// This is a reverse lookup that translates each enum value in turn and compares it exactly
        /// with the input. A caption from another language, or a null input, finds no match and
        /// raises ArgumentException.
        /// </summary>
        public static OrderStage FromString(this string type)
        {
            foreach (OrderStage value in Enum.GetValues(typeof(OrderStage)))
            {
                if (AsString(value) == type)
                {
                    return value;
                }
            }

            throw new ArgumentException($"{type} does not match any OrderStage");
        }

        /// <summary>
        /// One entry per stage (the enum's alias names share their stage's value), ordered by
        /// underlying enum value. A stage added to the enum without a case in AsString makes this
        /// throw.
        /// </summary>
        public static List<string> ToList()
        {
            var list = new List<string>();
            foreach (OrderStage value in Enum.GetValues(typeof(OrderStage)).Cast<OrderStage>().Distinct())
            {
                list.Add(AsString(value));
            }

            return list;
        }
    }
}
