/*
 * Formats a phone number stored as a long into a masked string, and turns edited text back into a
 * long by keeping only its digits.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LanraTec.Core.Converters
{
    public class PhoneToLongConverter : MvxValueConverter<long, string>
    {
        protected override string Convert(long value, Type targetType, object parameter, CultureInfo culture)
        {
            var numbers = value.ToString();
            // Numbers with fewer than three digits are shown unmasked, except zero, which shows as
            // empty so an unset number leaves the field blank.
            if (numbers.Length < 3)
            {
                if (numbers == "0")
                {
                    return string.Empty;
                }
                else
                {
                    return numbers;
                }
            }

            // Three to seven digits become the first two in parentheses followed by the rest, for
            // example 1234567 gives "(12) 34567".
            if (numbers.Length <= 7)
            {
                var primeirosDoisNumerosTelefone = numbers.Substring(0, 2);
                var restante = numbers.Substring(2, numbers.Length - 2);

                return $"({primeirosDoisNumerosTelefone}) {restante}";
            }
            else
            {
                // Eight or more digits are split 2, 5 and the rest, for example 11987654321 gives
                // "(11) 98765-4321".
                var primeirosDoisNumerosTelefone = numbers.Substring(0, 2);
                var proximosCincoNumeros = numbers.Substring(2, 5);
                var restante = numbers.Substring(7, numbers.Length - 7);

                return $"({primeirosDoisNumerosTelefone}) {proximosCincoNumeros}-{restante}";
            }
        }
        protected override long ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            long result;
            // Stripping every non-digit lets masked input parse back; if no digits remain or the
            // value exceeds the range of long, TryParse fails and result stays 0.
            long.TryParse(Regex.Replace(value, @"\D", ""), out result);
            return result;
        }
    }
}
