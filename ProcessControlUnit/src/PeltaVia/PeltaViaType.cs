/*
 * Enumerates device type codes with fixed numeric values, so each integer code maps to one name.
 */
namespace PeltaVia
{
    /// <summary>
    /// Members are listed out of numeric order, so the numbers carry the meaning, not the
    /// positions. Codes run from 0 to 255, so each fits in one byte, and some numbers in that
    /// range, such as 37 to 48, have no member. UNDEFINED is 0, so default(PeltaViaType) and any
    /// unset field read as UNDEFINED. Casting an unlisted integer still yields a value that matches
    /// no name, so a switch over this type needs a default branch.
    /// </summary>
    public enum PeltaViaType { UNDEFINED=0
                                , TEMPSTICKRADIO=3
                                , S_MICRO = 4
                                , PRESSUREDISK=5
                                , IT=6
                                , PASTEURCYLJUMBO = 7
                                , STERILCYLJUMBO = 8
                                , STERILDISKJUMBO = 9
                                , STERILDISK = 10
                                , STERILCYL = 11
                                , STERILCYLRADIO=12
                                , PASTEURDISKJUMBO=13
                                , S_MICRO_L = 14
                                , P_MICRO = 15
                                , P_MICRO_L = 16
                                , HUMIDISK = 17
                                , PASTEURDISK = 20
                                , PASTEURCYL = 21
                                , PASTEURCYLRADIO=22
                                , S_MICRO_XL = 24
                                , P_MICRO_XL = 26
                                , PT10000DISK = 30
                                , PT10000CYL = 31
                                , PT10000MICRO = 34
                                , STERILDISKJUMBOFLOAT = 49
                                , PRESSUREDISK05=50
                                , EXPRESS = 1
                                , QT610 = 2
                                , QQ512 = 18
                                , TEMPR7 = 19
                                , GSM = 23
                                , MT210 = 25
                                , CLICK = 27
                                , QTSTICK = 28
                                , QUADLOG = 29
                                , QPT10000DISK = 32
                                , QPT10000CYL = 33
                                , QPT10000MICRO = 35
                                , TEMPHUMIRADIO = 36
                                , UNSUPPORTED = 255
    };


}
