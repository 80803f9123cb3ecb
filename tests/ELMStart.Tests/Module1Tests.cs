/*
 * Fills a native address record, field after field, with UTF-8 bytes starting at Name. It checks
 * that both creditor and debtor conversion read the eight fields back in the order Fields lists
 * them, with each newline becoming CRLF. It also checks that a local date converts to Unix seconds
 * as if its clock time were UTC.
 */
using System;
using System.Linq;
using System.Text;
using Cytarel.Core.Qr.Models.V1.Model;
using Xunit;

namespace ELMStart.Tests
{
    public class Module1Tests
    {
        [Fact]
        public unsafe void NativeRecordsConvertToAddressesAndDates()
        {
            string[] fields = { "Muster AG", "Bahnhofstrasse", "c/o Kasse\nEingang B", "Postfach", "12a", "8001", "Zürich", "CH" };
            var record = new QrAddressDetails();
            // Fields are indexed from the address of Name, so their order in the record must match
            // the fields array.
            chameleon.@string* field = &record.Name;
            for (int i = 0; i < fields.Length; i++)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(fields[i]);
                for (int b = 0; b < bytes.Length; b++)
                {
                    field[i].Chars[b] = (sbyte)bytes[b];
                }
            }

            string[] expected = fields.Select(x => x.Replace("\n", "\r\n")).ToArray();
            Assert.Equal(expected, Fields(Module1.ToCreditor(&record)));
            Assert.Equal(expected, Fields(Module1.ToDebtor(&record)));

            chameleon.date date;
            Module1.ToNativeDate(&date, new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Local));
            // The expected seconds treat the local ten o'clock as UTC, so no time-zone offset is
            // applied.
            Assert.Equal(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), date.UnixSeconds);
        }

        private static string[] Fields(QrAddress a)
        {
            return new[] { a.Name, a.Street, a.AddressLine1, a.AddressLine2, a.HouseNo, a.PostalCode, a.Town, a.CountryCode };
        }
    }
}
