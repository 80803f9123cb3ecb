using System.Runtime.InteropServices;

namespace chameleon
{
    /// <summary>
    /// The native string record: 44 bytes of characters, NUL-terminated.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 44)]
    internal unsafe struct @string
    {
        public fixed sbyte Chars[44];
    }

    /// <summary>
    /// The native date record: the seconds since 1970-01-01 00:00 UTC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct date
    {
        public int UnixSeconds;
    }
}

/// <summary>
/// The native QR address record: eight string records, one after the other.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct QrAddressDetails
{
    public chameleon.@string Name;
    public chameleon.@string Street;
    public chameleon.@string AddressLine1;
    public chameleon.@string AddressLine2;
    public chameleon.@string HouseNo;
    public chameleon.@string PostalCode;
    public chameleon.@string Town;
    public chameleon.@string CountryCode;
}
