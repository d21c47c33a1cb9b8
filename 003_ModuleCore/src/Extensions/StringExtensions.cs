using System;
using System.Linq;

namespace Module.Core.Extensions
{
    public static class StringExtensions
    {
        private static readonly string[] _monthNames =
        {
            "Januari", "Februari", "Maret", "April", "Mei", "Juni",
            "Juli", "Agustus", "September", "Oktober", "November", "Desember"
        };

        /// <summary>
        /// Shows bill periods given as "yyyyMM" (several separated by commas) with the month name,
        /// e.g. "202001,202002" gives "Januari 2020, Februari 2020". A period in another form is
        /// shown as it is.
        /// </summary>
        public static string ToBillPeriode(this string periode)
        {
            if (string.IsNullOrWhiteSpace(periode))
            {
                return periode;
            }

            var periods = periode.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Select(p =>
                {
                    if (p.Length == 6 && p.All(char.IsDigit))
                    {
                        var month = int.Parse(p.Substring(4, 2));
                        if (month >= 1 && month <= 12)
                        {
                            return $"{_monthNames[month - 1]} {p.Substring(0, 4)}";
                        }
                    }
                    return p;
                });

            return string.Join(", ", periods);
        }

        /// <summary>
        /// Turns an international Indonesian number back into the local form, e.g. "+6281234567"
        /// or "6281234567" gives "081234567". Other numbers are returned as they are.
        /// </summary>
        public static string BackToIdPhoneExtensions(this string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }

            var phone = phoneNumber.Trim();
            if (phone.StartsWith("+62"))
            {
                return "0" + phone.Substring(3);
            }
            if (phone.StartsWith("62"))
            {
                return "0" + phone.Substring(2);
            }
            return phone;
        }
    }
}
