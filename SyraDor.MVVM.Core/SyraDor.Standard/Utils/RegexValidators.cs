/*
 * Checks a Brazilian CPF. It strips non-digits, rejects anything other than 11 digits or 11
 * identical digits, then recomputes both check digits.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace SyraDor.Standard.Utils
{
    public static class RegexValidators
    {
        public static bool ValidateCPF(string cpf)
        {
            var digits = Regex.Replace(cpf ?? string.Empty, "\\D", "");

            if (digits.Length != 11 || digits.Distinct().Count() == 1)
                return false;

            return digits[9] - '0' == CheckDigit(digits, 9) && digits[10] - '0' == CheckDigit(digits, 10);
        }

        private static int CheckDigit(string digits, int length)
        {
            var sum = 0;
            // Weights run from length + 1 down to 2, so 10..2 for the first check digit. A
            // remainder of 0 or 1 gives 0.
            for (int i = 0; i < length; i++)
                sum += (digits[i] - '0') * (length + 1 - i);

            var rest = sum % 11;
            return rest < 2 ? 0 : 11 - rest;
        }
    }
}
