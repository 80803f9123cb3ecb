/*
 * Describes a party's address on a QR bill as eight settable strings; Creditor and Debtor add no
 * members, so both parties carry exactly these fields.
 */
namespace Cytarel.Core.Qr.Models.V1.Model
{
    /// <summary>
    /// The address of a party on a QR bill.
    /// </summary>
    public abstract class QrAddress
    {
        /// <summary>
        /// Same names and order as the string records of QrAddressDetails.
        /// </summary>
        public string Name { get; set; }
        public string Street { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string HouseNo { get; set; }
        public string PostalCode { get; set; }
        public string Town { get; set; }
        public string CountryCode { get; set; }
    }

    public class Creditor : QrAddress
    {
    }

    public class Debtor : QrAddress
    {
    }
}
