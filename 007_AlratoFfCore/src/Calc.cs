using System;
using System.Linq;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core
{
    /// <summary>
    /// provides general calculation methods
    /// </summary>
    public static class Calc
    {
        /// <summary>
        /// rounds a decimal value to 2 decimals
        /// </summary>
        public static decimal RoundMoney(decimal amount)
        {
            // Delegates with RoundingMode.None, which the switch handles in its default branch: 2
            // decimals, midpoint away from zero. E.g. 2.345 → 2.35, -2.345 → -2.35.
            return RoundMoney(amount, RoundingMode.None);
        }

        /// <summary>
        /// calculates a rounding amount from value and the specified mode
        /// </summary>
        public static decimal GetRoundingAmount(decimal amount, RoundingMode mode)
        {
            // Positive when rounding went up, negative when it went down. E.g. 11.60 with Full
            // gives 12.00 - 11.60 = 0.40; with FloorFull it gives -0.60.
            return RoundMoney(amount, mode) - amount;
        }

        /// <summary>
        /// rounds a decimal value to 2 decimals or in full
        /// </summary>
        /// <param name="amount">original amount value</param>
        /// <param name="mode">rounding mode which will be used to calculate rounded amount</param>
        public static decimal RoundMoney(decimal amount, RoundingMode mode)
        {
            switch (mode)
            {
                // norml rounding to full currency units
                case RoundingMode.Full:
                    return Math.Round(amount, 0, MidpointRounding.AwayFromZero);
                // truncation to full currency units. E.g.: 12.80 → 12.00, -12.80 → -12.00
                case RoundingMode.FloorFull:
                    return Math.Truncate(amount);
                // ceiling to full currency units. E.g.: 11.60 → 12.00, -11.80 → -11.00
                case RoundingMode.CeilingFull:
                    return Math.Ceiling(amount);
                // normal rounding to half currency units. E.g.: 11.75 → 12.00
                case RoundingMode.Half:
                    // Doubling, rounding to whole units and halving snaps to 0.50 steps. E.g.
                    // 11.75 * 2 = 23.5 → 24 → 12.00; 11.74 * 2 = 23.48 → 23 → 11.50.
                    return Math.Round(amount * 2, 0, MidpointRounding.AwayFromZero) / 2;
                // truncation to half currency units. E.g.: 11.75 → 11.50
                case RoundingMode.FloorHalf:
                    // Truncation moves toward zero, so negative amounts go up: -11.75 * 2 = -23.5
                    // → -23 → -11.50.
                    return Math.Truncate(amount * 2) / 2;
                // ceiling to half currency units. E.g.: 11.10 → 11.50, -11.60 → -11.50
                case RoundingMode.CeilingHalf:
                    return Math.Ceiling(amount * 2) / 2;
                // if mode equals RoundingMode.None or is inavlid: fall to standard rounding
                default:
                    return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// returns the decimal part of the specified decimal value
        /// </summary>
        public static decimal GetDecimalPart(decimal value)
        {
            // Keeps the sign of the input, so the fraction is never larger than 1 in magnitude.
            // E.g. 3.75 → 0.75, -3.75 → -0.75.
            return value >= 0 ? value - Math.Floor(value) : value - Math.Ceiling(value);
        }

        /// <summary>
        /// returns the number of digits after the decimal separator
        /// </summary>
        public static int GetDecimals(decimal value)
        {
            // Only the fractional part is counted, so integer digits never change the result. E.g.
            // 123.450 → 0.450 → "0.45" → 2; 5 → 0 → "0" → 0.
            value = Math.Abs(GetDecimalPart(value));
            // value here is always below 1, so the first format is the one used and the leading
            // "0" accounts for the subtracted character; at most 16 digits are counted because of
            // the number of '#' characters.
            return value.ToString(
                value - Math.Truncate(value) == 0 ? "0.################" : ".################").Length - 1;
        }

        /// <summary>
        /// converts the specified decimal amount to the request amount component
        /// </summary>
        public static decimal? DoVatConversion(decimal? value, bool isGross, VatComponent conversionMode, VatCode vatCode,
            VatMode vatMode)
        {
            if (value == null)
                return null;
            // Without VAT, net and gross are the same amount, so only the VAT component changes
            // (to 0).
            if (vatMode == VatMode.NoVat)
                return conversionMode == VatComponent.Vat ? 0 : value;
            // Returns the input unchanged when it is already in the requested component; vatCode
            // is not touched on these paths.
            if (isGross && conversionMode == VatComponent.Gross)
                return value;
            if (!isGross && conversionMode == VatComponent.Net)
                return value;
            if (conversionMode == VatComponent.Vat)
                return isGross ? vatCode.GrossToVat(value.Value) : vatCode.NetToVat(value.Value);
            return isGross ? vatCode.GrossToNet(value.Value) : vatCode.NetToGross(value.Value);
        }
    }
}
