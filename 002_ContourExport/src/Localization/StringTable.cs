/*
 * Keeps a block of masked UTF-8 bytes and returns the strings packed inside it, decoding each one
 * the first time it is asked for. The static constructor builds the byte array and then XORs each
 * byte in place with its own index and with 170, so the array holds plain UTF-8 before any
 * accessor can read it. Each numbered accessor owns one fixed slice of that array and one slot of
 * a 203-entry cache. On its first call, an accessor has DecodeString turn its slice into a string
 * and store it; later calls return the stored string. The slices sit end to end: every offset
 * equals the previous offset plus the previous count.
 */
namespace Localization
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Only static members are declared, so these layout and character-set settings have no
    /// instance fields to arrange. The type works purely as a holder for the shared byte array, the
    /// cache and the accessors.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        /// <summary>
        /// The static constructor fills this array and then changes it in place, so after
        /// construction it holds UTF-8 text rather than the literal bytes written below.
        /// DecodeString reads slices of it by offset and count. Each accessor's slice must lie
        /// inside the array, or decoding throws.
        /// </summary>
        internal static byte[] EncodedData;

        /// <summary>
        /// Holds one slot per accessor, indexes 0 to 202, sized to 203 by the static constructor. A
        /// null slot means that string has not been decoded yet. A filled slot is never cleared, so
        /// each string is built once and reused for the rest of the process.
        /// </summary>
        internal static string[] cachedStrings;

        /// <summary>
        /// Shared worker for all 203 accessors: index picks the cache slot, and offset and count
        /// pick the byte slice. It always decodes and overwrites the slot without checking it
        /// first; the null check that avoids repeated work lives in each caller.
        /// </summary>
        private static string DecodeString(int index, int offset, int count)
        {
            // count is in bytes, not characters. A UTF-8 character can take up to four bytes, so
            // the returned string is never longer than count and can be shorter. A slice that runs
            // past the array end makes GetString throw ArgumentOutOfRangeException. Malformed byte
            // sequences come back as U+FFFD replacement characters rather than an exception.
            string value = Encoding.UTF8.GetString(EncodedData, offset, count);
            // Storing the value before returning it is what makes the cache work: the next call to
            // the same accessor finds a non-null slot and skips decoding. Two threads making the
            // first call at once can both reach this line. Each stores a string decoded from the
            // same bytes, so the slot ends with equal content either way.
            cachedStrings[index] = value;
            return value;
        }


/// <summary>
/// Covers bytes 0 through 5, the first six bytes of the array, and uses cache slot 0. Every
/// accessor below follows this same check, decode and return pattern, each with its own slot and
/// slice.
/// </summary>
public static string GetString0()
{
    // Calling any static member first runs the static constructor if it has not run yet, so by
    // this point the cache array exists and the bytes are already unmasked.
    string cached = cachedStrings[0];
    // A decoded string is never null, because UTF8.GetString returns at worst an empty string. A
    // null slot therefore reliably means "not decoded yet" and never "decoded to nothing".
    if (cached == null)
    {
        // Offset 0 and count 6 give slot 0 the bytes 0 to 5. The next accessor therefore starts at
        // offset 6.
        cached = DecodeString(0, 0, 6);
    }

    return cached;
}

/// <summary>
/// Slot 1 reads 50 bytes, 6 through 55, starting right where slot 0's six bytes end.
/// </summary>
public static string GetString1()
{
    string cached = cachedStrings[1];
    if (cached == null)
    {
        // Offset 6 is slot 0's offset plus its count (0 + 6). Every later offset follows the same
        // way from the one before it, which keeps the slices from overlapping or leaving gaps.
        cached = DecodeString(1, 6, 50);
    }

    return cached;
}

/// <summary>
/// Slot 2 takes bytes 56 to 61 (6 + 50 = 56), six bytes, so its string has at most six characters.
/// </summary>
public static string GetString2()
{
    string cached = cachedStrings[2];
    if (cached == null)
    {
        cached = DecodeString(2, 56, 6);
    }

    return cached;
}

/// <summary>
/// Slot 3 decodes the 11 bytes at 62 through 72; slot 4 begins at 73.
/// </summary>
public static string GetString3()
{
    string cached = cachedStrings[3];
    if (cached == null)
    {
        cached = DecodeString(3, 62, 11);
    }

    return cached;
}

/// <summary>
/// Slot 4 covers bytes 73 to 86, fourteen bytes in all, and 73 + 14 = 87 gives the next offset.
/// </summary>
public static string GetString4()
{
    string cached = cachedStrings[4];
    if (cached == null)
    {
        cached = DecodeString(4, 73, 14);
    }

    return cached;
}

/// <summary>
/// Slot 5 reads seven bytes, 87 through 93.
/// </summary>
public static string GetString5()
{
    string cached = cachedStrings[5];
    if (cached == null)
    {
        cached = DecodeString(5, 87, 7);
    }

    return cached;
}

/// <summary>
/// Slot 6 spans 79 bytes, from 94 to 172. Only the first call pays the cost of decoding them.
/// </summary>
public static string GetString6()
{
    string cached = cachedStrings[6];
    if (cached == null)
    {
        cached = DecodeString(6, 94, 79);
    }

    return cached;
}

/// <summary>
/// Slot 7 is 117 bytes, 173 through 289. It crosses index 256, where the unmasking key in the
/// static constructor starts its second cycle.
/// </summary>
public static string GetString7()
{
    string cached = cachedStrings[7];
    if (cached == null)
    {
        cached = DecodeString(7, 173, 117);
    }

    return cached;
}

/// <summary>
/// Slot 8 decodes bytes 290 to 299, ten bytes.
/// </summary>
public static string GetString8()
{
    string cached = cachedStrings[8];
    if (cached == null)
    {
        cached = DecodeString(8, 290, 10);
    }

    return cached;
}

/// <summary>
/// Slot 9 covers 22 bytes, 300 through 321.
/// </summary>
public static string GetString9()
{
    string cached = cachedStrings[9];
    if (cached == null)
    {
        cached = DecodeString(9, 300, 22);
    }

    return cached;
}

/// <summary>
/// Slot 10 reads the four bytes 322 to 325.
/// </summary>
public static string GetString10()
{
    string cached = cachedStrings[10];
    if (cached == null)
    {
        cached = DecodeString(10, 322, 4);
    }

    return cached;
}

/// <summary>
/// Slot 11 is a single byte at 326, so it decodes to exactly one character.
/// </summary>
public static string GetString11()
{
    string cached = cachedStrings[11];
    if (cached == null)
    {
        cached = DecodeString(11, 326, 1);
    }

    return cached;
}

/// <summary>
/// Slot 12 uses bytes 327 and 328; two bytes can form one or two characters.
/// </summary>
public static string GetString12()
{
    string cached = cachedStrings[12];
    if (cached == null)
    {
        cached = DecodeString(12, 327, 2);
    }

    return cached;
}

/// <summary>
/// Slot 13 uses the next pair, bytes 329 and 330.
/// </summary>
public static string GetString13()
{
    string cached = cachedStrings[13];
    if (cached == null)
    {
        cached = DecodeString(13, 329, 2);
    }

    return cached;
}

/// <summary>
/// Slot 14 decodes 11 bytes, 331 through 341.
/// </summary>
public static string GetString14()
{
    string cached = cachedStrings[14];
    if (cached == null)
    {
        cached = DecodeString(14, 331, 11);
    }

    return cached;
}

/// <summary>
/// Slot 15 covers 42 bytes, 342 to 383.
/// </summary>
public static string GetString15()
{
    string cached = cachedStrings[15];
    if (cached == null)
    {
        cached = DecodeString(15, 342, 42);
    }

    return cached;
}

/// <summary>
/// Slot 16 reads bytes 384 to 387.
/// </summary>
public static string GetString16()
{
    string cached = cachedStrings[16];
    if (cached == null)
    {
        cached = DecodeString(16, 384, 4);
    }

    return cached;
}

/// <summary>
/// Slot 17 reads the next four bytes, 388 to 391.
/// </summary>
public static string GetString17()
{
    string cached = cachedStrings[17];
    if (cached == null)
    {
        cached = DecodeString(17, 388, 4);
    }

    return cached;
}

/// <summary>
/// Slot 18 spans 105 bytes, from 392 to 496.
/// </summary>
public static string GetString18()
{
    string cached = cachedStrings[18];
    if (cached == null)
    {
        cached = DecodeString(18, 392, 105);
    }

    return cached;
}

/// <summary>
/// Slot 19 takes 23 bytes, 497 through 519; 497 + 23 = 520 starts slot 20.
/// </summary>
public static string GetString19()
{
    string cached = cachedStrings[19];
    if (cached == null)
    {
        cached = DecodeString(19, 497, 23);
    }

    return cached;
}

/// <summary>
/// Slot 20 covers 40 bytes, 520 to 559.
/// </summary>
public static string GetString20()
{
    string cached = cachedStrings[20];
    if (cached == null)
    {
        cached = DecodeString(20, 520, 40);
    }

    return cached;
}

/// <summary>
/// Slot 21 decodes 28 bytes, 560 through 587.
/// </summary>
public static string GetString21()
{
    string cached = cachedStrings[21];
    if (cached == null)
    {
        cached = DecodeString(21, 560, 28);
    }

    return cached;
}

/// <summary>
/// Slot 22 reads 50 bytes, 588 to 637.
/// </summary>
public static string GetString22()
{
    string cached = cachedStrings[22];
    if (cached == null)
    {
        cached = DecodeString(22, 588, 50);
    }

    return cached;
}

/// <summary>
/// Slot 23 takes five bytes, 638 through 642.
/// </summary>
public static string GetString23()
{
    string cached = cachedStrings[23];
    if (cached == null)
    {
        cached = DecodeString(23, 638, 5);
    }

    return cached;
}

/// <summary>
/// Slot 24 covers seven bytes, 643 to 649.
/// </summary>
public static string GetString24()
{
    string cached = cachedStrings[24];
    if (cached == null)
    {
        cached = DecodeString(24, 643, 7);
    }

    return cached;
}

/// <summary>
/// Slot 25 reads eight bytes, 650 through 657.
/// </summary>
public static string GetString25()
{
    string cached = cachedStrings[25];
    if (cached == null)
    {
        cached = DecodeString(25, 650, 8);
    }

    return cached;
}

/// <summary>
/// Slot 26 decodes nine bytes, 658 to 666.
/// </summary>
public static string GetString26()
{
    string cached = cachedStrings[26];
    if (cached == null)
    {
        cached = DecodeString(26, 658, 9);
    }

    return cached;
}

/// <summary>
/// Slot 27 uses six bytes, 667 through 672.
/// </summary>
public static string GetString27()
{
    string cached = cachedStrings[27];
    if (cached == null)
    {
        cached = DecodeString(27, 667, 6);
    }

    return cached;
}

/// <summary>
/// Slot 28 covers seven bytes, 673 to 679.
/// </summary>
public static string GetString28()
{
    string cached = cachedStrings[28];
    if (cached == null)
    {
        cached = DecodeString(28, 673, 7);
    }

    return cached;
}

/// <summary>
/// Slot 29 reads 12 bytes, 680 through 691.
/// </summary>
public static string GetString29()
{
    string cached = cachedStrings[29];
    if (cached == null)
    {
        cached = DecodeString(29, 680, 12);
    }

    return cached;
}

/// <summary>
/// Slot 30 takes bytes 692 to 698, seven in all.
/// </summary>
public static string GetString30()
{
    string cached = cachedStrings[30];
    if (cached == null)
    {
        cached = DecodeString(30, 692, 7);
    }

    return cached;
}

/// <summary>
/// Slot 31 is the lone byte at 699, which gives a one-character string.
/// </summary>
public static string GetString31()
{
    string cached = cachedStrings[31];
    if (cached == null)
    {
        cached = DecodeString(31, 699, 1);
    }

    return cached;
}

/// <summary>
/// Slot 32 reads five bytes, 700 to 704.
/// </summary>
public static string GetString32()
{
    string cached = cachedStrings[32];
    if (cached == null)
    {
        cached = DecodeString(32, 700, 5);
    }

    return cached;
}

/// <summary>
/// Slot 33 covers ten bytes, 705 through 714.
/// </summary>
public static string GetString33()
{
    string cached = cachedStrings[33];
    if (cached == null)
    {
        cached = DecodeString(33, 705, 10);
    }

    return cached;
}

/// <summary>
/// Slot 34 decodes 36 bytes, 715 to 750.
/// </summary>
public static string GetString34()
{
    string cached = cachedStrings[34];
    if (cached == null)
    {
        cached = DecodeString(34, 715, 36);
    }

    return cached;
}

/// <summary>
/// Slot 35 spans 45 bytes, 751 through 795.
/// </summary>
public static string GetString35()
{
    string cached = cachedStrings[35];
    if (cached == null)
    {
        cached = DecodeString(35, 751, 45);
    }

    return cached;
}

/// <summary>
/// Slot 36 reads bytes 796 to 799.
/// </summary>
public static string GetString36()
{
    string cached = cachedStrings[36];
    if (cached == null)
    {
        cached = DecodeString(36, 796, 4);
    }

    return cached;
}

/// <summary>
/// Slot 37 takes 23 bytes, 800 through 822.
/// </summary>
public static string GetString37()
{
    string cached = cachedStrings[37];
    if (cached == null)
    {
        cached = DecodeString(37, 800, 23);
    }

    return cached;
}

/// <summary>
/// Slot 38 covers nine bytes, 823 to 831.
/// </summary>
public static string GetString38()
{
    string cached = cachedStrings[38];
    if (cached == null)
    {
        cached = DecodeString(38, 823, 9);
    }

    return cached;
}

/// <summary>
/// Slot 39 reads seven bytes, 832 through 838.
/// </summary>
public static string GetString39()
{
    string cached = cachedStrings[39];
    if (cached == null)
    {
        cached = DecodeString(39, 832, 7);
    }

    return cached;
}

/// <summary>
/// Slot 40 decodes eight bytes, 839 to 846.
/// </summary>
public static string GetString40()
{
    string cached = cachedStrings[40];
    if (cached == null)
    {
        cached = DecodeString(40, 839, 8);
    }

    return cached;
}

/// <summary>
/// Slot 41 uses six bytes, 847 through 852.
/// </summary>
public static string GetString41()
{
    string cached = cachedStrings[41];
    if (cached == null)
    {
        cached = DecodeString(41, 847, 6);
    }

    return cached;
}

/// <summary>
/// Slot 42 reads bytes 853 to 856.
/// </summary>
public static string GetString42()
{
    string cached = cachedStrings[42];
    if (cached == null)
    {
        cached = DecodeString(42, 853, 4);
    }

    return cached;
}

/// <summary>
/// Slot 43 reads bytes 857 to 860, directly after slot 42.
/// </summary>
public static string GetString43()
{
    string cached = cachedStrings[43];
    if (cached == null)
    {
        cached = DecodeString(43, 857, 4);
    }

    return cached;
}

/// <summary>
/// Slot 44 covers 29 bytes, 861 through 889.
/// </summary>
public static string GetString44()
{
    string cached = cachedStrings[44];
    if (cached == null)
    {
        cached = DecodeString(44, 861, 29);
    }

    return cached;
}

/// <summary>
/// Slot 45 takes six bytes, 890 to 895.
/// </summary>
public static string GetString45()
{
    string cached = cachedStrings[45];
    if (cached == null)
    {
        cached = DecodeString(45, 890, 6);
    }

    return cached;
}

/// <summary>
/// Slot 46 decodes 14 bytes, 896 through 909.
/// </summary>
public static string GetString46()
{
    string cached = cachedStrings[46];
    if (cached == null)
    {
        cached = DecodeString(46, 896, 14);
    }

    return cached;
}

/// <summary>
/// Slot 47 spans 49 bytes, 910 to 958.
/// </summary>
public static string GetString47()
{
    string cached = cachedStrings[47];
    if (cached == null)
    {
        cached = DecodeString(47, 910, 49);
    }

    return cached;
}

/// <summary>
/// Slot 48 covers 42 bytes, 959 through 1000.
/// </summary>
public static string GetString48()
{
    string cached = cachedStrings[48];
    if (cached == null)
    {
        cached = DecodeString(48, 959, 42);
    }

    return cached;
}

/// <summary>
/// Slot 49 reads 33 bytes, 1001 to 1033.
/// </summary>
public static string GetString49()
{
    string cached = cachedStrings[49];
    if (cached == null)
    {
        cached = DecodeString(49, 1001, 33);
    }

    return cached;
}

/// <summary>
/// Slot 50 decodes exactly 100 bytes, 1034 through 1133, so its string has at most 100 characters.
/// </summary>
public static string GetString50()
{
    string cached = cachedStrings[50];
    if (cached == null)
    {
        cached = DecodeString(50, 1034, 100);
    }

    return cached;
}

/// <summary>
/// Slot 51 takes 30 bytes, 1134 to 1163.
/// </summary>
public static string GetString51()
{
    string cached = cachedStrings[51];
    if (cached == null)
    {
        cached = DecodeString(51, 1134, 30);
    }

    return cached;
}

/// <summary>
/// Slot 52 covers 14 bytes, 1164 through 1177.
/// </summary>
public static string GetString52()
{
    string cached = cachedStrings[52];
    if (cached == null)
    {
        cached = DecodeString(52, 1164, 14);
    }

    return cached;
}

/// <summary>
/// Slot 53 spans 53 bytes, 1178 to 1230.
/// </summary>
public static string GetString53()
{
    string cached = cachedStrings[53];
    if (cached == null)
    {
        cached = DecodeString(53, 1178, 53);
    }

    return cached;
}

/// <summary>
/// Slot 54 reads eight bytes, 1231 through 1238.
/// </summary>
public static string GetString54()
{
    string cached = cachedStrings[54];
    if (cached == null)
    {
        cached = DecodeString(54, 1231, 8);
    }

    return cached;
}

/// <summary>
/// Slot 55 decodes 15 bytes, 1239 to 1253.
/// </summary>
public static string GetString55()
{
    string cached = cachedStrings[55];
    if (cached == null)
    {
        cached = DecodeString(55, 1239, 15);
    }

    return cached;
}

/// <summary>
/// Slot 56 takes ten bytes, 1254 through 1263.
/// </summary>
public static string GetString56()
{
    string cached = cachedStrings[56];
    if (cached == null)
    {
        cached = DecodeString(56, 1254, 10);
    }

    return cached;
}

/// <summary>
/// Slot 57 covers 17 bytes, 1264 to 1280.
/// </summary>
public static string GetString57()
{
    string cached = cachedStrings[57];
    if (cached == null)
    {
        cached = DecodeString(57, 1264, 17);
    }

    return cached;
}

/// <summary>
/// Slot 58 reads nine bytes, 1281 through 1289.
/// </summary>
public static string GetString58()
{
    string cached = cachedStrings[58];
    if (cached == null)
    {
        cached = DecodeString(58, 1281, 9);
    }

    return cached;
}

/// <summary>
/// Slot 59 decodes 16 bytes, 1290 to 1305.
/// </summary>
public static string GetString59()
{
    string cached = cachedStrings[59];
    if (cached == null)
    {
        cached = DecodeString(59, 1290, 16);
    }

    return cached;
}

/// <summary>
/// Slot 60 takes 13 bytes, 1306 through 1318.
/// </summary>
public static string GetString60()
{
    string cached = cachedStrings[60];
    if (cached == null)
    {
        cached = DecodeString(60, 1306, 13);
    }

    return cached;
}

/// <summary>
/// Slot 61 also takes 13 bytes, 1319 to 1331. Equal lengths say nothing about equal content.
/// </summary>
public static string GetString61()
{
    string cached = cachedStrings[61];
    if (cached == null)
    {
        cached = DecodeString(61, 1319, 13);
    }

    return cached;
}

/// <summary>
/// Slot 62 covers 25 bytes, 1332 through 1356.
/// </summary>
public static string GetString62()
{
    string cached = cachedStrings[62];
    if (cached == null)
    {
        cached = DecodeString(62, 1332, 25);
    }

    return cached;
}

/// <summary>
/// Slot 63 reads five bytes, 1357 to 1361.
/// </summary>
public static string GetString63()
{
    string cached = cachedStrings[63];
    if (cached == null)
    {
        cached = DecodeString(63, 1357, 5);
    }

    return cached;
}

/// <summary>
/// Slot 64 reads the following five bytes, 1362 through 1366.
/// </summary>
public static string GetString64()
{
    string cached = cachedStrings[64];
    if (cached == null)
    {
        cached = DecodeString(64, 1362, 5);
    }

    return cached;
}

/// <summary>
/// Slot 65 decodes 21 bytes, 1367 to 1387.
/// </summary>
public static string GetString65()
{
    string cached = cachedStrings[65];
    if (cached == null)
    {
        cached = DecodeString(65, 1367, 21);
    }

    return cached;
}

/// <summary>
/// Slot 66 is the single byte at 1388, one character once decoded.
/// </summary>
public static string GetString66()
{
    string cached = cachedStrings[66];
    if (cached == null)
    {
        cached = DecodeString(66, 1388, 1);
    }

    return cached;
}

/// <summary>
/// Slot 67 covers 16 bytes, 1389 through 1404.
/// </summary>
public static string GetString67()
{
    string cached = cachedStrings[67];
    if (cached == null)
    {
        cached = DecodeString(67, 1389, 16);
    }

    return cached;
}

/// <summary>
/// Slot 68 spans 118 bytes, 1405 to 1522, one of the longer slices.
/// </summary>
public static string GetString68()
{
    string cached = cachedStrings[68];
    if (cached == null)
    {
        cached = DecodeString(68, 1405, 118);
    }

    return cached;
}

/// <summary>
/// Slot 69 takes 14 bytes, 1523 through 1536.
/// </summary>
public static string GetString69()
{
    string cached = cachedStrings[69];
    if (cached == null)
    {
        cached = DecodeString(69, 1523, 14);
    }

    return cached;
}

/// <summary>
/// Slot 70 decodes 96 bytes, 1537 to 1632.
/// </summary>
public static string GetString70()
{
    string cached = cachedStrings[70];
    if (cached == null)
    {
        cached = DecodeString(70, 1537, 96);
    }

    return cached;
}

/// <summary>
/// Slot 71 reads six bytes, 1633 through 1638.
/// </summary>
public static string GetString71()
{
    string cached = cachedStrings[71];
    if (cached == null)
    {
        cached = DecodeString(71, 1633, 6);
    }

    return cached;
}

/// <summary>
/// Slot 72 covers 14 bytes, 1639 to 1652.
/// </summary>
public static string GetString72()
{
    string cached = cachedStrings[72];
    if (cached == null)
    {
        cached = DecodeString(72, 1639, 14);
    }

    return cached;
}

/// <summary>
/// Slot 73 takes 28 bytes, 1653 through 1680.
/// </summary>
public static string GetString73()
{
    string cached = cachedStrings[73];
    if (cached == null)
    {
        cached = DecodeString(73, 1653, 28);
    }

    return cached;
}

/// <summary>
/// Slot 74 spans 110 bytes, 1681 to 1790.
/// </summary>
public static string GetString74()
{
    string cached = cachedStrings[74];
    if (cached == null)
    {
        cached = DecodeString(74, 1681, 110);
    }

    return cached;
}

/// <summary>
/// Slot 75 uses bytes 1791 and 1792.
/// </summary>
public static string GetString75()
{
    string cached = cachedStrings[75];
    if (cached == null)
    {
        cached = DecodeString(75, 1791, 2);
    }

    return cached;
}

/// <summary>
/// Slot 76 decodes 18 bytes, 1793 through 1810.
/// </summary>
public static string GetString76()
{
    string cached = cachedStrings[76];
    if (cached == null)
    {
        cached = DecodeString(76, 1793, 18);
    }

    return cached;
}

/// <summary>
/// Slot 77 reads five bytes, 1811 to 1815.
/// </summary>
public static string GetString77()
{
    string cached = cachedStrings[77];
    if (cached == null)
    {
        cached = DecodeString(77, 1811, 5);
    }

    return cached;
}

/// <summary>
/// Slot 78 covers nine bytes, 1816 through 1824.
/// </summary>
public static string GetString78()
{
    string cached = cachedStrings[78];
    if (cached == null)
    {
        cached = DecodeString(78, 1816, 9);
    }

    return cached;
}

/// <summary>
/// Slot 79 takes 29 bytes, 1825 to 1853.
/// </summary>
public static string GetString79()
{
    string cached = cachedStrings[79];
    if (cached == null)
    {
        cached = DecodeString(79, 1825, 29);
    }

    return cached;
}

/// <summary>
/// Slot 80 decodes 21 bytes, 1854 through 1874.
/// </summary>
public static string GetString80()
{
    string cached = cachedStrings[80];
    if (cached == null)
    {
        cached = DecodeString(80, 1854, 21);
    }

    return cached;
}

/// <summary>
/// Slot 81 covers 14 bytes, 1875 to 1888.
/// </summary>
public static string GetString81()
{
    string cached = cachedStrings[81];
    if (cached == null)
    {
        cached = DecodeString(81, 1875, 14);
    }

    return cached;
}

/// <summary>
/// Slot 82 reads six bytes, 1889 through 1894.
/// </summary>
public static string GetString82()
{
    string cached = cachedStrings[82];
    if (cached == null)
    {
        cached = DecodeString(82, 1889, 6);
    }

    return cached;
}

/// <summary>
/// Slot 83 spans 32 bytes, 1895 to 1926.
/// </summary>
public static string GetString83()
{
    string cached = cachedStrings[83];
    if (cached == null)
    {
        cached = DecodeString(83, 1895, 32);
    }

    return cached;
}

/// <summary>
/// Slot 84 takes 22 bytes, 1927 through 1948.
/// </summary>
public static string GetString84()
{
    string cached = cachedStrings[84];
    if (cached == null)
    {
        cached = DecodeString(84, 1927, 22);
    }

    return cached;
}

/// <summary>
/// Slot 85 decodes 25 bytes, 1949 to 1973.
/// </summary>
public static string GetString85()
{
    string cached = cachedStrings[85];
    if (cached == null)
    {
        cached = DecodeString(85, 1949, 25);
    }

    return cached;
}

/// <summary>
/// Slot 86 takes 22 bytes, 1974 through 1995.
/// </summary>
public static string GetString86()
{
    string cached = cachedStrings[86];
    if (cached == null)
    {
        cached = DecodeString(86, 1974, 22);
    }

    return cached;
}

/// <summary>
/// Slot 87 covers 48 bytes, 1996 to 2043.
/// </summary>
public static string GetString87()
{
    string cached = cachedStrings[87];
    if (cached == null)
    {
        cached = DecodeString(87, 1996, 48);
    }

    return cached;
}

/// <summary>
/// Slot 88 reads five bytes, 2044 through 2048.
/// </summary>
public static string GetString88()
{
    string cached = cachedStrings[88];
    if (cached == null)
    {
        cached = DecodeString(88, 2044, 5);
    }

    return cached;
}

/// <summary>
/// Slot 89 decodes 40 bytes, 2049 to 2088.
/// </summary>
public static string GetString89()
{
    string cached = cachedStrings[89];
    if (cached == null)
    {
        cached = DecodeString(89, 2049, 40);
    }

    return cached;
}

/// <summary>
/// Slot 90 takes 15 bytes, 2089 through 2103.
/// </summary>
public static string GetString90()
{
    string cached = cachedStrings[90];
    if (cached == null)
    {
        cached = DecodeString(90, 2089, 15);
    }

    return cached;
}

/// <summary>
/// Slot 91 covers 16 bytes, 2104 to 2119.
/// </summary>
public static string GetString91()
{
    string cached = cachedStrings[91];
    if (cached == null)
    {
        cached = DecodeString(91, 2104, 16);
    }

    return cached;
}

/// <summary>
/// Slot 92 spans 39 bytes, 2120 through 2158.
/// </summary>
public static string GetString92()
{
    string cached = cachedStrings[92];
    if (cached == null)
    {
        cached = DecodeString(92, 2120, 39);
    }

    return cached;
}

/// <summary>
/// Slot 93 reads 20 bytes, 2159 to 2178.
/// </summary>
public static string GetString93()
{
    string cached = cachedStrings[93];
    if (cached == null)
    {
        cached = DecodeString(93, 2159, 20);
    }

    return cached;
}

/// <summary>
/// Slot 94 decodes 37 bytes, 2179 through 2215.
/// </summary>
public static string GetString94()
{
    string cached = cachedStrings[94];
    if (cached == null)
    {
        cached = DecodeString(94, 2179, 37);
    }

    return cached;
}

/// <summary>
/// Slot 95 covers 54 bytes, 2216 to 2269.
/// </summary>
public static string GetString95()
{
    string cached = cachedStrings[95];
    if (cached == null)
    {
        cached = DecodeString(95, 2216, 54);
    }

    return cached;
}

/// <summary>
/// Slot 96 takes 17 bytes, 2270 through 2286.
/// </summary>
public static string GetString96()
{
    string cached = cachedStrings[96];
    if (cached == null)
    {
        cached = DecodeString(96, 2270, 17);
    }

    return cached;
}

/// <summary>
/// Slot 97 reads 16 bytes, 2287 to 2302.
/// </summary>
public static string GetString97()
{
    string cached = cachedStrings[97];
    if (cached == null)
    {
        cached = DecodeString(97, 2287, 16);
    }

    return cached;
}

/// <summary>
/// Slot 98 reads another 16 bytes, 2303 through 2318.
/// </summary>
public static string GetString98()
{
    string cached = cachedStrings[98];
    if (cached == null)
    {
        cached = DecodeString(98, 2303, 16);
    }

    return cached;
}

/// <summary>
/// Slot 99 decodes 33 bytes, 2319 to 2351.
/// </summary>
public static string GetString99()
{
    string cached = cachedStrings[99];
    if (cached == null)
    {
        cached = DecodeString(99, 2319, 33);
    }

    return cached;
}

/// <summary>
/// Slot 100 spans 62 bytes, 2352 through 2413.
/// </summary>
public static string GetString100()
{
    string cached = cachedStrings[100];
    if (cached == null)
    {
        cached = DecodeString(100, 2352, 62);
    }

    return cached;
}

/// <summary>
/// Slot 101 covers 61 bytes, 2414 to 2474.
/// </summary>
public static string GetString101()
{
    string cached = cachedStrings[101];
    if (cached == null)
    {
        cached = DecodeString(101, 2414, 61);
    }

    return cached;
}

/// <summary>
/// Slot 102 takes 46 bytes, 2475 through 2520.
/// </summary>
public static string GetString102()
{
    string cached = cachedStrings[102];
    if (cached == null)
    {
        cached = DecodeString(102, 2475, 46);
    }

    return cached;
}

/// <summary>
/// Slot 103 uses bytes 2521 and 2522.
/// </summary>
public static string GetString103()
{
    string cached = cachedStrings[103];
    if (cached == null)
    {
        cached = DecodeString(103, 2521, 2);
    }

    return cached;
}

/// <summary>
/// Slot 104 decodes 26 bytes, 2523 to 2548.
/// </summary>
public static string GetString104()
{
    string cached = cachedStrings[104];
    if (cached == null)
    {
        cached = DecodeString(104, 2523, 26);
    }

    return cached;
}

/// <summary>
/// Slot 105 also reads 26 bytes, 2549 through 2574.
/// </summary>
public static string GetString105()
{
    string cached = cachedStrings[105];
    if (cached == null)
    {
        cached = DecodeString(105, 2549, 26);
    }

    return cached;
}

/// <summary>
/// Slot 106 is a third 26-byte slice in a row, 2575 to 2600.
/// </summary>
public static string GetString106()
{
    string cached = cachedStrings[106];
    if (cached == null)
    {
        cached = DecodeString(106, 2575, 26);
    }

    return cached;
}

/// <summary>
/// Slot 107 covers nine bytes, 2601 through 2609.
/// </summary>
public static string GetString107()
{
    string cached = cachedStrings[107];
    if (cached == null)
    {
        cached = DecodeString(107, 2601, 9);
    }

    return cached;
}

/// <summary>
/// Slot 108 reads ten bytes, 2610 to 2619.
/// </summary>
public static string GetString108()
{
    string cached = cachedStrings[108];
    if (cached == null)
    {
        cached = DecodeString(108, 2610, 10);
    }

    return cached;
}

/// <summary>
/// Slot 109 spans 88 bytes, 2620 through 2707.
/// </summary>
public static string GetString109()
{
    string cached = cachedStrings[109];
    if (cached == null)
    {
        cached = DecodeString(109, 2620, 88);
    }

    return cached;
}

/// <summary>
/// Slot 110 takes 15 bytes, 2708 to 2722.
/// </summary>
public static string GetString110()
{
    string cached = cachedStrings[110];
    if (cached == null)
    {
        cached = DecodeString(110, 2708, 15);
    }

    return cached;
}

/// <summary>
/// Slot 111 decodes 69 bytes, 2723 through 2791.
/// </summary>
public static string GetString111()
{
    string cached = cachedStrings[111];
    if (cached == null)
    {
        cached = DecodeString(111, 2723, 69);
    }

    return cached;
}

/// <summary>
/// Slot 112 is one byte, at 2792, so its string is a single character.
/// </summary>
public static string GetString112()
{
    string cached = cachedStrings[112];
    if (cached == null)
    {
        cached = DecodeString(112, 2792, 1);
    }

    return cached;
}

/// <summary>
/// Slot 113 covers 12 bytes, 2793 to 2804.
/// </summary>
public static string GetString113()
{
    string cached = cachedStrings[113];
    if (cached == null)
    {
        cached = DecodeString(113, 2793, 12);
    }

    return cached;
}

/// <summary>
/// Slot 114 reads 41 bytes, 2805 through 2845.
/// </summary>
public static string GetString114()
{
    string cached = cachedStrings[114];
    if (cached == null)
    {
        cached = DecodeString(114, 2805, 41);
    }

    return cached;
}

/// <summary>
/// Slot 115 takes nine bytes, 2846 to 2854.
/// </summary>
public static string GetString115()
{
    string cached = cachedStrings[115];
    if (cached == null)
    {
        cached = DecodeString(115, 2846, 9);
    }

    return cached;
}

/// <summary>
/// Slot 116 decodes 12 bytes, 2855 through 2866.
/// </summary>
public static string GetString116()
{
    string cached = cachedStrings[116];
    if (cached == null)
    {
        cached = DecodeString(116, 2855, 12);
    }

    return cached;
}

/// <summary>
/// Slot 117 spans 141 bytes, 2867 to 3007.
/// </summary>
public static string GetString117()
{
    string cached = cachedStrings[117];
    if (cached == null)
    {
        cached = DecodeString(117, 2867, 141);
    }

    return cached;
}

/// <summary>
/// Slot 118 covers 91 bytes, 3008 through 3098.
/// </summary>
public static string GetString118()
{
    string cached = cachedStrings[118];
    if (cached == null)
    {
        cached = DecodeString(118, 3008, 91);
    }

    return cached;
}

/// <summary>
/// Slot 119 reads 50 bytes, 3099 to 3148.
/// </summary>
public static string GetString119()
{
    string cached = cachedStrings[119];
    if (cached == null)
    {
        cached = DecodeString(119, 3099, 50);
    }

    return cached;
}

/// <summary>
/// Slot 120 takes 52 bytes, 3149 through 3200.
/// </summary>
public static string GetString120()
{
    string cached = cachedStrings[120];
    if (cached == null)
    {
        cached = DecodeString(120, 3149, 52);
    }

    return cached;
}

/// <summary>
/// Slot 121 decodes 36 bytes, 3201 to 3236.
/// </summary>
public static string GetString121()
{
    string cached = cachedStrings[121];
    if (cached == null)
    {
        cached = DecodeString(121, 3201, 36);
    }

    return cached;
}

/// <summary>
/// Slot 122 covers 50 bytes, 3237 through 3286.
/// </summary>
public static string GetString122()
{
    string cached = cachedStrings[122];
    if (cached == null)
    {
        cached = DecodeString(122, 3237, 50);
    }

    return cached;
}

/// <summary>
/// Slot 123 spans 128 bytes, 3287 to 3414.
/// </summary>
public static string GetString123()
{
    string cached = cachedStrings[123];
    if (cached == null)
    {
        cached = DecodeString(123, 3287, 128);
    }

    return cached;
}

/// <summary>
/// Slot 124 reads 31 bytes, 3415 through 3445.
/// </summary>
public static string GetString124()
{
    string cached = cachedStrings[124];
    if (cached == null)
    {
        cached = DecodeString(124, 3415, 31);
    }

    return cached;
}

/// <summary>
/// Slot 125 takes 50 bytes, 3446 to 3495.
/// </summary>
public static string GetString125()
{
    string cached = cachedStrings[125];
    if (cached == null)
    {
        cached = DecodeString(125, 3446, 50);
    }

    return cached;
}

/// <summary>
/// Slot 126 decodes seven bytes, 3496 through 3502.
/// </summary>
public static string GetString126()
{
    string cached = cachedStrings[126];
    if (cached == null)
    {
        cached = DecodeString(126, 3496, 7);
    }

    return cached;
}

/// <summary>
/// Slot 127 covers 49 bytes, 3503 to 3551.
/// </summary>
public static string GetString127()
{
    string cached = cachedStrings[127];
    if (cached == null)
    {
        cached = DecodeString(127, 3503, 49);
    }

    return cached;
}

/// <summary>
/// Slot 128 reads 11 bytes, 3552 through 3562.
/// </summary>
public static string GetString128()
{
    string cached = cachedStrings[128];
    if (cached == null)
    {
        cached = DecodeString(128, 3552, 11);
    }

    return cached;
}

/// <summary>
/// Slot 129 takes 17 bytes, 3563 to 3579.
/// </summary>
public static string GetString129()
{
    string cached = cachedStrings[129];
    if (cached == null)
    {
        cached = DecodeString(129, 3563, 17);
    }

    return cached;
}

/// <summary>
/// Slot 130 decodes 67 bytes, 3580 through 3646.
/// </summary>
public static string GetString130()
{
    string cached = cachedStrings[130];
    if (cached == null)
    {
        cached = DecodeString(130, 3580, 67);
    }

    return cached;
}

/// <summary>
/// Slot 131 spans 126 bytes, 3647 to 3772.
/// </summary>
public static string GetString131()
{
    string cached = cachedStrings[131];
    if (cached == null)
    {
        cached = DecodeString(131, 3647, 126);
    }

    return cached;
}

/// <summary>
/// Slot 132 covers 33 bytes, 3773 through 3805.
/// </summary>
public static string GetString132()
{
    string cached = cachedStrings[132];
    if (cached == null)
    {
        cached = DecodeString(132, 3773, 33);
    }

    return cached;
}

/// <summary>
/// Slot 133 is the single byte at 3806.
/// </summary>
public static string GetString133()
{
    string cached = cachedStrings[133];
    if (cached == null)
    {
        cached = DecodeString(133, 3806, 1);
    }

    return cached;
}

/// <summary>
/// Slot 134 reads 53 bytes, 3807 to 3859.
/// </summary>
public static string GetString134()
{
    string cached = cachedStrings[134];
    if (cached == null)
    {
        cached = DecodeString(134, 3807, 53);
    }

    return cached;
}

/// <summary>
/// Slot 135 takes 49 bytes, 3860 through 3908.
/// </summary>
public static string GetString135()
{
    string cached = cachedStrings[135];
    if (cached == null)
    {
        cached = DecodeString(135, 3860, 49);
    }

    return cached;
}

/// <summary>
/// Slot 136 decodes 67 bytes, 3909 to 3975.
/// </summary>
public static string GetString136()
{
    string cached = cachedStrings[136];
    if (cached == null)
    {
        cached = DecodeString(136, 3909, 67);
    }

    return cached;
}

/// <summary>
/// Slot 137 covers 48 bytes, 3976 through 4023.
/// </summary>
public static string GetString137()
{
    string cached = cachedStrings[137];
    if (cached == null)
    {
        cached = DecodeString(137, 3976, 48);
    }

    return cached;
}

/// <summary>
/// Slot 138 reads 33 bytes, 4024 to 4056.
/// </summary>
public static string GetString138()
{
    string cached = cachedStrings[138];
    if (cached == null)
    {
        cached = DecodeString(138, 4024, 33);
    }

    return cached;
}

/// <summary>
/// Slot 139 reads another 33 bytes, 4057 through 4089.
/// </summary>
public static string GetString139()
{
    string cached = cachedStrings[139];
    if (cached == null)
    {
        cached = DecodeString(139, 4057, 33);
    }

    return cached;
}

/// <summary>
/// Slot 140 spans 71 bytes, 4090 to 4160.
/// </summary>
public static string GetString140()
{
    string cached = cachedStrings[140];
    if (cached == null)
    {
        cached = DecodeString(140, 4090, 71);
    }

    return cached;
}

/// <summary>
/// Slot 141 takes three bytes, 4161 through 4163.
/// </summary>
public static string GetString141()
{
    string cached = cachedStrings[141];
    if (cached == null)
    {
        cached = DecodeString(141, 4161, 3);
    }

    return cached;
}

/// <summary>
/// Slot 142 decodes 94 bytes, 4164 to 4257.
/// </summary>
public static string GetString142()
{
    string cached = cachedStrings[142];
    if (cached == null)
    {
        cached = DecodeString(142, 4164, 94);
    }

    return cached;
}

/// <summary>
/// Slot 143 covers 93 bytes, 4258 through 4350.
/// </summary>
public static string GetString143()
{
    string cached = cachedStrings[143];
    if (cached == null)
    {
        cached = DecodeString(143, 4258, 93);
    }

    return cached;
}

/// <summary>
/// Slot 144 spans 105 bytes, 4351 to 4455.
/// </summary>
public static string GetString144()
{
    string cached = cachedStrings[144];
    if (cached == null)
    {
        cached = DecodeString(144, 4351, 105);
    }

    return cached;
}

/// <summary>
/// Slot 145 reads 24 bytes, 4456 through 4479.
/// </summary>
public static string GetString145()
{
    string cached = cachedStrings[145];
    if (cached == null)
    {
        cached = DecodeString(145, 4456, 24);
    }

    return cached;
}

/// <summary>
/// Slot 146 takes seven bytes, 4480 to 4486.
/// </summary>
public static string GetString146()
{
    string cached = cachedStrings[146];
    if (cached == null)
    {
        cached = DecodeString(146, 4480, 7);
    }

    return cached;
}

/// <summary>
/// Slot 147 decodes 88 bytes, 4487 through 4574.
/// </summary>
public static string GetString147()
{
    string cached = cachedStrings[147];
    if (cached == null)
    {
        cached = DecodeString(147, 4487, 88);
    }

    return cached;
}

/// <summary>
/// Slot 148 covers 44 bytes, 4575 to 4618.
/// </summary>
public static string GetString148()
{
    string cached = cachedStrings[148];
    if (cached == null)
    {
        cached = DecodeString(148, 4575, 44);
    }

    return cached;
}

/// <summary>
/// Slot 149 reads 31 bytes, 4619 through 4649.
/// </summary>
public static string GetString149()
{
    string cached = cachedStrings[149];
    if (cached == null)
    {
        cached = DecodeString(149, 4619, 31);
    }

    return cached;
}

/// <summary>
/// Slot 150 takes 29 bytes, 4650 to 4678.
/// </summary>
public static string GetString150()
{
    string cached = cachedStrings[150];
    if (cached == null)
    {
        cached = DecodeString(150, 4650, 29);
    }

    return cached;
}

/// <summary>
/// Slot 151 decodes 18 bytes, 4679 through 4696.
/// </summary>
public static string GetString151()
{
    string cached = cachedStrings[151];
    if (cached == null)
    {
        cached = DecodeString(151, 4679, 18);
    }

    return cached;
}

/// <summary>
/// Slot 152 spans 74 bytes, 4697 to 4770.
/// </summary>
public static string GetString152()
{
    string cached = cachedStrings[152];
    if (cached == null)
    {
        cached = DecodeString(152, 4697, 74);
    }

    return cached;
}

/// <summary>
/// Slot 153 covers 49 bytes, 4771 through 4819.
/// </summary>
public static string GetString153()
{
    string cached = cachedStrings[153];
    if (cached == null)
    {
        cached = DecodeString(153, 4771, 49);
    }

    return cached;
}

/// <summary>
/// Slot 154 reads 70 bytes, 4820 to 4889.
/// </summary>
public static string GetString154()
{
    string cached = cachedStrings[154];
    if (cached == null)
    {
        cached = DecodeString(154, 4820, 70);
    }

    return cached;
}

/// <summary>
/// Slot 155 takes 71 bytes, 4890 through 4960.
/// </summary>
public static string GetString155()
{
    string cached = cachedStrings[155];
    if (cached == null)
    {
        cached = DecodeString(155, 4890, 71);
    }

    return cached;
}

/// <summary>
/// Slot 156 uses bytes 4961 and 4962.
/// </summary>
public static string GetString156()
{
    string cached = cachedStrings[156];
    if (cached == null)
    {
        cached = DecodeString(156, 4961, 2);
    }

    return cached;
}

/// <summary>
/// Slot 157 decodes eight bytes, 4963 to 4970.
/// </summary>
public static string GetString157()
{
    string cached = cachedStrings[157];
    if (cached == null)
    {
        cached = DecodeString(157, 4963, 8);
    }

    return cached;
}

/// <summary>
/// Slot 158 covers 60 bytes, 4971 through 5030.
/// </summary>
public static string GetString158()
{
    string cached = cachedStrings[158];
    if (cached == null)
    {
        cached = DecodeString(158, 4971, 60);
    }

    return cached;
}

/// <summary>
/// Slot 159 reads 51 bytes, 5031 to 5081.
/// </summary>
public static string GetString159()
{
    string cached = cachedStrings[159];
    if (cached == null)
    {
        cached = DecodeString(159, 5031, 51);
    }

    return cached;
}

/// <summary>
/// Slot 160 takes eight bytes, 5082 through 5089.
/// </summary>
public static string GetString160()
{
    string cached = cachedStrings[160];
    if (cached == null)
    {
        cached = DecodeString(160, 5082, 8);
    }

    return cached;
}

/// <summary>
/// Slot 161 decodes 42 bytes, 5090 to 5131.
/// </summary>
public static string GetString161()
{
    string cached = cachedStrings[161];
    if (cached == null)
    {
        cached = DecodeString(161, 5090, 42);
    }

    return cached;
}

/// <summary>
/// Slot 162 has the longest slice in the table, 152 bytes from 5132 through 5283.
/// </summary>
public static string GetString162()
{
    string cached = cachedStrings[162];
    if (cached == null)
    {
        cached = DecodeString(162, 5132, 152);
    }

    return cached;
}

/// <summary>
/// Slot 163 covers 66 bytes, 5284 to 5349.
/// </summary>
public static string GetString163()
{
    string cached = cachedStrings[163];
    if (cached == null)
    {
        cached = DecodeString(163, 5284, 66);
    }

    return cached;
}

/// <summary>
/// Slot 164 reads 39 bytes, 5350 through 5388.
/// </summary>
public static string GetString164()
{
    string cached = cachedStrings[164];
    if (cached == null)
    {
        cached = DecodeString(164, 5350, 39);
    }

    return cached;
}

/// <summary>
/// Slot 165 takes 55 bytes, 5389 to 5443.
/// </summary>
public static string GetString165()
{
    string cached = cachedStrings[165];
    if (cached == null)
    {
        cached = DecodeString(165, 5389, 55);
    }

    return cached;
}

/// <summary>
/// Slot 166 decodes 69 bytes, 5444 through 5512.
/// </summary>
public static string GetString166()
{
    string cached = cachedStrings[166];
    if (cached == null)
    {
        cached = DecodeString(166, 5444, 69);
    }

    return cached;
}

/// <summary>
/// Slot 167 covers 51 bytes, 5513 to 5563.
/// </summary>
public static string GetString167()
{
    string cached = cachedStrings[167];
    if (cached == null)
    {
        cached = DecodeString(167, 5513, 51);
    }

    return cached;
}

/// <summary>
/// Slot 168 reads 40 bytes, 5564 through 5603.
/// </summary>
public static string GetString168()
{
    string cached = cachedStrings[168];
    if (cached == null)
    {
        cached = DecodeString(168, 5564, 40);
    }

    return cached;
}

/// <summary>
/// Slot 169 takes 60 bytes, 5604 to 5663.
/// </summary>
public static string GetString169()
{
    string cached = cachedStrings[169];
    if (cached == null)
    {
        cached = DecodeString(169, 5604, 60);
    }

    return cached;
}

/// <summary>
/// Slot 170 spans 136 bytes, 5664 through 5799.
/// </summary>
public static string GetString170()
{
    string cached = cachedStrings[170];
    if (cached == null)
    {
        cached = DecodeString(170, 5664, 136);
    }

    return cached;
}

/// <summary>
/// Slot 171 spans 142 bytes, 5800 to 5941, second in length only to slot 162.
/// </summary>
public static string GetString171()
{
    string cached = cachedStrings[171];
    if (cached == null)
    {
        cached = DecodeString(171, 5800, 142);
    }

    return cached;
}

/// <summary>
/// Slot 172 decodes 11 bytes, 5942 through 5952.
/// </summary>
public static string GetString172()
{
    string cached = cachedStrings[172];
    if (cached == null)
    {
        cached = DecodeString(172, 5942, 11);
    }

    return cached;
}

/// <summary>
/// Slot 173 covers 43 bytes, 5953 to 5995.
/// </summary>
public static string GetString173()
{
    string cached = cachedStrings[173];
    if (cached == null)
    {
        cached = DecodeString(173, 5953, 43);
    }

    return cached;
}

/// <summary>
/// Slot 174 reads 55 bytes, 5996 through 6050.
/// </summary>
public static string GetString174()
{
    string cached = cachedStrings[174];
    if (cached == null)
    {
        cached = DecodeString(174, 5996, 55);
    }

    return cached;
}

/// <summary>
/// Slot 175 takes 70 bytes, 6051 to 6120.
/// </summary>
public static string GetString175()
{
    string cached = cachedStrings[175];
    if (cached == null)
    {
        cached = DecodeString(175, 6051, 70);
    }

    return cached;
}

/// <summary>
/// Slot 176 decodes ten bytes, 6121 through 6130.
/// </summary>
public static string GetString176()
{
    string cached = cachedStrings[176];
    if (cached == null)
    {
        cached = DecodeString(176, 6121, 10);
    }

    return cached;
}

/// <summary>
/// Slot 177 reads four bytes, 6131 to 6134.
/// </summary>
public static string GetString177()
{
    string cached = cachedStrings[177];
    if (cached == null)
    {
        cached = DecodeString(177, 6131, 4);
    }

    return cached;
}

/// <summary>
/// Slot 178 covers 43 bytes, 6135 through 6177.
/// </summary>
public static string GetString178()
{
    string cached = cachedStrings[178];
    if (cached == null)
    {
        cached = DecodeString(178, 6135, 43);
    }

    return cached;
}

/// <summary>
/// Slot 179 spans 83 bytes, 6178 to 6260.
/// </summary>
public static string GetString179()
{
    string cached = cachedStrings[179];
    if (cached == null)
    {
        cached = DecodeString(179, 6178, 83);
    }

    return cached;
}

/// <summary>
/// Slot 180 takes five bytes, 6261 through 6265.
/// </summary>
public static string GetString180()
{
    string cached = cachedStrings[180];
    if (cached == null)
    {
        cached = DecodeString(180, 6261, 5);
    }

    return cached;
}

/// <summary>
/// Slot 181 decodes six bytes, 6266 to 6271.
/// </summary>
public static string GetString181()
{
    string cached = cachedStrings[181];
    if (cached == null)
    {
        cached = DecodeString(181, 6266, 6);
    }

    return cached;
}

/// <summary>
/// Slot 182 covers 63 bytes, 6272 through 6334.
/// </summary>
public static string GetString182()
{
    string cached = cachedStrings[182];
    if (cached == null)
    {
        cached = DecodeString(182, 6272, 63);
    }

    return cached;
}

/// <summary>
/// Slot 183 reads 89 bytes, 6335 to 6423.
/// </summary>
public static string GetString183()
{
    string cached = cachedStrings[183];
    if (cached == null)
    {
        cached = DecodeString(183, 6335, 89);
    }

    return cached;
}

/// <summary>
/// Slot 184 takes 70 bytes, 6424 through 6493.
/// </summary>
public static string GetString184()
{
    string cached = cachedStrings[184];
    if (cached == null)
    {
        cached = DecodeString(184, 6424, 70);
    }

    return cached;
}

/// <summary>
/// Slot 185 decodes 16 bytes, 6494 to 6509.
/// </summary>
public static string GetString185()
{
    string cached = cachedStrings[185];
    if (cached == null)
    {
        cached = DecodeString(185, 6494, 16);
    }

    return cached;
}

/// <summary>
/// Slot 186 decodes the next 16 bytes, 6510 through 6525.
/// </summary>
public static string GetString186()
{
    string cached = cachedStrings[186];
    if (cached == null)
    {
        cached = DecodeString(186, 6510, 16);
    }

    return cached;
}

/// <summary>
/// Slot 187 covers 18 bytes, 6526 to 6543.
/// </summary>
public static string GetString187()
{
    string cached = cachedStrings[187];
    if (cached == null)
    {
        cached = DecodeString(187, 6526, 18);
    }

    return cached;
}

/// <summary>
/// Slot 188 reads 41 bytes, 6544 through 6584.
/// </summary>
public static string GetString188()
{
    string cached = cachedStrings[188];
    if (cached == null)
    {
        cached = DecodeString(188, 6544, 41);
    }

    return cached;
}

/// <summary>
/// Slot 189 takes 31 bytes, 6585 to 6615.
/// </summary>
public static string GetString189()
{
    string cached = cachedStrings[189];
    if (cached == null)
    {
        cached = DecodeString(189, 6585, 31);
    }

    return cached;
}

/// <summary>
/// Slot 190 decodes nine bytes, 6616 through 6624.
/// </summary>
public static string GetString190()
{
    string cached = cachedStrings[190];
    if (cached == null)
    {
        cached = DecodeString(190, 6616, 9);
    }

    return cached;
}

/// <summary>
/// Slot 191 covers 19 bytes, 6625 to 6643.
/// </summary>
public static string GetString191()
{
    string cached = cachedStrings[191];
    if (cached == null)
    {
        cached = DecodeString(191, 6625, 19);
    }

    return cached;
}

/// <summary>
/// Slot 192 covers the next 19 bytes, 6644 through 6662.
/// </summary>
public static string GetString192()
{
    string cached = cachedStrings[192];
    if (cached == null)
    {
        cached = DecodeString(192, 6644, 19);
    }

    return cached;
}

/// <summary>
/// Slot 193 reads 42 bytes, 6663 to 6704.
/// </summary>
public static string GetString193()
{
    string cached = cachedStrings[193];
    if (cached == null)
    {
        cached = DecodeString(193, 6663, 42);
    }

    return cached;
}

/// <summary>
/// Slot 194 takes six bytes, 6705 through 6710.
/// </summary>
public static string GetString194()
{
    string cached = cachedStrings[194];
    if (cached == null)
    {
        cached = DecodeString(194, 6705, 6);
    }

    return cached;
}

/// <summary>
/// Slot 195 is the first of four two-byte slices in a row: bytes 6711 and 6712.
/// </summary>
public static string GetString195()
{
    string cached = cachedStrings[195];
    if (cached == null)
    {
        cached = DecodeString(195, 6711, 2);
    }

    return cached;
}

/// <summary>
/// Slot 196 uses bytes 6713 and 6714.
/// </summary>
public static string GetString196()
{
    string cached = cachedStrings[196];
    if (cached == null)
    {
        cached = DecodeString(196, 6713, 2);
    }

    return cached;
}

/// <summary>
/// Slot 197 uses bytes 6715 and 6716.
/// </summary>
public static string GetString197()
{
    string cached = cachedStrings[197];
    if (cached == null)
    {
        cached = DecodeString(197, 6715, 2);
    }

    return cached;
}

/// <summary>
/// Slot 198 uses bytes 6717 and 6718, the last of the two-byte run.
/// </summary>
public static string GetString198()
{
    string cached = cachedStrings[198];
    if (cached == null)
    {
        cached = DecodeString(198, 6717, 2);
    }

    return cached;
}

/// <summary>
/// Slot 199 decodes 17 bytes, 6719 to 6735.
/// </summary>
public static string GetString199()
{
    string cached = cachedStrings[199];
    if (cached == null)
    {
        cached = DecodeString(199, 6719, 17);
    }

    return cached;
}

/// <summary>
/// Slot 200 covers 70 bytes, 6736 through 6805.
/// </summary>
public static string GetString200()
{
    string cached = cachedStrings[200];
    if (cached == null)
    {
        cached = DecodeString(200, 6736, 70);
    }

    return cached;
}

/// <summary>
/// Slot 201 reads 28 bytes, 6806 to 6833.
/// </summary>
public static string GetString201()
{
    string cached = cachedStrings[201];
    if (cached == null)
    {
        cached = DecodeString(201, 6806, 28);
    }

    return cached;
}

/// <summary>
/// Slot 202 has the last slice, 15 bytes from 6834 through 6848, and 202 is also the highest index
/// the 203-slot cache can hold.
/// </summary>
public static string GetString202()
{
    string cached = cachedStrings[202];
    if (cached == null)
    {
        cached = DecodeString(202, 6834, 15);
    }

    return cached;
}

/// <summary>
/// Runs once, before the first use of any static member. It sets things up in the order the
/// accessors rely on: it creates the cache, then the byte array, then unmasks the bytes in place.
/// </summary>
static StringTable()
{
    // Creates 203 slots, one for each accessor from GetString0 through GetString202; all start
    // null, which marks each string as not yet decoded.
    cachedStrings = new string[203];
    // The literal bytes are masked, so the loop below must finish before DecodeString reads any
    // slice. Because this runs inside the static constructor, no accessor can get in first.
    EncodedData = new byte[]
    {
        227, 197, 193, 202, 199, 192, 226, 194, 130, 208, 197, 129, 214, 210, 192, 202, 154, 216, 202, 220, 223, 205, 156, 216, 222, 147, 210, 222, 194, 116, 7, 219, 
        170, 238, 230, 169, 226, 238, 172, 238, 235, 237, 244, 224, 166, 227, 225, 165, 200, 254, 238, 240, 234, 177, 150, 151, 223, 210, 202, 208, 196, 198, 192, 250, 
        154, 132, 143, 155, 143, 137, 47, 64, 131, 174, 161, 187, 167, 181, 181, 186, 174, 148, 136, 150, 179, 158, 140, 169, 157, 131, 159, 188, 151, 135, 183, 135, 
        175, 170, 232, 165, 175, 239, 184, 162, 178, 172, 167, 179, 167, 161, 7, 104, 187, 251, 188, 188, 254, 188, 169, 188, 190, 162, 165, 184, 179, 165, 244, 185, 
        95, 76, 73, 91, 14, 75, 73, 65, 2, 78, 85, 79, 66, 72, 4, 68, 26, 75, 89, 75, 74, 86, 78, 29, 86, 86, 16, 68, 
        88, 23, 89, 84, 122, 106, 40, 122, 111, 123, 105, 97, 107, 119, 97, 109, 40, 67, 109, 103, 111, 113, 121, 57, 123, 115, 60, 222, 179, 97, 117, 112, 54, 114, 
        122, 53, 15, 7, 72, 4, 15, 31, 13, 65, 66, 6, 12, 8, 1, 2, 68, 9, 27, 91, 30, 12, 27, 17, 8, 24, 
        82, 23, 21, 81, 19, 27, 17, 3, 43, 40, 33, 138, 253, 33, 108, 52, 98, 23, 47, 49, 41, 10, 37, 53, 122, 56, 42, 60, 63, 127, 57, 49, 
        114, 7, 63, 33, 57, 36, 59, 57, 195, 207, 136, 208, 142, 195, 205, 222, 130, 192, 213, 211, 208, 198, 215, 133, 222, 222, 152, 215, 215, 201, 217, 209, 146, 214, 
        222, 145, 228, 210, 194, 220, 254, 165, 166, 251, 235, 252, 227, 248, 240, 224, 229, 242, 203, 238, 231, 247, 245, 232, 247, 255, 234, 177, 203, 248, 240, 189, 
        199, 244, 244, 193, 253, 240, 157, 217, 198, 141, 130, 131, 183, 176, 194, 195, 200, 193, 131, 139, 129, 136, 159, 149, 140, 150, 141, 214, 220, 31, 114, 103, 
        208, 130, 147, 215, 145, 153, 163, 166, 161, 167, 175, 189, 163, 163, 226, 175, 175, 178, 230, 162, 168, 160, 183, 190, 182, 173, 177, 172, 252, 188, 180, 182, 
        179, 165, 183, 179, 187, 166, 112, 68, 70, 76, 106, 78, 88, 72, 110, 66, 83, 1, 69, 72, 75, 87, 94, 94, 86, 88, 
        90, 94, 79, 29, 86, 86, 92, 17, 70, 69, 91, 76, 111, 104, 124, 102, 46, 106, 127, 121, 193, 162, 110, 33, 97, 110, 118, 100, 
        126, 122, 107, 57, 101, 47, 38, 45, 60, 48, 51, 50, 107, 213, 164, 53, 24, 14, 27, 25, 11, 12, 24, 2, 66, 2, 12, 65, 
        8, 8, 22, 17, 31, 64, 88, 21, 31, 95, 8, 18, 2, 28, 23, 3, 23, 17, 183, 216, 43, 107, 59, 44, 110, 40, 
        37, 63, 129, 240, 96, 40, 33, 50, 37, 41, 116, 24, 55, 54, 44, 59, 57, 51, 51, 55, 49, 34, 118, 52, 59, 56, 
        218, 202, 218, 221, 199, 203, 205, 222, 239, 226, 250, 224, 244, 246, 132, 241, 213, 203, 215, 244, 223, 207, 156, 144, 146, 240, 223, 222, 196, 211, 209, 219, 
        235, 239, 233, 250, 174, 236, 227, 224, 242, 226, 242, 245, 239, 227, 229, 246, 215, 218, 194, 216, 204, 206, 195, 201, 253, 227, 255, 220, 247, 231, 203, 210, 
        143, 132, 154, 140, 136, 138, 158, 136, 140, 128, 137, 128, 161, 130, 139, 151, 136, 158, 158, 156, 140, 154, 146, 158, 155, 146, 147, 152, 53, 68, 154, 213, 
        159, 159, 133, 233, 168, 166, 166, 172, 166, 162, 224, 177, 169, 181, 228, 136, 155, 129, 153, 139, 143, 255, 136, 178, 162, 188, 157, 176, 166, 249, 144, 180, 
        94, 94, 69, 108, 79, 92, 88, 68, 76, 68, 110, 78, 84, 83, 76, 76, 84, 92, 125, 85, 91, 73, 93, 73, 91, 92, 
        94, 98, 89, 66, 70, 86, 111, 93, 109, 123, 125, 102, 99, 99, 85, 68, 83, 57, 50, 39, 43, 37, 79, 79, 85, 57, 
        62, 55, 89, 77, 65, 84, 42, 56, 38, 57, 55, 54, 73, 18, 17, 16, 23, 66, 33, 32, 79, 7, 4, 89, 39, 84, 
        33, 80, 57, 76, 73, 84, 76, 61, 72, 57, 95, 71, 54, 71, 55, 90, 77, 54, 123, 14, 101, 126, 10, 125, 124, 15, 
        119, 2, 116, 4, 127, 118, 119, 8, 27, 1, 25, 11, 15, 113, 8, 50, 34, 60, 29, 48, 38, 121, 6, 48, 220, 194, 
        220, 135, 252, 202, 223, 194, 215, 209, 195, 196, 213, 137, 237, 198, 213, 213, 203, 151, 202, 208, 204, 210, 223, 210, 192, 156, 152, 199, 218, 210, 199, 202, 210, 200, 
        220, 222, 211, 217, 205, 211, 207, 204, 199, 215, 219, 214, 223, 215, 222, 205, 219, 204, 200, 179, 226, 225, 255, 246, 228, 242, 231, 230, 131, 133, 129, 138, 135, 128, 
        204, 165, 170, 217, 141, 140, 220, 148, 151, 160, 168, 169, 183, 171, 222, 209, 144, 146, 149, 206, 205, 204, 214, 167, 134, 154, 179, 174, 171, 189, 161, 239, 162, 184, 
        167, 181, 175, 225, 189, 247, 254, 131, 235, 166, 248, 170, 254, 247, 167, 236, 175, 250, 145, 159, 151, 147, 145, 152, 90, 66, 88, 76, 66, 70, 66, 72, 2, 79, 73, 82, 
        82, 72, 116, 76, 74, 94, 84, 80, 80, 90, 28, 70, 2, 9, 118, 0, 75, 23, 71, 21, 200, 188, 40, 114, 63, 53, 66, 61, 
        127, 35, 112, 116, 104, 115, 107, 118, 58, 217, 175, 57, 125, 122, 112, 121, 115, 51, 107, 35, 107, 55, 121, 90, 57, 38, 72, 18, 94, 85, 42, 92, 31, 67, 19, 65, 
        164, 208, 68, 30, 75, 6, 88, 28, 26, 22, 26, 20, 17, 26, 31, 2, 86, 181, 195, 85, 49, 121, 53, 105, 56, 140, 225, 44, 49, 0, 50, 36, 
        39, 53, 100, 32, 52, 123, 10, 60, 40, 54, 40, 125, 41, 99, 106, 23, 103, 42, 116, 38, 138, 105, 31, 137, 193, 196, 145, 214, 147, 222, 229, 207, 
        134, 194, 200, 133, 215, 212, 220, 220, 210, 208, 134, 157, 201, 131, 205, 145, 226, 216, 196, 218, 249, 228, 228, 224, 234, 252, 172, 79, 53, 163, 251, 176, 251, 167, 
        247, 240, 248, 255, 241, 239, 247, 236, 245, 242, 252, 246, 227, 177, 84, 32, 180, 238, 216, 150, 200, 132, 143, 156, 141, 158, 194, 33, 87, 193, 37, 70, 150, 128, 
        155, 219, 156, 156, 222, 147, 147, 142, 210, 167, 159, 129, 153, 132, 155, 153, 163, 175, 187, 233, 181, 252, 246, 131, 242, 190, 224, 172, 4, 117, 7, 68, 168, 190, 
        185, 249, 186, 186, 176, 253, 162, 188, 188, 18, 123, 176, 187, 187, 69, 11, 83, 25, 20, 97, 28, 80, 2, 78, 226, 147, 107, 102, 126, 100, 104, 106, 
        24, 109, 81, 79, 83, 112, 83, 67, 98, 84, 64, 94, 64, 21, 110, 110, 123, 97, 103, 117, 99, 45, 103, 111, 32, 98, 103, 106, 102, 108, 117, 59, 
        124, 124, 62, 124, 115, 114, 96, 119, 117, 127, 119, 115, 117, 102, 74, 67, 30, 12, 28, 79, 9, 31, 16, 12, 18, 4, 21, 78, 74, 21, 8, 30, 
        8, 24, 12, 30, 14, 9, 27, 3, 31, 81, 21, 24, 26, 85, 41, 62, 58, 63, 47, 60, 24, 34, 50, 44, 51, 46, 42, 46, 
        32, 54, 54, 152, 245, 55, 59, 62, 47, 125, 54, 54, 112, 60, 57, 51, 49, 57, 197, 206, 204, 192, 200, 198, 207, 196, 205, 208, 208, 200, 213, 211, 197, 214, 154, 194, 
        152, 207, 219, 205, 217, 217, 211, 192, 198, 212, 196, 222, 210, 220, 233, 234, 235, 224, 77, 60, 226, 224, 227, 239, 236, 224, 166, 227, 225, 233, 186, 223, 221, 212, 
        234, 237, 245, 94, 51, 253, 247, 228, 250, 248, 231, 181, 142, 142, 132, 201, 186, 128, 156, 130, 145, 140, 140, 136, 130, 163, 188, 163, 192, 219, 187, 170, 168, 197, 
        220, 179, 157, 211, 131, 148, 214, 135, 129, 145, 165, 235, 173, 177, 190, 160, 190, 185, 163, 177, 250, 225, 165, 134, 166, 183, 191, 251, 173, 183, 254, 175, 174, 178, 
        171, 182, 179, 165, 185, 131, 187, 165, 69, 102, 73, 89, 14, 76, 94, 72, 67, 3, 76, 64, 6, 83, 75, 85, 85, 92, 74, 88, 88, 252, 145, 92, 18, 86, 94, 17, 
        67, 89, 20, 69, 120, 100, 113, 108, 109, 123, 99, 45, 102, 102, 32, 83, 99, 113, 109, 113, 54, 59, 118, 118, 62, 122, 114, 61, 103, 125, 113, 49, 112, 118, 121, 124, 
        6, 2, 9, 71, 78, 46, 14, 31, 7, 67, 15, 65, 5, 21, 1, 4, 90, 14, 22, 89, 14, 13, 19, 4, 23, 16, 4, 30, 
        86, 14, 84, 3, 63, 46, 36, 63, 43, 111, 45, 109, 43, 45, 52, 36, 40, 51, 37, 55, 54, 52, 118, 31, 63, 51, 40, 60, 114, 38, 62, 113, 56, 62, 34, 48, 
        198, 238, 196, 137, 222, 221, 195, 212, 199, 192, 212, 206, 134, 201, 193, 198, 223, 200, 209, 205, 223, 159, 221, 209, 146, 222, 213, 223, 217, 196, 148, 192, 228, 171, 230, 224, 248, 234, 224, 173, 242, 226, 242, 224, 166, 230, 244, 234, 227, 250, 234, 185, 251, 243, 188, 201, 253, 227, 255, 226, 249, 251, 253, 241, 
        196, 203, 171, 155, 139, 142, 204, 152, 140, 140, 192, 152, 198, 145, 145, 128, 150, 141, 157, 217, 159, 223, 149, 147, 134, 150, 158, 133, 151, 133, 152, 154, 228, 153, 173, 191, 167, 187, 236, 142, 176, 166, 161, 179, 230, 162, 170, 229, 136, 190, 174, 176, 170, 144, 191, 168, 160, 161, 185, 18, 101, 247, 161, 187, 
        10, 78, 90, 91, 65, 93, 12, 68, 76, 70, 83, 81, 67, 85, 69, 65, 85, 104, 81, 25, 79, 74, 89, 89, 241, 128, 16, 80, 90, 80, 91, 21, 107, 43, 101, 108, 106, 102, 
        109, 126, 34, 102, 110, 33, 99, 107, 36, 104, 117, 127, 125, 117, 113, 51, 60, 104, 97, 114, 48, 85, 115, 100, 124, 116, 9, 14, 26, 73, 70, 44, 24, 31, 14, 72, 58, 72, 72, 71, 33, 11, 12, 184, 213, 24, 94, 26, 16, 93, 27, 29, 
        22, 30, 4, 26, 17, 85, 43, 107, 5, 8, 20, 14, 30, 28, 98, 51, 33, 51, 39, 103, 53, 48, 63, 123, 52, 54, 126, 45, 57, 43, 59, 32, 53, 60, 57, 36, 122, 111, 138, 230, 
        199, 205, 203, 195, 195, 222, 130, 196, 197, 207, 101, 14, 214, 204, 217, 212, 203, 244, 223, 204, 221, 206, 247, 215, 217, 215, 223, 212, 221, 218, 249, 198, 201, 211, 207, 221, 221, 173, 214, 236, 240, 238, 203, 230, 244, 165, 183, 187, 221, 253, 
        247, 249, 245, 254, 251, 252, 227, 177, 165, 211, 164, 165, 196, 203, 165, 136, 154, 138, 158, 132, 131, 143, 192, 162, 137, 137, 144, 128, 130, 143, 151, 180, 191, 165, 189, 175, 163, 221, 164, 158, 134, 152, 185, 148, 186, 136, 189, 187, 
        184, 174, 191, 128, 131, 153, 129, 147, 151, 231, 144, 170, 170, 180, 149, 184, 174, 255, 241, 253, 145, 166, 162, 167, 183, 164, 244, 177, 79, 11, 70, 64, 88, 74, 64, 96, 99, 121, 127, 98, 83, 85, 82, 68, 116, 82, 78, 92, 82, 96, 
        113, 92, 87, 64, 68, 67, 87, 122, 117, 111, 85, 72, 125, 123, 120, 110, 66, 100, 116, 102, 108, 94, 85, 98, 103, 112, 116, 127, 121, 107, 119, 126, 95, 104, 96, 101, 113, 98, 
        54, 63, 96, 103, 11, 6, 7, 26, 78, 29, 9, 14, 22, 12, 19, 72, 43, 38, 62, 36, 40, 42, 88, 45, 17, 15, 19, 48, 19, 3, 80, 92, 86, 52, 1, 7, 60, 42, 
        59, 105, 42, 42, 108, 35, 43, 53, 37, 45, 102, 111, 54, 32, 57, 46, 40, 60, 44, 62, 63, 52, 145, 224, 62, 120, 17, 37, 33, 37, 197, 230, 233, 243, 239, 253, 253, 141, 
        246, 204, 208, 206, 235, 198, 212, 133, 151, 155, 251, 204, 204, 201, 221, 206, 146, 215, 213, 145, 216, 222, 194, 208, 230, 171, 160, 238, 252, 250, 252, 226, 171, 206, 193, 219, 
        217, 196, 241, 247, 236, 250, 235, 215, 247, 233, 249, 241, 223, 210, 202, 206, 213, 226, 230, 227, 139, 152, 166, 128, 152, 138, 128, 178, 153, 211, 157, 193, 203, 199, 
        176, 138, 138, 148, 181, 152, 142, 223, 135, 204, 200, 195, 222, 210, 213, 212, 137, 213, 167, 235, 231, 233, 181, 253, 246, 253, 236, 224, 227, 226, 187, 231, 169, 134, 
        175, 169, 174, 184, 173, 255, 184, 184, 190, 243, 132, 190, 166, 184, 167, 186, 70, 66, 76, 100, 111, 117, 109, 127, 115, 3, 116, 78, 86, 72, 105, 68, 74, 27, 21, 25, 
        125, 74, 78, 75, 83, 64, 16, 85, 83, 91, 20, 97, 101, 123, 103, 122, 97, 99, 101, 105, 80, 102, 118, 104, 114, 39, 106, 106, 58, 124, 109, 120, 108, 123, 223, 174, 50, 118, 
        124, 49, 98, 126, 100, 122, 74, 8, 7, 7, 78, 3, 13, 30, 66, 0, 21, 19, 16, 6, 23, 69, 82, 13, 29, 11, 94, 26, 14, 15, 29, 1, 21, 2, 95, 89, 32, 26, 
        58, 36, 5, 40, 62, 111, 97, 109, 3, 48, 38, 32, 42, 51, 43, 17, 53, 43, 55, 20, 63, 47, 124, 112, 114, 5, 53, 35, 51, 51, 53, 5, 195, 216, 220, 200, 221, 143, 213, 141, 212, 198, 210, 196, 194, 198, 215, 232, 251, 225, 249, 235, 239, 159, 232, 210, 194, 220, 253, 208, 198, 151, 153, 149, 218, 226, 251, 253, 239, 252, 172, 244, 
        162, 245, 229, 243, 227, 227, 229, 246, 206, 244, 232, 246, 211, 254, 236, 189, 80, 36, 176, 193, 255, 228, 224, 244, 153, 203, 192, 166, 158, 138, 130, 190, 150, 145, 133, 132, 146, 170, 133, 149, 193, 219, 153, 151, 157, 151, 147, 221, 151, 128, 132, 152, 155, 150, 144, 154, 234, 184, 161, 233, 160, 160, 236, 171, 171, 164, 181, 179, 167, 238, 144, 170, 170, 180, 149, 184, 174, 255, 30, 106, 242, 133, 181, 163, 179, 179, 181, 166, 
        10, 3, 77, 90, 90, 70, 65, 76, 70, 66, 83, 1, 86, 72, 86, 5, 87, 90, 86, 67, 95, 81, 93, 29, 93, 19, 84, 84, 22, 120, 68, 80, 100, 88, 124, 123, 107, 106, 
        120, 64, 99, 115, 41, 114, 99, 100, 112, 106, 104, 59, 99, 41, 99, 37, 60, 113, 126, 114, 125, 112, 114, 118, 103, 53, 17, 90, 21, 73, 172, 216, 76, 14, 13, 13, 6, 8, 
        20, 10, 5, 23, 90, 0, 74, 67, 56, 78, 1, 93, 1, 95, 80, 37, 57, 39, 59, 38, 5, 7, 1, 13, 17, 28, 25, 15, 6, 10, 22, 8, 2, 2, 27, 13, 31, 18, 
        31, 17, 10, 11, 19, 13, 29, 0, 31, 29, 31, 19, 11, 6, 255, 233, 236, 224, 248, 230, 232, 232, 253, 235, 229, 232, 225, 233, 240, 232, 251, 225, 249, 235, 239, 159, 232, 210, 194, 220, 253, 208, 198, 151, 153, 149, 222, 228, 248, 230, 253, 224, 224, 228, 230, 215, 239, 241, 233, 244, 235, 233, 243, 255, 204, 246, 238, 240, 239, 242, 254, 250, 244, 177, 243, 251, 180, 246, 133, 133, 156, 134, 156, 129, 131, 205, 135, 144, 192, 133, 131, 138, 133, 150, 147, 154, 156, 150, 222, 143, 153, 140, 135, 150, 51, 64, 153, 215, 155, 213, 171, 165, 175, 166, 189, 187, 163, 237, 178, 162, 178, 160, 230, 149, 161, 179, 179, 175, 248, 241, 179, 186, 178, 178, 161, 243, 180, 180, 246, 228, 244, 163, 233, 130, 
        90, 93, 71, 76, 73, 94, 2, 80, 69, 81, 71, 85, 69, 65, 85, 72, 17, 23, 106, 80, 76, 82, 127, 82, 64, 17, 69, 82, 87, 65, 101, 121, 40, 41, 46, 124, 105, 110, 118, 108, 114, 100, 117, 39, 127, 53, 103, 33, 56, 98, 47, 98, 60, 109, 103, 125, 100, 126, 101, 55, 214, 162, 74, 8, 26, 12, 15, 29, 76, 22, 80, 89, 38, 83, 27, 71, 23, 69, 184, 204, 88, 26, 17, 17, 26, 20, 0, 30, 17, 3, 86, 12, 71, 79, 12, 121, 53, 105, 61, 52, 120, 48, 110, 99, 130, 246, 102, 3, 1, 22, 18, 30, 27, 17, 17, 13, 57, 43, 59, 39, 112, 53, 51, 36, 60, 60, 
        208, 196, 136, 197, 207, 143, 207, 223, 199, 194, 195, 200, 101, 20, 202, 133, 146, 205, 221, 203, 158, 218, 206, 207, 221, 193, 213, 194, 159, 153, 252, 253, 176, 230, 229, 179, 253, 252, 172, 246, 178, 254, 160, 250, 183, 189, 194, 180, 231, 187, 235, 203, 251, 233, 245, 233, 178, 253, 255, 177, 230, 226, 240, 250, 202, 136, 154, 140, 143, 157, 204, 136, 142, 195, 180, 142, 150, 136, 151, 138, 150, 146, 156, 213, 222, 158, 143, 62, 95, 211, 129, 132, 147, 215, 154, 154, 234, 184, 173, 233, 173, 174, 161, 175, 171, 
        0, 115, 225, 168, 166, 160, 164, 250, 190, 182, 249, 187, 179, 252, 173, 160, 188, 169, 180, 181, 163, 187, 251, 10, 123, 90, 92, 75, 77, 77, 13, 65, 76, 78, 1, 228, 140, 96, 76, 76, 82, 92, 80, 76, 31, 89, 83, 18, 64, 85, 82, 66, 88, 70, 80, 121, 201, 179, 41, 97, 47, 111, 98, 108, 35, 117, 111, 103, 39, 103, 96, 118, 127, 121, 57, 115, 
        220, 189, 110, 50, 116, 98, 112, 120, 115, 113, 59, 57, 14, 72, 10, 28, 10, 13, 31, 13, 13, 64, 26, 86, 26, 68, 1, 31, 91, 3, 72, 3, 95, 15, 24, 17, 7, 31, 3, 19, 4, 84, 17, 47, 39, 104, 61, 43, 61, 62, 40, 44, 44, 122, 97, 55, 50, 33, 33, 59, 41, 55, 55, 126, 55, 41, 56, 49, 60, 35, 113, 50, 56, 58, 49, 
        
        207, 139, 250, 204, 216, 198, 216, 141, 208, 198, 195, 201, 199, 221, 103, 22, 154, 206, 214, 153, 205, 218, 223, 201, 221, 193, 158, 255, 217, 151, 199, 208, 170, 251, 253, 237, 231, 234, 254, 226, 236, 163, 230, 232, 236, 230, 246, 165, 246, 250, 235, 185, 253, 240, 243, 239, 246, 246, 254, 240, 242, 246, 231, 181, 137, 132, 133, 153, 143, 157, 152, 132, 134, 130, 147, 219, 198, 171, 133, 150, 218, 152, 141, 139, 136, 158, 143, 221, 150, 150, 156, 209, 162, 152, 132, 154, 185, 164, 164, 160, 170, 239, 162, 162, 
        226, 176, 165, 225, 182, 178, 160, 172, 191, 169, 183, 183, 254, 188, 179, 179, 180, 186, 183, 164, 164, 182, 166, 239, 10, 103, 73, 90, 14, 76, 89, 95, 84, 66, 83, 1, 72, 72, 4, 86, 95, 27, 72, 76, 90, 86, 89, 79, 93, 93, 16, 82, 87, 91, 87, 64, 102, 106, 122, 51, 46, 93, 105, 123, 107, 119, 32, 101, 99, 116, 108, 108, 96, 116, 56, 117, 127, 108, 60, 113, 209, 190, 126, 116, 119, 100, 
        52, 113, 15, 75, 5, 6, 10, 10, 0, 2, 66, 7, 5, 65, 10, 6, 23, 69, 25, 14, 10, 15, 31, 12, 82, 6, 66, 14, 80, 18, 3, 5, 2, 20, 57, 107, 38, 38, 110, 60, 41, 109, 38, 42, 34, 52, 44, 38, 54, 42, 52, 123, 59, 54, 51, 48, 124, 49, 145, 
        
        254, 62, 52, 55, 36, 116, 49, 207, 139, 197, 198, 202, 202, 192, 194, 152, 131, 197, 211, 199, 201, 132, 193, 223, 214, 217, 202, 215, 222, 216, 210, 193, 147, 196, 195, 215, 218, 219, 198, 170, 251, 233, 251, 239, 175, 222, 232, 244, 234, 244, 175, 166, 203, 229, 246, 186, 248, 237, 235, 232, 254, 239, 189, 246, 246, 252, 177, 194, 248, 228, 250, 153, 132, 132, 128, 138, 207, 159, 46, 79, 195, 140, 128, 149, 199, 137, 144, 159, 136, 140, 139, 159, 145, 210, 175, 151, 133, 153, 133, 214, 147, 145, 134, 162, 162, 178, 166, 
        238, 163, 163, 190, 226, 166, 164, 168, 160, 174, 167, 172, 181, 168, 248, 234, 154, 241, 167, 237, 175, 243, 160, 184, 179, 173, 181, 166, 10, 79, 77, 9, 94, 70, 95, 89, 67, 3, 79, 1, 80, 66, 86, 64, 94, 90, 24, 87, 81, 31, 79, 88, 18, 67, 69, 85, 95, 82, 70, 90, 100, 43, 107, 123, 107, 110, 126, 35, 80, 102, 118, 104, 114, 61, 36, 231, 154, 189, 56, 96, 62, 100, 44, 96, 50, 118, 98, 99, 121, 101, 113, 102, 74, 6, 171, 200, 29, 79, 8, 8, 66, 49, 5, 23, 15, 19, 68, 77, 12, 30, 10, 89, 27, 19, 92, 25, 23, 7, 17, 29, 26, 18, 
        93, 91, 14, 14, 5, 115, 110, 52, 124, 48, 57, 114, 61, 97, 102, 133, 243, 101, 122, 61, 55, 43, 51, 62, 124, 49, 59, 49, 34, 52, 2, 56, 36, 58, 217, 196, 196, 192, 202, 149, 140, 214, 146, 153, 238, 145, 219, 135, 212, 208, 212, 207, 215, 202, 158, 151, 223, 216, 222, 215, 209, 145, 205, 134, 201, 149, 231, 162, 168, 169, 76, 56, 172, 173, 225, 236, 244, 224, 245, 167, 255, 183, 160, 221, 170, 228, 190, 254, 188, 230, 161, 169, 214, 163, 235, 183, 249, 198, 143, 203, 135, 132, 135, 155, 133, 136, 144, 140, 142, 193, 
        157, 215, 222, 171, 202, 134, 216, 137, 139, 145, 136, 146, 129, 211, 129, 132, 147, 215, 145, 153, 234, 191, 173, 187, 188, 170, 162, 162, 226, 173, 175, 225, 168, 162, 167, 160, 169, 178, 172, 184, 254, 247, 189, 253, 191, 182, 190, 190, 165, 
        
        247, 176, 176, 10, 80, 25, 19, 30, 1, 15, 14, 95, 3, 77, 1, 66, 66, 72, 5, 74, 87, 89, 87, 81, 31, 88, 88, 18, 64, 69, 66, 22, 65, 81, 86, 99, 101, 103, 122, 39, 53, 44, 95, 103, 117, 105, 117, 38, 113, 101, 37, 119, 216, 185, 106, 62, 109, 223, 188, 98, 122, 116, 126, 56, 89, 123, 53, 25, 14, 72, 10, 15, 2, 14, 4, 161, 208, 64, 15, 7, 3, 5, 69, 31, 21, 88, 28, 18, 95, 12, 15, 29, 10, 21, 18, 2, 24, 90, 85, 98, 39, 41, 58, 110, 44, 35, 
        
        34, 48, 39, 37, 47, 39, 35, 37, 54, 122, 56, 55, 52, 46, 62, 46, 41, 59, 55, 49, 34, 118, 38, 33, 48, 206, 202, 218, 198, 192, 143, 207, 194, 207, 204, 128, 196, 213, 211, 197, 199, 219, 213, 145, 151, 235, 235, 241, 157, 201, 131, 205, 145, 150, 117, 3, 149, 170, 228, 250, 224, 233, 234, 226, 173, 178, 175, 176, 161, 187, 167, 255, 180, 231, 161, 184, 220, 190, 228, 174, 167, 212, 163, 237, 177, 182, 217, 180, 238, 217, 209, 174, 217, 147, 168, 137, 130, 144, 145, 133, 135, 131, 149, 129, 139, 153, 146, 153, 154, 151, 60, 79, 147, 200, 
        211, 162, 148, 128, 158, 128, 213, 164, 164, 232, 168, 173, 170, 188, 185, 1, 112, 224, 173, 167, 180, 228, 166, 181, 180, 170, 189, 187, 177, 189, 185, 179, 160, 240, 178, 185, 186, 164, 180, 88, 95, 65, 77, 79, 92, 22, 13, 101, 70, 79, 83, 84, 66, 66, 64, 72, 94, 86, 90, 87, 94, 88, 82, 18, 86, 94, 17, 99, 99, 121, 21, 113, 59, 117, 41, 38, 88, 75, 94, 58, 55, 44, 33, 67, 87, 87, 66, 32, 96, 41, 100, 55, 100, 46, 96, 40, 51, 115, 126, 121, 101, 112, 112, 4, 10, 12, 8, 29, 79, 15, 2, 15, 19, 1, 19, 
        18, 14, 0, 4, 9, 91, 30, 16, 20, 30, 24, 28, 1, 83, 19, 30, 24, 87, 24, 20, 57, 107, 43, 38, 33, 61, 40, 40, 44, 34, 36, 32, 53, 103, 32, 32, 54, 123, 40, 43, 49, 38, 57, 62, 38, 60, 31, 35, 63, 48, 49, 59, 
        
        138, 194, 198, 221, 203, 221, 194, 194, 130, 158, 128, 228, 134, 220, 148, 159, 252, 136, 197, 153, 158, 241, 156, 198, 131, 137, 246, 130, 203, 151, 148, 119, 61, 171, 168, 234, 225, 251, 237, 173, 225, 236, 237, 241, 231, 245, 240, 236, 254, 250, 184, 226, 172, 165, 172, 179, 177, 176, 179, 236, 182, 250, 239, 166, 
        151, 203, 200, 193, 188, 138, 154, 132, 145, 130, 146, 219, 198, 181, 129, 147, 147, 143, 216, 149, 155, 154, 220, 158, 157, 156, 130, 149, 147, 153, 149, 145, 171, 184, 232, 170, 161, 161, 236, 169, 171, 165, 165, 179, 163, 169, 167, 172, 187, 168, 248, 189, 187, 255, 180, 188, 161, 167, 177, 241, 173, 231, 238, 147, 
        
        25, 86, 8, 68, 14, 74, 66, 13, 82, 79, 65, 79, 82, 70, 4, 92, 26, 64, 9, 3, 120, 12, 65, 29, 95, 19, 85, 95, 22, 84, 91, 65, 107, 37, 94, 108, 124, 102, 106, 100, 97, 98, 100, 110, 60, 39, 97, 107, 58, 96, 40, 100, 62, 111, 105, 115, 102, 124, 99, 49, 114, 114, 52, 118, 5, 5, 28, 27, 1, 3, 
        76, 63, 7, 21, 9, 21, 70, 11, 1, 0, 90, 23, 25, 10, 94, 28, 19, 18, 0, 23, 21, 31, 23, 19, 21, 6, 106, 30, 28, 4, 110, 54, 108, 33, 35, 99, 35, 46, 50, 38, 100, 55, 63, 58, 52, 60, 45, 127, 116, 97, 114, 98, 112, 50, 59, 126, 122, 27, 
        
        197, 217, 220, 204, 142, 203, 201, 193, 130, 211, 210, 206, 223, 194, 199, 209, 213, 155, 133, 153, 208, 208, 206, 201, 215, 147, 212, 212, 150, 212, 193, 212, 238, 249, 75, 36, 237, 250, 224, 236, 162, 214, 212, 204, 168, 167, 199, 234, 244, 237, 253, 235, 249, 250, 242, 254, 251, 242, 176, 242, 249, 249, 180, 240, 
        134, 203, 134, 134, 156, 155, 137, 205, 144, 134, 129, 141, 220, 199, 159, 213, 192, 203, 214, 218, 221, 220, 129, 63, 66, 211, 216, 152, 152, 145, 155, 135, 167, 170, 188, 160, 184, 160, 229, 227, 129, 172, 180, 160, 252, 231, 191, 245, 167, 251, 248, 27, 
        
        105, 255, 252, 179, 187, 165, 181, 189, 246, 172, 229, 168, 107, 93, 65, 90, 65, 21, 12, 105, 75, 85, 73, 69, 79, 67, 69, 5, 95, 85, 24, 66, 14, 66, 28, 78, 87, 80, 68, 94, 68, 82, 71, 21, 34, 95, 103, 121, 97, 124, 99, 97, 107, 103, 115, 33, 115, 105, 109, 97, 117, 104, 56, 106, 119, 113, 60, 120, 97, 112, 113, 125, 121, 121, 
        113, 102, 81, 75, 13, 5, 78, 28, 9, 14, 22, 12, 18, 65, 16, 6, 68, 0, 20, 91, 59, 22, 19, 26, 18, 9, 19, 1, 25, 30, 5, 94, 90, 48, 38, 107, 28, 38, 62, 32, 63, 34, 46, 42, 36, 97, 40, 40, 100, 54, 63, 123, 40, 44, 58, 48, 124, 62, 32, 54, 49, 35, 
        118, 127, 34, 48, 
        
        216, 139, 205, 219, 220, 192, 222, 200, 209, 138, 142, 242, 195, 135, 199, 215, 223, 218, 202, 214, 208, 159, 199, 141, 207, 147, 212, 212, 150, 204, 133, 200, 170, 248, 237, 234, 250, 224, 254, 232, 241, 173, 210, 228, 240, 238, 240, 165, 232, 254, 251, 241, 255, 229, 95, 46, 178, 246, 252, 177, 194, 248, 228, 250, 153, 132, 
        132, 128, 138, 213, 204, 190, 135, 128, 148, 142, 148, 199, 138, 138, 218, 152, 138, 156, 159, 155, 147, 199, 210, 163, 130, 132, 147, 149, 149, 213, 174, 174, 232, 167, 187, 170, 186, 162, 226, 160, 175, 175, 230, 5, 111, 129, 179, 173, 177, 189, 183, 173, 252, 184, 188, 243, 163, 180, 181, 163, 187, 167, 
        
        79, 88, 234, 146, 14, 78, 79, 89, 75, 85, 65, 69, 73, 7, 12, 85, 91, 72, 87, 25, 10, 31, 254, 138, 18, 118, 94, 17, 100, 82, 66, 92, 126, 34, 38, 74, 123, 125, 122, 108, 113, 35, 100, 100, 106, 39, 80, 106, 106, 116, 107, 118, 114, 118, 120, 39, 50, 125, 127, 49, 101, 114, 52, 101, 31, 
        
        15, 1, 12, 28, 0, 2, 77, 1, 12, 14, 7, 15, 0, 17, 23, 27, 9, 66, 89, 61, 10, 14, 11, 19, 0, 80, 21, 19, 27, 84, 33, 37, 59, 39, 58, 33, 35, 37, 41, 120, 99, 35, 32, 34, 38, 100, 62, 106, 38, 120, 52, 114, 127, 44, 47, 59, 61, 51, 56, 38, 
        54, 56, 48, 
        
        217, 139, 203, 200, 202, 206, 140, 214, 147, 222, 128, 204, 134, 143, 208, 204, 202, 212, 152, 155, 197, 141, 193, 159, 155, 157, 243, 196, 196, 193, 213, 198, 170, 239, 237, 229, 174, 219, 227, 253, 237, 240, 239, 237, 239, 227, 190, 165, 200, 254, 238, 240, 234, 191, 242, 242, 178, 240, 255, 255, 229, 242, 230, 227, 
        
        41, 88, 200, 133, 143, 207, 143, 130, 140, 133, 137, 134, 147, 149, 133, 134, 147, 56, 75, 151, 222, 154, 146, 221, 151, 159, 208, 133, 159, 135, 155, 213, 232, 233, 230, 138, 187, 189, 186, 172, 177, 249, 224, 141, 
        
        5, 106, 170, 160, 187, 168, 248, 189, 187, 255, 177, 178, 182, 182, 188, 190, 236, 247, 134, 176, 
        92, 66, 92, 9, 74, 74, 95, 69, 75, 89, 79, 1, 74, 70, 4, 70, 72, 94, 89, 90, 87, 252, 143, 83, 18, 27, 70, 84, 68, 23, 81, 71, 120, 100, 122, 108, 125, 38, 34, 65, 
        193, 174, 110, 100, 103, 116, 36, 97, 127, 59, 117, 118, 122, 122, 112, 114, 40, 51, 107, 33, 107, 55, 119, 
        
        96, 24, 29, 9, 26, 66, 79, 23, 92, 88, 45, 80, 28, 70, 2, 8, 0, 23, 30, 22, 13, 17, 12, 7, 79, 15, 93, 92, 81, 17, 5, 1, 5, 37, 107, 51, 121, 51, 111, 47, 56, 48, 53, 33, 50, 102, 52, 33, 101, 62, 50, 58, 44, 52, 62, 
        
        46, 50, 60, 115, 51, 62, 56, 119, 32, 39, 203, 198, 199, 218, 142, 221, 201, 206, 214, 204, 211, 143, 221, 151, 217, 133, 217, 206, 202, 207, 223, 204, 156, 211, 221, 147, 195, 212, 150, 211, 221, 215, 255, 225, 233, 251, 225, 225, 172, 
        238, 237, 238, 239, 161, 234, 68, 41, 235, 255, 250, 235, 185, 250, 250, 188, 240, 253, 247, 245, 253, 249, 183, 228, 244, 152, 138, 200, 135, 129, 207, 159, 130, 128, 145, 133, 130, 135, 149, 131, 132, 136, 219, 170, 156, 136, 150, 136, 221, 218, 
        158, 51, 80, 142, 158, 153, 154, 234, 176, 249, 243, 128, 255, 177, 237, 182, 177, 161, 172, 169, 180, 228, 183, 191, 184, 172, 182, 173, 246, 231, 253, 190, 178, 163, 241, 181, 162, 166, 163, 75, 
        
        88, 8, 77, 75, 67, 12, 121, 77, 83, 79, 82, 73, 75, 77, 65, 26, 87, 89, 74, 30, 82, 73, 88, 65, 71, 66, 80, 88, 23, 64, 90, 110, 106, 123, 39, 75, 99, 44, 106, 112, 118, 112, 110, 38, 105, 
        107, 37, 105, 126, 56, 105, 107, 123, 115, 61, 113, 97, 117, 112, 100, 44, 52, 121, 11, 24, 72, 5, 
        
        173, 194, 2, 8, 3, 16, 64, 18, 3, 71, 7, 10, 20, 8, 29, 11, 8, 30, 14, 18, 28, 83, 3, 24, 24, 87, 21, 18, 56, 62, 56, 40, 
        
        60, 97, 9, 41, 43, 37, 41, 34, 47, 40, 55, 101, 105, 31, 98, 121, 48, 54, 50, 58, 
        39, 61, 63, 113, 50, 50, 58, 33, 216, 196, 136, 205, 203, 195, 140, 110, 3, 209, 197, 192, 136, 226, 192, 204, 220, 210, 219, 208, 209, 204, 156, 142, 
        
        246, 137, 144, 227, 211, 193, 221, 193, 170, 239, 237, 250, 230, 230, 246, 226, 162, 239, 225, 161, 229, 245, 225, 228, 249, 242, 91, 42, 240, 191, 180, 235, 247, 225, 176, 244, 228, 229, 251, 231, 
        
        143, 152, 193, 199, 171, 139, 133, 139, 139, 128, 137, 142, 149, 199, 215, 161, 192, 219, 131, 201, 131, 223, 145, 156, 129, 146, 131, 209, 147, 153, 212, 55, 97, 176, 249, 180, 12, 116, 224, 237, 175, 162, 180, 164, 180, 174, 165, 169, 250, 25, 115, 162, 234, 162, 30, 102, 169, 225, 173, 241, 20, 96, 
        
        244, 177, 75, 95, 71, 90, 14, 84, 31, 80, 12, 3, 8, 90, 22, 90, 4, 70, 85, 85, 24, 88, 82, 75, 73, 79, 83, 19, 85, 66, 66, 94, 89, 84, 110, 106, 36, 41, 99, 110, 126, 110, 99, 103, 97, 114, 38, 98, 106, 37, 89, 116, 117, 124, 112, 107, 125, 111, 123, 124, 99, 56, 
        
        212, 190, 52, 118, 5, 7, 9, 11, 1, 29, 13, 9, 13, 17, 5, 18, 70, 3, 1, 69, 53, 11, 29, 23, 45, 11, 14, 24, 23, 7, 61, 16, 6, 87, 92, 58, 14, 41, 4, 96, 
        
        53, 127, 49, 109, 39, 39, 41, 39, 47, 36, 45, 42, 41, 123, 44, 60, 48, 156, 241, 60, 60, 115, 37, 63, 118, 52, 59, 59, 222, 196, 218, 199, 193, 143, 221, 216, 199, 131, 242, 196, 208, 206, 208, 133, 212, 212, 152, 201, 
        203, 219, 211, 157, 215, 203, 196, 195, 195, 222, 198, 155, 
        218, 234, 250, 232, 174, 249, 233, 255, 238, 236, 243, 187, 166, 202, 229, 246, 251, 187, 225, 185, 251, 242, 236, 241, 243, 233, 241, 252, 255, 242, 250, 225, 
        
        133, 203, 10, 111, 124, 207, 46, 70, 175, 140, 147, 149, 148, 134, 150, 197, 151, 154, 139, 152, 222, 143, 147, 143, 210, 144, 159, 159, 144, 158, 147, 128, 184, 170, 171, 160, 13, 124, 162, 237, 166, 166, 224, 183, 175, 180, 176, 164, 24, 96, 
        
        244, 249, 177, 255, 189, 190, 166, 186, 166, 176, 246, 154, 181, 166, 75, 
        88, 8, 76, 64, 15, 122, 68, 81, 74, 66, 72, 74, 78, 64, 68, 94, 20, 127, 75, 253, 158, 90, 84, 81, 92, 67, 17, 82, 82, 20, 89, 107, 43, 126, 96, 125, 123, 109, 35, 81, 106, 32, 111, 105, 39, 104, 106, 105, 59, 110, 124, 109, 63, 121, 115, 50, 124, 100, 99, 119, 100, 
        
        52, 99, 3, 24, 28, 8, 29, 85, 76, 32, 3, 16, 1, 65, 31, 71, 1, 8, 10, 23, 25, 3, 31, 18, 21, 24, 28, 7, 31, 81, 148, 241, 230, 85, 136, 224, 5, 38, 61, 59, 62, 44, 48, 99, 45, 32, 53, 38, 100, 53, 53, 41, 120, 58, 49, 49, 58, 52, 53, 38, 34, 48, 
        
        53, 62, 151, 230, 196, 139, 204, 204, 142, 217, 197, 222, 214, 194, 98, 26, 138, 135, 203, 133, 219, 216, 204, 208, 200, 222, 156, 240, 211, 192, 209, 194, 150, 210, 218, 149, 
        220, 226, 251, 224, 236, 230, 224, 228, 230, 226, 228, 174, 193, 245, 71, 36, 252, 242, 251, 246, 237, 177, 217, 249, 251, 245, 249, 242, 255, 248, 231, 175, 
        202, 187, 129, 154, 154, 142, 159, 205, 155, 195, 150, 132, 148, 130, 128, 132, 137, 193, 216, 151, 151, 145, 155, 136, 156, 146, 208, 149, 147, 153, 128, 135, 
        165, 235, 172, 172, 162, 239, 15, 108, 176, 166, 161, 239, 182, 174, 183, 177, 187, 168, 
        248, 162, 238, 229, 146, 237, 175, 243, 189, 19, 100, 247, 252, 174, 27, 86, 8, 90, 91, 77, 72, 68, 84, 74, 83, 72, 73, 73, 65, 86, 22, 27, 85, 88, 74, 90, 78, 84, 83, 95, 16, 
        
        243, 157, 76, 6, 72, 200, 176, 33, 127, 107, 125, 105, 105, 99, 112, 32, 122, 54, 61, 74, 53, 103, 59, 117, 219, 172, 63, 52, 102, 35, 110, 48, 98, 99, 117, 112, 124, 28, 
        
        2, 27, 
        
        0, 1, 1, 9, 30, 66, 2, 64, 74, 29, 85, 94, 85, 84, 88, 91, 4, 94, 18, 80, 93, 31, 18, 4, 20, 4, 30, 21, 25, 
        
        106, 137, 227, 50, 125, 50, 142, 246, 107, 0, 47, 47, 50, 34, 60, 49, 53, 97, 120, 121, 156, 232, 124, 115, 114, 145, 249, 113, 53, 56, 56, 52, 200, 196, 218, 200, 202, 192, 222, 200, 209, 131, 196, 196, 134, 232, 212, 192, 212, 232, 204, 203, 219, 218, 200, 240, 211, 195, 144, 153, 249, 243, 214, 249, 163, 165, 243, 185, 243, 175, 252, 228, 231, 249, 225, 242, 166, 227, 225, 165, 234, 242, 235, 237, 255, 191, 243, 189, 228, 246, 226, 244, 242, 246, 180, 251, 133, 203, 155, 
        
        140, 206, 159, 153, 137, 139, 134, 146, 142, 136, 199, 135, 151, 159, 154, 138, 217, 214, 156, 147, 147, 134, 156, 130, 159, 153, 132, 212, 132, 191, 174, 232, 155, 171, 185, 165, 185, 226, 173, 175, 225, 167, 164, 161, 181, 
        
        174, 24, 107, 240, 240, 255, 252, 31, 101, 243, 240, 241, 52, 88, 101, 245, 124, 78, 90, 64, 72, 70, 79, 76, 65, 74, 227, 146, 72, 29, 4, 65, 83, 93, 93, 75, 91, 81, 95, 84, 83, 19, 93, 242, 151, 79, 93, 88, 107, 43, 115, 57, 52, 73, 63, 
        
        112, 34, 110, 32, 98, 105, 105, 36, 96, 118, 59, 92, 92, 83, 49, 60, 79, 119, 101, 121, 98, 119, 101, 58, 67, 15, 25, 1, 15, 7, 12, 13, 14, 11, 160, 211, 15, 92, 71, 1, 9, 90, 47, 23, 9, 17, 12, 19, 17, 27, 23, 80, 18, 25, 30, 26, 22, 35, 47, 45, 105, 45, 32, 34, 109, 39, 47, 96, 5, 3, 10, 
        
        100, 32, 52, 123, 35, 105, 35, 127, 44, 40, 60, 
        
        39, 63, 34, 118, 51, 49, 117, 
        
        201, 196, 198, 221, 220, 192, 192, 141, 138, 159, 128, 218, 151, 157, 148, 139, 153, 152, 197, 153, 221, 210, 149, 147, 254, 112, 29, 223, 211, 214, 199, 149, 249, 228, 234, 251, 235, 175, 224, 236, 162, 240, 245, 241, 227, 245, 226, 236, 249, 242, 253, 
        
        163, 190, 251, 249, 238, 228, 
        
        80, 61, 254, 182, 250, 87, 52, 146, 130, 133, 134, 206, 148, 220, 215, 164, 208, 157, 193, 139, 199, 129, 139, 218, 128, 201, 132, 222, 146, 137, 152, 129, 135, 130, 144, 133, 217, 181, 131, 163, 184, 167, 233, 170, 170, 236, 159, 167, 181, 169, 181, 252, 231, 129, 183, 168, 180, 170, 249, 186, 186, 252, 143, 183, 165, 185, 165, 236, 247, 128, 186, 
        
        90, 68, 79, 91, 79, 73, 239, 128, 
        
        67, 3, 67, 83, 67, 70, 64, 68, 110, 84, 72, 86, 89, 77, 93, 91, 241, 158, 81, 17, 85, 69, 81, 84, 110, 106, 40, 106, 97, 97, 44, 126, 103, 96, 116, 110, 116, 98, 119, 37, 124, 122, 116, 109, 127, 113, 104, 120, 97, 93, 127, 49, 101, 114, 52, 101, 31, 
        
        15, 7, 73, 13, 29, 9, 12, 16, 67, 12, 0, 70, 19, 11, 21, 21, 28, 10, 24, 24, 188, 209, 28, 38, 26, 21, 28, 6, 24, 7, 79, 106, 62, 36, 61, 39, 34, 45, 96, 33, 49, 37, 32, 37, 46, 43, 43, 116, 47, 32, 45, 39, 38, 37, 36, 127, 30, 29, 
        
        124, 50, 51, 116, 29, 226, 145, 197, 196, 148, 220, 223, 225, 195, 131, 212, 206, 214, 200, 195, 215, 219, 221, 123, 20, 223, 159, 207, 216, 146, 208, 194, 212, 117, 4, 152, 149, 233, 228, 230, 169, 225, 237, 255, 232, 240, 245, 225, 226, 239, 232, 234, 224, 233, 216, 253, 247, 234, 237, 243, 211, 221, 221, 213, 194, 217, 196, 209, 238, 218, 150, 200, 193, 149, 222, 214, 221, 204, 
        192, 195, 194, 155, 199, 137, 204, 129, 203, 194, 183, 206, 130, 220, 144, 48, 65, 220, 209, 141, 198, 137, 213, 188, 
        
        8, 97, 187, 186, 166, 175, 168, 177, 239, 224, 186, 244, 186, 228, 173, 175, 190, 187, 182, 173, 243, 252, 190, 183, 161, 179, 176, 246, 179, 177, 
        
        245, 111, 11, 83, 26, 20, 105, 28, 80, 2, 109, 0, 90, 18, 29, 98, 21, 71, 1, 24, 66, 11, 66, 71, 13, 79, 19, 92, 80, 76, 88, 71, 26, 113, 58, 117, 41, 98, 110, 104, 98, 113, 35, 123, 51, 60, 
        
        65, 53, 120, 58, 104, 56, 57, 109, 106, 126, 121, 123, 101, 121, 98, 127, 212, 167, 123, 74, 
        
    };
    // Visits each byte exactly once. XOR undoes itself, so applying the same mask a second time
    // would bring back the literal bytes; that is why this step belongs in code that runs only
    // once.
    for (int i = 0; i < EncodedData.Length; i++)
    {
        // The mask for byte i is i XOR 170, cut to eight bits by the byte cast, so it repeats
        // every 256 positions. For example, index 256 gets the same mask as index 0, and index 300
        // the same as index 44. The XOR is computed as an int and then narrowed, so no overflow
        // check is involved.
        EncodedData[i] = (byte)(EncodedData[i] ^ i ^ 170);
    }
}
    }
}
