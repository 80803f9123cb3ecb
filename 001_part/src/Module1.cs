/*
 * Reads native address records and dates through three entry points of the "chameleon" library and
 * turns them into managed Creditor and Debtor objects. Each address field is a native string found
 * by byte offset; its characters are read with StringData and copied into a .NET string. Dates go
 * the other way: a caller-supplied native date is first constructed and then set from Unix
 * seconds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Cytarel.Core.Qr.Models.V1.Model;

internal class Module1
{
    /// <summary>
    /// ThisCall passes the first pointer argument as the native object's this pointer, so each call
    /// acts on the given string or date.
    /// </summary>
    [DllImport("chameleon", EntryPoint = "StringData", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StringData(chameleon.@string* text);

    [DllImport("chameleon", EntryPoint = "ConstructDate", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe chameleon.date* ConstructDate(chameleon.date* target);

    [DllImport("chameleon", EntryPoint = "SetUnixTime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool SetUnixTime(chameleon.date* target, int unixSeconds);

    internal static unsafe string ToManagedString(chameleon.@string* from)
    {
        // Line breaks in the native text are widened to CRLF, so "a\nb" becomes "a\r\nb".
        return new string(StringData(from)).Replace("\n", "\r\n");
    }

    internal static unsafe chameleon.date* ToNativeDate(chameleon.date* target, DateTime from)
    {
        // The native date must be constructed before SetUnixTime writes into it; the caller owns
        // the memory behind target.
        ConstructDate(target);
        // SpecifyKind relabels the value as UTC without shifting its clock time, so local and
        // unspecified inputs are read as if already UTC; one day after the Unix epoch gives 86400.
        from = DateTime.SpecifyKind(from, DateTimeKind.Utc);
        DateTimeOffset offset = from;
        SetUnixTime(target, (int)offset.ToUnixTimeSeconds());
        return target;
    }

    internal static unsafe Creditor ToCreditor(QrAddressDetails* address)
    {
        // The address is treated as eight native strings laid end to end, 44 bytes apart, so field
        // n sits at n × 44; Town, the seventh field, is at 6 × 44 = 264.
        byte* fields = (byte*)address;
        Creditor creditor = new Creditor();
        creditor.Name = ToManagedString((chameleon.@string*)fields);
        creditor.Street = ToManagedString((chameleon.@string*)(fields + 44));
        creditor.AddressLine1 = ToManagedString((chameleon.@string*)(fields + 88));
        creditor.AddressLine2 = ToManagedString((chameleon.@string*)(fields + 132));
        creditor.HouseNo = ToManagedString((chameleon.@string*)(fields + 176));
        creditor.PostalCode = ToManagedString((chameleon.@string*)(fields + 220));
        creditor.Town = ToManagedString((chameleon.@string*)(fields + 264));
        creditor.CountryCode = ToManagedString((chameleon.@string*)(fields + 308));
        return creditor;
    }

    internal static unsafe Debtor ToDebtor(QrAddressDetails* address)
    {
        // Uses the same layout and offsets as ToCreditor; a change to one needs the same change in
        // the other.
        byte* fields = (byte*)address;
        Debtor debtor = new Debtor();
        debtor.Name = ToManagedString((chameleon.@string*)fields);
        debtor.Street = ToManagedString((chameleon.@string*)(fields + 44));
        debtor.AddressLine1 = ToManagedString((chameleon.@string*)(fields + 88));
        debtor.AddressLine2 = ToManagedString((chameleon.@string*)(fields + 132));
        debtor.HouseNo = ToManagedString((chameleon.@string*)(fields + 176));
        debtor.PostalCode = ToManagedString((chameleon.@string*)(fields + 220));
        debtor.Town = ToManagedString((chameleon.@string*)(fields + 264));
        debtor.CountryCode = ToManagedString((chameleon.@string*)(fields + 308));
        return debtor;
    }
}
