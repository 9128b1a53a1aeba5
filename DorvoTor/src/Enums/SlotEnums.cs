using System;

namespace DorvoTor.Enums
{
    /// <summary>
    /// Sequential slot numbers starting at 0, not the bit masks used in the message fields.
    /// </summary>
    public enum SpoofSlotEnum : byte
    {
        CA,
        P1,
        P2,
        CL2,
        L5,
        L1C
    }

    /// <summary>
    /// Bits 12 and 13 of a 16-bit slot word; the other bits are not defined here.
    /// </summary>
    [Flags]
    public enum SlotFlags : ushort
    {
        // (RCVR_SSLT) - Spoofed signal slot
        Spoofed = 1 << 12,
        // (RCVR_JSLT) - Jammed signal slot
        Jammed = 1 << 13,
    }
}
