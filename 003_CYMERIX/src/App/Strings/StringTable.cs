/*
 * Stores 170 strings as consecutive UTF-8 slices of one masked byte array and returns each through
 * its own accessor, decoding it only when first asked for. The static constructor builds the array
 * and unmasks it in place by XOR with each byte's position and 170, so any accessor that runs
 * later sees plain UTF-8. Each accessor checks its slot in the string cache. On a miss it calls
 * Decode with its slot number, byte offset and byte length, and Decode converts that slice and
 * stores the result in the slot. The slices are laid end to end: every offset equals the previous
 * offset plus the previous length, from byte 0 up to byte 3638.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Threading;
using System.Xaml;

namespace App.Strings
{
	/// <summary>
	/// Static-only holder for the string cache and the byte block. The layout attribute only
	/// matters for instance fields and marshaling, and every member here is static, so all the work
	/// happens in the static constructor, Decode and the accessors.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class StringTable
	{
		/// <summary>
		/// Slot 0 reads the first 44 bytes, offsets 0 through 43. The first call decodes and caches
		/// the string, and later calls return the cached instance without touching the bytes again.
		/// </summary>
		public static string CachedString0()
		{
			// The null check is what makes caching work. Decode fills slot 0, so the right side of
			// ?? runs only while the slot is still null. An empty decoded string would still be
			// non-null and so would stay cached.
			return StringTable.CachedStrings[0] ?? StringTable.Decode(0, 0, 44);
		}

		/// <summary>
		/// Starts at 44, exactly where slot 0 ended (0 + 44), and takes 67 bytes, so it covers
		/// offsets 44 through 110.
		/// </summary>
		public static string CachedString1()
		{
			return StringTable.CachedStrings[1] ?? StringTable.Decode(1, 44, 67);
		}

		/// <summary>
		/// 111 = 44 + 67, continuing the chain from slot 1. It takes six bytes, offsets 111 through
		/// 116.
		/// </summary>
		public static string CachedString2()
		{
			return StringTable.CachedStrings[2] ?? StringTable.Decode(2, 111, 6);
		}

		public static string CachedString3()
		{
			return StringTable.CachedStrings[3] ?? StringTable.Decode(3, 117, 6);
		}

		/// <summary>
		/// The length counts bytes, not characters. If these five bytes hold a multi-byte UTF-8
		/// sequence, the returned string has fewer than five chars.
		/// </summary>
		public static string CachedString4()
		{
			return StringTable.CachedStrings[4] ?? StringTable.Decode(4, 123, 5);
		}

		public static string CachedString5()
		{
			return StringTable.CachedStrings[5] ?? StringTable.Decode(5, 128, 6);
		}

		/// <summary>
		/// Four bytes at 134 through 137. As with every accessor, the index passed to Decode must
		/// match the slot read on the left of ??. If they differ, the cache never fills this slot
		/// and every call decodes again, or another accessor's slot is overwritten.
		/// </summary>
		public static string CachedString6()
		{
			return StringTable.CachedStrings[6] ?? StringTable.Decode(6, 134, 4);
		}

		public static string CachedString7()
		{
			return StringTable.CachedStrings[7] ?? StringTable.Decode(7, 138, 4);
		}

		/// <summary>
		/// 32 bytes from 142 to 173. Slot 9 begins at 174 = 142 + 32, so changing any one length
		/// means shifting every later offset by the same amount.
		/// </summary>
		public static string CachedString8()
		{
			// Offset 170 falls inside this slice. Its mask is 170 ^ 170 = 0, so the constructor
			// left that one byte unchanged.
			return StringTable.CachedStrings[8] ?? StringTable.Decode(8, 142, 32);
		}

		public static string CachedString9()
		{
			return StringTable.CachedStrings[9] ?? StringTable.Decode(9, 174, 66);
		}

		/// <summary>
		/// Covers 240 through 313 and crosses offset 256, where the position mask starts over. Byte
		/// 255 was unmasked with 255 ^ 170 = 85, and byte 256 with 170 again after the cast to
		/// byte.
		/// </summary>
		public static string CachedString10()
		{
			return StringTable.CachedStrings[10] ?? StringTable.Decode(10, 240, 74);
		}

		public static string CachedString11()
		{
			return StringTable.CachedStrings[11] ?? StringTable.Decode(11, 314, 28);
		}

		public static string CachedString12()
		{
			return StringTable.CachedStrings[12] ?? StringTable.Decode(12, 342, 4);
		}

		public static string CachedString13()
		{
			return StringTable.CachedStrings[13] ?? StringTable.Decode(13, 346, 10);
		}

		public static string CachedString14()
		{
			return StringTable.CachedStrings[14] ?? StringTable.Decode(14, 356, 10);
		}

		public static string CachedString15()
		{
			return StringTable.CachedStrings[15] ?? StringTable.Decode(15, 366, 4);
		}

		public static string CachedString16()
		{
			return StringTable.CachedStrings[16] ?? StringTable.Decode(16, 370, 8);
		}

		public static string CachedString17()
		{
			return StringTable.CachedStrings[17] ?? StringTable.Decode(17, 378, 8);
		}

		public static string CachedString18()
		{
			return StringTable.CachedStrings[18] ?? StringTable.Decode(18, 386, 5);
		}

		public static string CachedString19()
		{
			return StringTable.CachedStrings[19] ?? StringTable.Decode(19, 391, 4);
		}

		public static string CachedString20()
		{
			return StringTable.CachedStrings[20] ?? StringTable.Decode(20, 395, 7);
		}

		public static string CachedString21()
		{
			return StringTable.CachedStrings[21] ?? StringTable.Decode(21, 402, 11);
		}

		public static string CachedString22()
		{
			return StringTable.CachedStrings[22] ?? StringTable.Decode(22, 413, 9);
		}

		public static string CachedString23()
		{
			return StringTable.CachedStrings[23] ?? StringTable.Decode(23, 422, 14);
		}

		public static string CachedString24()
		{
			return StringTable.CachedStrings[24] ?? StringTable.Decode(24, 436, 12);
		}

		/// <summary>
		/// Three bytes at 448 through 450. Short slices like this still go through the same cache
		/// path, so the first call is the only one that allocates.
		/// </summary>
		public static string CachedString25()
		{
			return StringTable.CachedStrings[25] ?? StringTable.Decode(25, 448, 3);
		}

		public static string CachedString26()
		{
			return StringTable.CachedStrings[26] ?? StringTable.Decode(26, 451, 3);
		}

		public static string CachedString27()
		{
			return StringTable.CachedStrings[27] ?? StringTable.Decode(27, 454, 7);
		}

		public static string CachedString28()
		{
			return StringTable.CachedStrings[28] ?? StringTable.Decode(28, 461, 3);
		}

		public static string CachedString29()
		{
			return StringTable.CachedStrings[29] ?? StringTable.Decode(29, 464, 6);
		}

		public static string CachedString30()
		{
			return StringTable.CachedStrings[30] ?? StringTable.Decode(30, 470, 7);
		}

		public static string CachedString31()
		{
			return StringTable.CachedStrings[31] ?? StringTable.Decode(31, 477, 5);
		}

		public static string CachedString32()
		{
			return StringTable.CachedStrings[32] ?? StringTable.Decode(32, 482, 9);
		}

		public static string CachedString33()
		{
			return StringTable.CachedStrings[33] ?? StringTable.Decode(33, 491, 15);
		}

		public static string CachedString34()
		{
			return StringTable.CachedStrings[34] ?? StringTable.Decode(34, 506, 46);
		}

		/// <summary>
		/// 79 bytes from 552 to 630. The next slice starts at 631 = 552 + 79.
		/// </summary>
		public static string CachedString35()
		{
			return StringTable.CachedStrings[35] ?? StringTable.Decode(35, 552, 79);
		}

		/// <summary>
		/// 104 bytes, offsets 631 through 734, one of the longer slices. It lies between the mask
		/// restarts at 512 and 768, so its mask values run from (631 mod 256) ^ 170 onward without
		/// wrapping.
		/// </summary>
		public static string CachedString36()
		{
			return StringTable.CachedStrings[36] ?? StringTable.Decode(36, 631, 104);
		}

		public static string CachedString37()
		{
			return StringTable.CachedStrings[37] ?? StringTable.Decode(37, 735, 93);
		}

		public static string CachedString38()
		{
			return StringTable.CachedStrings[38] ?? StringTable.Decode(38, 828, 8);
		}

		public static string CachedString39()
		{
			return StringTable.CachedStrings[39] ?? StringTable.Decode(39, 836, 20);
		}

		public static string CachedString40()
		{
			return StringTable.CachedStrings[40] ?? StringTable.Decode(40, 856, 7);
		}

		public static string CachedString41()
		{
			return StringTable.CachedStrings[41] ?? StringTable.Decode(41, 863, 6);
		}

		public static string CachedString42()
		{
			return StringTable.CachedStrings[42] ?? StringTable.Decode(42, 869, 6);
		}

		public static string CachedString43()
		{
			return StringTable.CachedStrings[43] ?? StringTable.Decode(43, 875, 6);
		}

		public static string CachedString44()
		{
			return StringTable.CachedStrings[44] ?? StringTable.Decode(44, 881, 6);
		}

		public static string CachedString45()
		{
			return StringTable.CachedStrings[45] ?? StringTable.Decode(45, 887, 8);
		}

		public static string CachedString46()
		{
			return StringTable.CachedStrings[46] ?? StringTable.Decode(46, 895, 12);
		}

		public static string CachedString47()
		{
			return StringTable.CachedStrings[47] ?? StringTable.Decode(47, 907, 9);
		}

		public static string CachedString48()
		{
			return StringTable.CachedStrings[48] ?? StringTable.Decode(48, 916, 9);
		}

		public static string CachedString49()
		{
			return StringTable.CachedStrings[49] ?? StringTable.Decode(49, 925, 9);
		}

		public static string CachedString50()
		{
			return StringTable.CachedStrings[50] ?? StringTable.Decode(50, 934, 14);
		}

		public static string CachedString51()
		{
			return StringTable.CachedStrings[51] ?? StringTable.Decode(51, 948, 14);
		}

		public static string CachedString52()
		{
			return StringTable.CachedStrings[52] ?? StringTable.Decode(52, 962, 15);
		}

		public static string CachedString53()
		{
			return StringTable.CachedStrings[53] ?? StringTable.Decode(53, 977, 15);
		}

		public static string CachedString54()
		{
			return StringTable.CachedStrings[54] ?? StringTable.Decode(54, 992, 13);
		}

		/// <summary>
		/// Three bytes at 1005 through 1007, sitting between slot 54 (ending at 1004) and slot 56
		/// (starting at 1008).
		/// </summary>
		public static string CachedString55()
		{
			return StringTable.CachedStrings[55] ?? StringTable.Decode(55, 1005, 3);
		}

		public static string CachedString56()
		{
			return StringTable.CachedStrings[56] ?? StringTable.Decode(56, 1008, 11);
		}

		public static string CachedString57()
		{
			return StringTable.CachedStrings[57] ?? StringTable.Decode(57, 1019, 11);
		}

		public static string CachedString58()
		{
			return StringTable.CachedStrings[58] ?? StringTable.Decode(58, 1030, 19);
		}

		public static string CachedString59()
		{
			return StringTable.CachedStrings[59] ?? StringTable.Decode(59, 1049, 7);
		}

		public static string CachedString60()
		{
			return StringTable.CachedStrings[60] ?? StringTable.Decode(60, 1056, 16);
		}

		public static string CachedString61()
		{
			return StringTable.CachedStrings[61] ?? StringTable.Decode(61, 1072, 7);
		}

		public static string CachedString62()
		{
			return StringTable.CachedStrings[62] ?? StringTable.Decode(62, 1079, 12);
		}

		public static string CachedString63()
		{
			return StringTable.CachedStrings[63] ?? StringTable.Decode(63, 1091, 10);
		}

		public static string CachedString64()
		{
			return StringTable.CachedStrings[64] ?? StringTable.Decode(64, 1101, 10);
		}

		public static string CachedString65()
		{
			return StringTable.CachedStrings[65] ?? StringTable.Decode(65, 1111, 3);
		}

		public static string CachedString66()
		{
			return StringTable.CachedStrings[66] ?? StringTable.Decode(66, 1114, 6);
		}

		public static string CachedString67()
		{
			return StringTable.CachedStrings[67] ?? StringTable.Decode(67, 1120, 11);
		}

		public static string CachedString68()
		{
			return StringTable.CachedStrings[68] ?? StringTable.Decode(68, 1131, 18);
		}

		public static string CachedString69()
		{
			return StringTable.CachedStrings[69] ?? StringTable.Decode(69, 1149, 13);
		}

		public static string CachedString70()
		{
			return StringTable.CachedStrings[70] ?? StringTable.Decode(70, 1162, 3);
		}

		public static string CachedString71()
		{
			return StringTable.CachedStrings[71] ?? StringTable.Decode(71, 1165, 19);
		}

		public static string CachedString72()
		{
			return StringTable.CachedStrings[72] ?? StringTable.Decode(72, 1184, 25);
		}

		public static string CachedString73()
		{
			return StringTable.CachedStrings[73] ?? StringTable.Decode(73, 1209, 16);
		}

		/// <summary>
		/// 94 bytes from 1225 to 1318. Offset 1280 = 5 × 256 is inside, so the mask wraps back to
		/// 170 partway through this slice.
		/// </summary>
		public static string CachedString74()
		{
			return StringTable.CachedStrings[74] ?? StringTable.Decode(74, 1225, 94);
		}

		/// <summary>
		/// 68 bytes at 1319 through 1386, immediately after slot 74 (1225 + 94 = 1319).
		/// </summary>
		public static string CachedString75()
		{
			return StringTable.CachedStrings[75] ?? StringTable.Decode(75, 1319, 68);
		}

		public static string CachedString76()
		{
			return StringTable.CachedStrings[76] ?? StringTable.Decode(76, 1387, 41);
		}

		public static string CachedString77()
		{
			return StringTable.CachedStrings[77] ?? StringTable.Decode(77, 1428, 40);
		}

		public static string CachedString78()
		{
			return StringTable.CachedStrings[78] ?? StringTable.Decode(78, 1468, 44);
		}

		public static string CachedString79()
		{
			return StringTable.CachedStrings[79] ?? StringTable.Decode(79, 1512, 55);
		}

		public static string CachedString80()
		{
			return StringTable.CachedStrings[80] ?? StringTable.Decode(80, 1567, 53);
		}

		public static string CachedString81()
		{
			return StringTable.CachedStrings[81] ?? StringTable.Decode(81, 1620, 20);
		}

		public static string CachedString82()
		{
			return StringTable.CachedStrings[82] ?? StringTable.Decode(82, 1640, 11);
		}

		public static string CachedString83()
		{
			return StringTable.CachedStrings[83] ?? StringTable.Decode(83, 1651, 17);
		}

		public static string CachedString84()
		{
			return StringTable.CachedStrings[84] ?? StringTable.Decode(84, 1668, 20);
		}

		public static string CachedString85()
		{
			return StringTable.CachedStrings[85] ?? StringTable.Decode(85, 1688, 11);
		}

		public static string CachedString86()
		{
			return StringTable.CachedStrings[86] ?? StringTable.Decode(86, 1699, 17);
		}

		public static string CachedString87()
		{
			return StringTable.CachedStrings[87] ?? StringTable.Decode(87, 1716, 6);
		}

		public static string CachedString88()
		{
			return StringTable.CachedStrings[88] ?? StringTable.Decode(88, 1722, 20);
		}

		public static string CachedString89()
		{
			return StringTable.CachedStrings[89] ?? StringTable.Decode(89, 1742, 64);
		}

		public static string CachedString90()
		{
			return StringTable.CachedStrings[90] ?? StringTable.Decode(90, 1806, 69);
		}

		public static string CachedString91()
		{
			return StringTable.CachedStrings[91] ?? StringTable.Decode(91, 1875, 6);
		}

		public static string CachedString92()
		{
			return StringTable.CachedStrings[92] ?? StringTable.Decode(92, 1881, 53);
		}

		public static string CachedString93()
		{
			return StringTable.CachedStrings[93] ?? StringTable.Decode(93, 1934, 24);
		}

		public static string CachedString94()
		{
			return StringTable.CachedStrings[94] ?? StringTable.Decode(94, 1958, 41);
		}

		/// <summary>
		/// 58 bytes, 1999 through 2056. Offset 2048 = 8 × 256 lies inside, another point where the
		/// mask wraps.
		/// </summary>
		public static string CachedString95()
		{
			return StringTable.CachedStrings[95] ?? StringTable.Decode(95, 1999, 58);
		}

		public static string CachedString96()
		{
			return StringTable.CachedStrings[96] ?? StringTable.Decode(96, 2057, 12);
		}

		public static string CachedString97()
		{
			return StringTable.CachedStrings[97] ?? StringTable.Decode(97, 2069, 27);
		}

		public static string CachedString98()
		{
			return StringTable.CachedStrings[98] ?? StringTable.Decode(98, 2096, 43);
		}

		public static string CachedString99()
		{
			return StringTable.CachedStrings[99] ?? StringTable.Decode(99, 2139, 16);
		}

		public static string CachedString100()
		{
			return StringTable.CachedStrings[100] ?? StringTable.Decode(100, 2155, 44);
		}

		public static string CachedString101()
		{
			return StringTable.CachedStrings[101] ?? StringTable.Decode(101, 2199, 3);
		}

		public static string CachedString102()
		{
			return StringTable.CachedStrings[102] ?? StringTable.Decode(102, 2202, 5);
		}

		public static string CachedString103()
		{
			return StringTable.CachedStrings[103] ?? StringTable.Decode(103, 2207, 14);
		}

		public static string CachedString104()
		{
			// 48 bytes at 2221 through 2268. Slot 105 has the same length and starts right after
			// it at 2269, so the two slices are adjacent but separate.
			return StringTable.CachedStrings[104] ?? StringTable.Decode(104, 2221, 48);
		}

		public static string CachedString105()
		{
			return StringTable.CachedStrings[105] ?? StringTable.Decode(105, 2269, 48);
		}

		public static string CachedString106()
		{
			return StringTable.CachedStrings[106] ?? StringTable.Decode(106, 2317, 46);
		}

		public static string CachedString107()
		{
			return StringTable.CachedStrings[107] ?? StringTable.Decode(107, 2363, 7);
		}

		public static string CachedString108()
		{
			return StringTable.CachedStrings[108] ?? StringTable.Decode(108, 2370, 8);
		}

		public static string CachedString109()
		{
			return StringTable.CachedStrings[109] ?? StringTable.Decode(109, 2378, 5);
		}

		public static string CachedString110()
		{
			return StringTable.CachedStrings[110] ?? StringTable.Decode(110, 2383, 5);
		}

		public static string CachedString111()
		{
			return StringTable.CachedStrings[111] ?? StringTable.Decode(111, 2388, 5);
		}

		public static string CachedString112()
		{
			return StringTable.CachedStrings[112] ?? StringTable.Decode(112, 2393, 6);
		}

		public static string CachedString113()
		{
			return StringTable.CachedStrings[113] ?? StringTable.Decode(113, 2399, 6);
		}

		public static string CachedString114()
		{
			return StringTable.CachedStrings[114] ?? StringTable.Decode(114, 2405, 6);
		}

		public static string CachedString115()
		{
			return StringTable.CachedStrings[115] ?? StringTable.Decode(115, 2411, 13);
		}

		public static string CachedString116()
		{
			return StringTable.CachedStrings[116] ?? StringTable.Decode(116, 2424, 17);
		}

		public static string CachedString117()
		{
			return StringTable.CachedStrings[117] ?? StringTable.Decode(117, 2441, 24);
		}

		public static string CachedString118()
		{
			return StringTable.CachedStrings[118] ?? StringTable.Decode(118, 2465, 39);
		}

		/// <summary>
		/// Only two bytes, 2504 and 2505. These decode to one char if they form a single two-byte
		/// UTF-8 sequence, or to two chars otherwise.
		/// </summary>
		public static string CachedString119()
		{
			return StringTable.CachedStrings[119] ?? StringTable.Decode(119, 2504, 2);
		}

		public static string CachedString120()
		{
			return StringTable.CachedStrings[120] ?? StringTable.Decode(120, 2506, 7);
		}

		public static string CachedString121()
		{
			return StringTable.CachedStrings[121] ?? StringTable.Decode(121, 2513, 7);
		}

		public static string CachedString122()
		{
			return StringTable.CachedStrings[122] ?? StringTable.Decode(122, 2520, 9);
		}

		public static string CachedString123()
		{
			return StringTable.CachedStrings[123] ?? StringTable.Decode(123, 2529, 8);
		}

		public static string CachedString124()
		{
			return StringTable.CachedStrings[124] ?? StringTable.Decode(124, 2537, 6);
		}

		public static string CachedString125()
		{
			return StringTable.CachedStrings[125] ?? StringTable.Decode(125, 2543, 18);
		}

		public static string CachedString126()
		{
			return StringTable.CachedStrings[126] ?? StringTable.Decode(126, 2561, 49);
		}

		public static string CachedString127()
		{
			return StringTable.CachedStrings[127] ?? StringTable.Decode(127, 2610, 34);
		}

		public static string CachedString128()
		{
			return StringTable.CachedStrings[128] ?? StringTable.Decode(128, 2644, 4);
		}

		public static string CachedString129()
		{
			return StringTable.CachedStrings[129] ?? StringTable.Decode(129, 2648, 7);
		}

		public static string CachedString130()
		{
			return StringTable.CachedStrings[130] ?? StringTable.Decode(130, 2655, 6);
		}

		public static string CachedString131()
		{
			return StringTable.CachedStrings[131] ?? StringTable.Decode(131, 2661, 9);
		}

		public static string CachedString132()
		{
			return StringTable.CachedStrings[132] ?? StringTable.Decode(132, 2670, 8);
		}

		public static string CachedString133()
		{
			return StringTable.CachedStrings[133] ?? StringTable.Decode(133, 2678, 13);
		}

		public static string CachedString134()
		{
			return StringTable.CachedStrings[134] ?? StringTable.Decode(134, 2691, 8);
		}

		public static string CachedString135()
		{
			return StringTable.CachedStrings[135] ?? StringTable.Decode(135, 2699, 9);
		}

		public static string CachedString136()
		{
			return StringTable.CachedStrings[136] ?? StringTable.Decode(136, 2708, 3);
		}

		public static string CachedString137()
		{
			return StringTable.CachedStrings[137] ?? StringTable.Decode(137, 2711, 7);
		}

		public static string CachedString138()
		{
			return StringTable.CachedStrings[138] ?? StringTable.Decode(138, 2718, 11);
		}

		public static string CachedString139()
		{
			return StringTable.CachedStrings[139] ?? StringTable.Decode(139, 2729, 9);
		}

		public static string CachedString140()
		{
			return StringTable.CachedStrings[140] ?? StringTable.Decode(140, 2738, 21);
		}

		public static string CachedString141()
		{
			return StringTable.CachedStrings[141] ?? StringTable.Decode(141, 2759, 43);
		}

		public static string CachedString142()
		{
			return StringTable.CachedStrings[142] ?? StringTable.Decode(142, 2802, 24);
		}

		public static string CachedString143()
		{
			return StringTable.CachedStrings[143] ?? StringTable.Decode(143, 2826, 16);
		}

		public static string CachedString144()
		{
			return StringTable.CachedStrings[144] ?? StringTable.Decode(144, 2842, 26);
		}

		public static string CachedString145()
		{
			return StringTable.CachedStrings[145] ?? StringTable.Decode(145, 2868, 17);
		}

		public static string CachedString146()
		{
			return StringTable.CachedStrings[146] ?? StringTable.Decode(146, 2885, 45);
		}

		public static string CachedString147()
		{
			return StringTable.CachedStrings[147] ?? StringTable.Decode(147, 2930, 6);
		}

		public static string CachedString148()
		{
			return StringTable.CachedStrings[148] ?? StringTable.Decode(148, 2936, 15);
		}

		public static string CachedString149()
		{
			return StringTable.CachedStrings[149] ?? StringTable.Decode(149, 2951, 35);
		}

		public static string CachedString150()
		{
			return StringTable.CachedStrings[150] ?? StringTable.Decode(150, 2986, 8);
		}

		public static string CachedString151()
		{
			return StringTable.CachedStrings[151] ?? StringTable.Decode(151, 2994, 8);
		}

		public static string CachedString152()
		{
			// At 108 bytes (3002 to 3109), this is among the longest slices. It contains offset
			// 3072 = 12 × 256: byte 3071 was unmasked with 85 and byte 3072 with 170.
			return StringTable.CachedStrings[152] ?? StringTable.Decode(152, 3002, 108);
		}

		public static string CachedString153()
		{
			return StringTable.CachedStrings[153] ?? StringTable.Decode(153, 3110, 9);
		}

		public static string CachedString154()
		{
			return StringTable.CachedStrings[154] ?? StringTable.Decode(154, 3119, 16);
		}

		public static string CachedString155()
		{
			return StringTable.CachedStrings[155] ?? StringTable.Decode(155, 3135, 31);
		}

		public static string CachedString156()
		{
			return StringTable.CachedStrings[156] ?? StringTable.Decode(156, 3166, 17);
		}

		/// <summary>
		/// A single byte at 3183. A lone byte of 0x80 or higher is not valid UTF-8 on its own, and
		/// Encoding.UTF8 turns it into the replacement character U+FFFD instead of throwing.
		/// </summary>
		public static string CachedString157()
		{
			return StringTable.CachedStrings[157] ?? StringTable.Decode(157, 3183, 1);
		}

		public static string CachedString158()
		{
			return StringTable.CachedStrings[158] ?? StringTable.Decode(158, 3184, 4);
		}

		public static string CachedString159()
		{
			return StringTable.CachedStrings[159] ?? StringTable.Decode(159, 3188, 5);
		}

		/// <summary>
		/// 86 bytes from 3193 to 3278, followed directly by slot 161's 88 bytes from 3279 to 3366.
		/// </summary>
		public static string CachedString160()
		{
			return StringTable.CachedStrings[160] ?? StringTable.Decode(160, 3193, 86);
		}

		public static string CachedString161()
		{
			return StringTable.CachedStrings[161] ?? StringTable.Decode(161, 3279, 88);
		}

		public static string CachedString162()
		{
			return StringTable.CachedStrings[162] ?? StringTable.Decode(162, 3367, 15);
		}

		public static string CachedString163()
		{
			return StringTable.CachedStrings[163] ?? StringTable.Decode(163, 3382, 18);
		}

		public static string CachedString164()
		{
			return StringTable.CachedStrings[164] ?? StringTable.Decode(164, 3400, 10);
		}

		public static string CachedString165()
		{
			return StringTable.CachedStrings[165] ?? StringTable.Decode(165, 3410, 37);
		}

		public static string CachedString166()
		{
			return StringTable.CachedStrings[166] ?? StringTable.Decode(166, 3447, 15);
		}

		/// <summary>
		/// The longest slice, 136 bytes from 3462 to 3597.
		/// </summary>
		public static string CachedString167()
		{
			return StringTable.CachedStrings[167] ?? StringTable.Decode(167, 3462, 136);
		}

		public static string CachedString168()
		{
			return StringTable.CachedStrings[168] ?? StringTable.Decode(168, 3598, 39);
		}

		/// <summary>
		/// The last slice, 3637 and 3638. It ends at 3637 + 2 = 3639, so the byte array must hold
		/// at least 3639 bytes. Otherwise GetString throws ArgumentOutOfRangeException on the first
		/// call here.
		/// </summary>
		public static string CachedString169()
		{
			return StringTable.CachedStrings[169] ?? StringTable.Decode(169, 3637, 2);
		}

		/// <summary>
		/// The runtime runs this once, before the first access to any static member of the class,
		/// so accessors and Decode always see an allocated cache and a fully unmasked array. If it
		/// threw, every later use of the class would fail with TypeInitializationException.
		/// </summary>
		static StringTable()
		{
			// The 170 slots match indices 0 through 169 passed by the accessors. An added accessor
			// with index 170 would make the store in Decode throw IndexOutOfRangeException unless
			// this size grows. Every slot starts as null, which the accessors read as "not yet
			// decoded".
			StringTable.CachedStrings = new string[170];
			// These values are the masked form, not the text. Each byte was stored as plain ^
			// (position mod 256) ^ 170, and since XOR undoes itself the loop below recovers the
			// plain bytes. Changing any string means re-masking its bytes at their new positions
			// and updating the offsets of every later accessor.
			StringTable.EncodedBytes = new byte[]
			{
				227, 198, 216, 198, 220, 219, 205, 223, 130, 207, 99, 12, 203, 206, 208, 192,
				154, 147, 243, 244, 228, 159, 211, 157, 249, 254, 252, 145, 210, 210, 148, 242,
				229, 228, 239, 229, 235, 175, 201, 236, 240, 247, 232, 168, 193, 232, 235, 226,
				246, 254, 184, 220, 255, 237, 232, 245, 178, 187, 186, 191, 253, 250, 238, 174,
				192, 197, 131, 132, 130, 198, 144, 199, 204, 136, 141, 155, 221, 205, 202, 142,
				151, 151, 132, 173, 145, 155, 147, 142, 210, 159, 159, 130, 214, 150, 134, 150,
				162, 162, 190, 166, 189, 239, 228, 231, 236, 233, 233, 189, 236, 233, 238, 169,
				187, 175, 180, 182, 176, 179, 179, 179, 190, 178, 164, 161, 183, 165, 167, 176,
				76, 68, 90, 68, 79, 91, 95, 66, 80, 87, 70, 72, 74, 66, 109, 72,
				74, 84, 74, 77, 95, 77, 28, 94, 93, 92, 66, 85, 83, 89, 85, 81,
				107, 120, 40, 33, 77, 92, 90, 45, 109, 35, 84, 89, 82, 46, 71, 106,
				117, 105, 124, 124, 112, 126, 120, 124, 97, 51, 56, 59, 56, 116, 103, 99,
				81, 65, 70, 29, 22, 27, 69, 17, 72, 77, 3, 18, 16, 92, 78, 75,
				14, 3, 12, 5, 42, 16, 24, 18, 1, 83, 28, 30, 5, 87, 21, 7,
				41, 35, 33, 63, 33, 60, 108, 101, 104, 109, 106, 104, 58, 109, 106, 111,
				31, 55, 120, 56, 44, 60, 52, 52, 36, 60, 112, 52, 37, 119, 48, 48,
				199, 202, 219, 192, 207, 203, 195, 141, 197, 209, 193, 207, 194, 194, 132, 213,
				219, 201, 217, 153, 203, 209, 221, 157, 222, 218, 195, 197, 215, 151, 208, 208,
				170, 253, 75, 32, 252, 251, 229, 238, 231, 240, 160, 169, 235, 68, 37, 246,
				186, 255, 253, 185, 172, 191, 209, 223, 187, 189, 222, 254, 182, 228, 241, 181,
				154, 158, 140, 134, 206, 131, 137, 136, 144, 195, 133, 141, 198, 134, 150, 134,
				146, 146, 142, 150, 196, 223, 147, 141, 151, 157, 137, 136, 143, 142, 217, 184,
				135, 230, 172, 173, 170, 171, 227, 128, 143, 236, 185, 184, 191, 190, 160, 183,
				187, 188, 181, 176, 176, 182, 177, 180, 168, 182, 189, 176, 174, 190, 185, 188,
				80, 78, 75, 69, 65, 92, 73, 95, 71, 64, 84, 81, 73, 75, 93, 66,
				85, 85, 104, 75, 81, 31, 81, 88, 92, 64, 69, 80, 90, 103, 70, 90,
				42, 106, 102, 124, 111, 99, 92, 108, 113, 102, 32, 101, 99, 39, 53, 37,
				126, 216, 181, 120, 78, 109, 115, 61, 98, 118, 98, 97, 115, 99, 97, 116,
				58, 25, 7, 12, 2, 79, 1, 12, 161, 210, 1, 15, 7, 15, 11, 28,
				12, 30, 22, 26, 27, 95, 92, 28, 82, 31, 17, 2, 86, 63, 60, 79,
				39, 38, 62, 44, 32, 44, 41, 109, 39, 47, 96, 50, 47, 41, 100, 51,
				63, 53, 59, 48, 51, 54, 57, 51, 38, 60, 21, 34, 53, 37, 151, 248,
				200, 206, 196, 204, 142, 206, 140, 224, 227, 249, 225, 243, 247, 135, 212, 202,
				200, 155, 239, 209, 223, 203, 207, 252, 194, 195, 144, 193, 215, 197, 213, 149,
				233, 228, 229, 249, 252, 238, 254, 173, 172, 163, 217, 224, 166, 228, 235, 245,
				243, 250, 245, 246, 237, 191, 232, 232, 178, 227, 245, 245, 255, 243, 251, 181,
				137, 132, 134, 201, 139, 131, 204, 142, 33, 80, 132, 136, 129, 136, 196, 129,
				159, 219, 157, 138, 138, 154, 220, 152, 131, 134, 153, 129, 153, 205, 212, 134,
				165, 167, 167, 233, 190, 12, 101, 170, 163, 175, 175, 225, 163, 169, 228, 160,
				182, 251, 187, 177, 191, 171, 242, 142, 183, 243, 177, 179, 164, 190, 23, 102,
				10, 124, 64, 72, 90, 92, 109, 93, 82, 3, 67, 78, 72, 7, 80, 80,
				26, 75, 93, 93, 87, 91, 83, 19, 18, 112, 69, 80, 88, 83, 91, 21,
				71, 74, 82, 72, 92, 94, 44, 121, 103, 35, 101, 111, 112, 196, 169, 96,
				58, 119, 121, 57, 125, 115, 125, 107, 119, 63, 48, 97, 213, 190, 115, 116,
				6, 10, 72, 8, 31, 26, 175, 192, 66, 2, 2, 0, 12, 8, 68, 28,
				90, 11, 13, 21, 13, 30, 92, 60, 17, 7, 25, 7, 23, 5, 90, 59,
				37, 107, 59, 44, 110, 63, 57, 41, 45, 99, 33, 35, 52, 46, 54, 101,
				13, 51, 57, 45, 45, 30, 44, 45, 124, 115, 21, 34, 53, 37, 61, 55,
				207, 139, 201, 197, 142, 132, 153, 156, 155, 148, 151, 152, 151, 150, 157, 144,
				139, 128, 152, 205, 203, 159, 204, 216, 214, 218, 212, 222, 150, 206, 213, 149,
				239, 248, 252, 74, 47, 175, 239, 226, 242, 234, 225, 229, 233, 171, 164, 246,
				245, 247, 247, 185, 238, 92, 53, 250, 243, 255, 255, 191, 213, 248, 249, 244,
				132, 143, 135, 201, 141, 128, 129, 157, 142, 134, 148, 128, 148, 199, 136, 132,
				218, 154, 155, 154, 151, 60, 79, 147, 130, 129, 159, 146, 147, 132, 135, 150,
				171, 165, 171, 172, 162, 172, 190, 168, 163, 183, 165, 162, 169, 168, 182, 161,
				169, 174, 168, 189, 191, 171, 185, 173, 187, 176, 187, 151, 191, 187, 177, 166,
				75, 93, 77, 122, 75, 91, 88, 68, 76, 68, 83, 87, 67, 85, 77, 67,
				67, 112, 93, 64, 87, 82, 76, 82, 64, 71, 123, 92, 90, 82, 76, 69,
				101, 121, 124, 77, 118, 105, 127, 102, 107, 115, 79, 111, 100, 104, 101, 119,
				126, 114, 118, 126, 125, 115, 121, 124, 96, 87, 127, 102, 120, 123, 123, 116,
				14, 24, 9, 10, 26, 6, 26, 12, 22, 6, 44, 8, 5, 2, 10, 22,
				31, 24, 23, 9, 7, 50, 29, 30, 26, 26, 30, 20, 53, 24, 16, 16,
				56, 46, 37, 38, 56, 42, 0, 36, 33, 38, 46, 50, 35, 37, 49, 60,
				54, 52, 57, 61, 29, 48, 50, 41, 55, 43, 36, 50, 57, 39, 45, 6,
				223, 219, 216, 198, 220, 219, 229, 195, 196, 204, 210, 204, 195, 135, 192, 192,
				154, 239, 215, 201, 209, 242, 221, 205, 146, 245, 213, 210, 222, 214, 142, 149,
				243, 242, 241, 240, 163, 194, 193, 160, 230, 231, 160, 201, 206, 189, 233, 232,
				200, 254, 238, 240, 234, 165, 188, 189, 80, 36, 176, 198, 255, 249, 240, 250,
				157, 152, 200, 201, 198, 217, 216, 205, 128, 138, 148, 146, 207, 176, 129, 135,
				172, 146, 157, 142, 204, 197, 220, 31, 114, 103, 160, 157, 151, 153, 206, 213,
				234, 9, 127, 233, 171, 190, 185, 164, 178, 172, 224, 137, 169, 181, 165, 229,
				190, 190, 248, 176, 176, 171, 185, 175, 188, 182, 164, 235, 246, 185, 187, 245,
				78, 66, 91, 89, 65, 65, 69, 79, 78, 70, 83, 226, 139, 82, 72, 81,
				83, 86, 89, 20, 93, 77, 89, 92, 81, 90, 95, 95, 24, 67, 76, 65,
				232, 139, 156, 41, 205, 149, 96, 121, 107, 110, 97, 33, 101, 117, 97, 100,
				121, 114, 219, 170, 112, 63, 254, 157, 134, 241, 144, 133, 54, 69, 113, 114,
				3, 24, 28, 27, 1, 79, 142, 237, 246, 42, 14, 7, 9, 21, 9, 0,
				90, 24, 23, 9, 23, 30, 24, 18, 92, 83, 32, 178, 223, 16, 21, 25,
				37, 107, 45, 39, 110, 42, 32, 109, 33, 43, 33, 53, 102, 35, 33, 101,
				13, 51, 57, 45, 45, 30, 44, 45, 114, 48, 63, 63, 118, 26, 21, 15,
				235, 249, 249, 137, 215, 143, 207, 216, 97, 10, 206, 213, 199, 201, 203, 214,
				154, 202, 205, 122, 23, 159, 217, 206, 198, 210, 210, 208, 197, 151, 220, 212,
				233, 226, 237, 231, 234, 224, 162, 195, 237, 163, 243, 228, 166, 247, 241, 225,
				245, 187, 251, 246, 238, 246, 253, 239, 178, 187, 245, 253, 182, 231, 251, 231,
				158, 138, 152, 136, 158, 138, 128, 136, 145, 195, 133, 146, 146, 36, 69, 197,
				149, 152, 141, 137, 159, 155, 147, 212, 220, 211, 185, 159, 130, 146, 154, 129,
				171, 235, 172, 172, 238, 161, 185, 168, 180, 172, 238, 145, 180, 168, 167, 160,
				169, 186, 248, 188, 178, 255, 31, 124, 160, 182, 177, 241, 183, 185, 160, 176,
				89, 11, 76, 76, 14, 76, 94, 72, 67, 81, 0, 68, 72, 7, 118, 64,
				76, 82, 76, 23, 123, 83, 28, 77, 64, 92, 73, 84, 85, 67, 91, 21,
				100, 100, 40, 125, 103, 106, 98, 104, 34, 119, 105, 113, 105, 116, 36, 97,
				127, 59, 76, 118, 110, 112, 111, 114, 126, 122, 116, 63, 83, 100, 96, 112,
				74, 27, 26, 6, 23, 10, 15, 25, 13, 67, 5, 18, 18, 164, 197, 69,
				29, 30, 23, 11, 12, 26, 26, 24, 0, 22, 30, 18, 31, 22, 16, 26,
				106, 46, 38, 105, 27, 27, 1, 109, 108, 99, 22, 52, 35, 43, 50, 32,
				122, 58, 120, 58, 63, 51, 63, 40, 62, 50, 34, 113, 58, 54, 116, 35,
				195, 216, 220, 200, 142, 223, 222, 200, 212, 202, 193, 129, 214, 198, 214, 196,
				154, 206, 203, 216, 204, 159, 217, 206, 211, 147, 202, 222, 216, 214, 154, 240,
				249, 251, 237, 251, 239, 175, 237, 173, 243, 246, 229, 161, 242, 226, 246, 232,
				243, 245, 253, 185, 250, 250, 188, 250, 247, 253, 245, 227, 247, 229, 231, 240,
				202, 142, 132, 201, 141, 128, 130, 153, 135, 155, 148, 142, 198, 146, 150, 135,
				155, 149, 151, 215, 185, 138, 157, 143, 150, 146, 130, 209, 149, 130, 134, 131,
				171, 184, 232, 225, 138, 151, 138, 228, 157, 160, 181, 179, 176, 166, 183, 235,
				190, 163, 190, 157, 134, 153, 252, 245, 248, 253, 180, 169, 176, 254, 168, 255,
				4, 79, 80, 79, 105, 90, 77, 95, 70, 66, 82, 1, 86, 82, 74, 81,
				85, 72, 24, 17, 125, 108, 106, 20, 109, 67, 69, 95, 66, 88, 71, 27,
				105, 120, 126, 74, 93, 89, 44, 37, 40, 45, 99, 114, 112, 46, 120, 47,
				52, 120, 107, 111, 121, 122, 115, 111, 119, 117, 85, 125, 115, 112, 125, 103,
				74, 44, 13, 6, 58, 38, 42, 43, 66, 75, 36, 36, 43, 78, 35, 0,
				21, 47, 49, 63, 56, 95, 84, 87, 92, 7, 25, 23, 77, 93, 90, 1,
				35, 45, 46, 96, 50, 101, 98, 57, 43, 37, 123, 107, 104, 51, 45, 35,
				60, 39, 12, 54, 58, 48, 47, 125, 62, 60, 35, 113, 55, 37, 55, 61,
				195, 221, 199, 218, 142, 135, 134, 131, 136, 138, 220, 139, 136, 141, 223, 149,
				199, 155, 123, 46, 158, 196, 141, 192, 146, 208, 213, 221, 210, 214, 199, 149,
				238, 238, 168, 247, 245, 189, 182, 189, 172, 160, 253, 161, 235, 167, 70, 50,
				186, 248, 247, 237, 255, 236, 188, 230, 161, 169, 214, 160, 235, 183, 245, 181,
				145, 223, 210, 175, 223, 146, 204, 128, 194, 33, 87, 193, 179, 179, 169, 197,
				129, 206, 133, 150, 140, 150, 155, 148, 156, 176, 145, 157, 149, 130, 152, 148,
				234, 167, 169, 233, 184, 166, 191, 185, 163, 227, 176, 179, 163, 177, 173, 164,
				250, 186, 182, 173, 187, 172, 252, 185, 183, 243, 181, 169, 166, 184, 166, 161,
				75, 89, 8, 69, 79, 92, 12, 78, 87, 81, 86, 64, 85, 9, 97, 93,
				74, 84, 74, 77, 95, 77, 28, 94, 71, 65, 70, 80, 69, 23, 80, 80,
				42, 101, 97, 127, 107, 99, 72, 85, 68, 35, 112, 96, 116, 102, 36, 68,
				111, 111, 119, 90, 95, 91, 60, 100, 50, 80, 121, 103, 127, 123, 52, 38,
				46, 75, 64, 67, 64, 11, 20, 11, 75, 31, 74, 79, 2, 31, 2, 30,
				74, 65, 54, 73, 3, 95, 31, 8, 0, 5, 17, 2, 86, 16, 1, 20,
				56, 47, 41, 45, 47, 60, 108, 40, 44, 99, 59, 112, 59, 107, 100, 32,
				52, 123, 59, 54, 49, 45, 56, 56, 60, 50, 52, 48, 37, 119, 1, 1,
				231, 139, 218, 204, 207, 195, 201, 222, 140, 230, 216, 209, 201, 213, 208, 196,
				200, 155, 252, 225, 248, 241, 211, 157, 193, 214, 144, 193, 195, 211, 219, 149,
				237, 254, 233, 251, 234, 238, 254, 173, 231, 239, 160, 197, 222, 193, 190, 165,
				222, 254, 235, 250, 255, 237, 251, 252, 225, 179, 242, 254, 228, 229, 245, 241,
				139, 152, 210, 201, 157, 138, 204, 129, 139, 129, 133, 147, 135, 149, 139, 139,
				218, 128, 200, 195, 176, 206, 129, 221, 191, 177, 222, 179, 153, 133, 134, 148,
				184, 235, 172, 172, 189, 172, 173, 191, 165, 162, 179, 238, 139, 134, 158, 132,
				136, 138, 246, 141, 177, 175, 179, 144, 179, 163, 254, 132, 159, 236, 183, 186,
				71, 91, 71, 71, 75, 65, 88, 2, 79, 66, 73, 79, 81, 78, 74, 65,
				85, 76, 22, 65, 95, 82, 80, 74, 87, 81, 82, 67, 87, 89, 80, 88,
				107, 38, 109, 122, 122, 122, 104, 100, 109, 45, 112, 111, 97, 78, 106, 99,
				117, 105, 117, 124, 62, 124, 115, 109, 123, 114, 116, 126, 44, 55, 100, 214,
				195, 12, 9, 5, 1, 79, 9, 3, 66, 52, 8, 0, 18, 20, 37, 21,
				10, 91, 27, 22, 16, 95, 49, 60, 40, 50, 34, 32, 88, 50, 24, 85,
				58, 36, 58, 61, 47, 63, 45, 61, 39, 47, 37, 50, 102, 34, 55, 49,
				153, 250, 120, 54, 61, 42, 44, 60, 54, 60, 106, 113, 63, 57, 32, 48,
				196, 223, 201, 137, 202, 202, 140, 195, 215, 198, 214, 206, 136, 136, 233, 228,
				224, 250, 234, 232, 144, 235, 211, 205, 221, 254, 209, 193, 152, 226, 253, 142,
				233, 228, 229, 249, 225, 225, 233, 227, 246, 172, 242, 228, 246, 232, 246, 241,
				237, 242, 246, 253, 241, 232, 178, 229, 243, 254, 252, 252, 243, 228, 231, 244,
				141, 142, 165, 140, 128, 156, 141, 135, 135, 195, 146, 132, 135, 131, 157, 134,
				150, 146, 155, 146, 155, 141, 142, 146, 128, 145, 159, 132, 152, 147, 135, 130,
				163, 165, 172, 166, 185, 188, 169, 172, 176, 160, 168, 163, 169, 178, 170, 161,
				169, 152, 180, 188, 191, 173, 185, 185, 151, 161, 162, 190, 164, 247, 177, 187,
				10, 78, 68, 9, 67, 78, 92, 76, 12, 75, 84, 85, 86, 84, 30, 10,
				21, 79, 87, 73, 81, 82, 93, 77, 28, 86, 72, 80, 91, 71, 88, 80,
				37, 69, 103, 41, 125, 106, 44, 125, 119, 103, 111, 33, 101, 102, 118, 98,
				123, 105, 56, 117, 127, 63, 108, 222, 179, 116, 121, 127, 119, 55, 112, 112,
				6, 75, 5, 8, 30, 14, 76, 69, 75, 77, 23, 8, 8, 74, 28, 93,
				76, 12, 17, 23, 83, 7, 74, 73, 5, 26, 30, 92, 23, 5, 25, 67,
				126, 57, 61, 39, 58, 38, 33, 40, 49, 45, 33, 53, 47, 49, 33, 18,
				63, 57, 14, 48, 59, 40, 110, 17, 61, 50, 52, 52, 36, 121, 48, 57,
				198, 132, 229, 232, 244, 238, 254, 252, 140, 247, 207, 209, 201, 234, 197, 213,
				148, 238, 241, 130, 221, 208, 209, 205, 221, 221, 213, 223, 194, 152, 217, 212,
				250, 227, 231, 250, 250, 160, 225, 236, 242, 245, 233, 228, 241, 169, 252, 228,
				247, 247, 240, 237, 234, 239, 239, 167, 189, 188, 228, 254, 230, 248, 249, 244,
				154, 197, 141, 145, 143, 130, 156, 129, 135, 204, 137, 143, 130, 130, 156, 203,
				146, 143, 149, 149, 151, 145, 149, 137, 158, 154, 147, 148, 152, 132, 145, 155,
				165, 191, 161, 170, 171, 164, 169, 180, 144, 166, 179, 180, 170, 179, 165, 183,
				191, 186, 145, 183, 184, 176, 175, 184, 179, 161, 179, 185, 132, 178, 167, 160,
				70, 95, 91, 89, 92, 64, 75, 95, 71, 80, 83, 81, 84, 72, 71, 64,
				73, 72, 93, 93, 85, 82, 80, 94, 93, 93, 68, 84, 78, 67, 67, 92,
				100, 111, 103, 126, 93, 123, 109, 121, 103, 111, 111, 98, 103, 107, 66, 108,
				118, 126, 90, 108, 109, 124, 125, 111, 50, 114, 115, 101, 99, 118, 120, 124,
				16, 10, 11, 0, 173, 220, 2, 40, 14, 67, 3, 14, 8, 19, 1, 29,
				14, 20, 88, 12, 12, 29, 29, 19, 29, 83, 21, 2, 86, 7, 21, 7,
				62, 46, 104, 45, 43, 111, 24, 34, 50, 44, 13, 32, 54, 103, 20, 55,
				53, 117, 28, 48, 60, 42, 54, 60, 114, 35, 34, 56, 59, 50, 38, 58,
				138, 206, 196, 137, 109, 14, 222, 200, 195, 141, 231, 196, 200, 194, 214, 196,
				200, 155, 219, 214, 208, 203, 217, 197, 198, 220, 215, 212, 216, 210, 198, 212,
				248, 171, 237, 229, 174, 236, 227, 227, 246, 230, 248, 245, 233, 167, 241, 247,
				248, 250, 246, 246, 208, 240, 188, 238, 247, 179, 245, 255, 245, 248, 250, 225,
				152, 40, 91, 201, 204, 205, 194, 205, 178, 145, 149, 132, 132, 134, 196, 134,
				149, 149, 216, 150, 138, 141, 147, 221, 156, 156, 157, 147, 132, 146, 212, 154,
				234, 174, 187, 170, 188, 166, 174, 168, 226, 175, 161, 181, 234, 231, 168, 170,
				180, 245, 154, 172, 173, 188, 189, 175, 176, 166, 163, 178, 183, 165, 244, 176,
				70, 11, 68, 92, 73, 78, 94, 105, 75, 65, 85, 75, 71, 7, 84, 87,
				83, 86, 93, 75, 81, 31, 89, 81, 18, 240, 145, 67, 83, 86, 20, 80,
				100, 43, 109, 101, 46, 98, 109, 125, 99, 45, 80, 115, 105, 100, 97, 118,
				123, 105, 104, 107, 113, 124, 121, 110, 115, 97, 85, 125, 54, 103, 120, 116,
				4, 75, 46, 27, 11, 10, 76, 29, 7, 17, 13, 8, 18, 2, 68, 166,
				219, 9, 29, 24, 13, 95, 24, 24, 82, 27, 17, 2, 2, 22, 84, 14,
				122, 113, 6, 121, 51, 111, 36, 44, 98, 58, 96, 36, 53, 51, 37, 101,
				46, 50, 61, 55, 59, 127, 39, 108, 104, 29, 97, 44, 118, 63, 53, 123,
				138, 249, 205, 205, 219, 204, 201, 141, 199, 207, 128, 98, 7, 213, 193, 196,
				154, 212, 152, 201, 223, 204, 221, 157, 211, 147, 228, 222, 198, 216, 249, 212,
				250, 171, 216, 251, 225, 161, 172, 79, 53, 163, 197, 209, 213, 192, 190, 205,
				245, 233, 249, 185, 250, 250, 188, 244, 252, 231, 245, 227, 248, 242, 224, 197,
				143, 140, 137, 201, 154, 154, 204, 172, 178, 170, 192, 138, 131, 158, 196, 149,
				155, 137, 153, 217, 157, 144, 146, 137, 155, 157, 133, 144, 132, 217, 128, 154,
				186, 164, 165, 168, 190, 226, 167, 168, 187, 160, 168, 164, 165, 172, 233, 139,
				244, 175, 177, 191, 157, 144, 140, 228, 226, 159, 177, 241, 181, 187, 181, 163,
				79, 11, 77, 90, 14, 89, 239, 140, 78, 74, 68, 64, 10, 7, 84, 64,
				72, 84, 24, 81, 81, 70, 28, 68, 83, 19, 67, 84, 22, 86, 83, 90,
				126, 106, 122, 102, 96, 47, 127, 120, 113, 35, 100, 100, 117, 100, 101, 119,
				125, 122, 107, 55, 62, 79, 115, 121, 96, 208, 177, 98, 54, 115, 113, 102,
				9, 10, 26, 14, 15, 29, 76, 0, 3, 160, 209, 0, 8, 6, 74, 42,
				10, 30, 22, 45, 17, 15, 19, 26, 0, 18, 0, 25, 15, 87, 26, 26,
				106, 57, 45, 42, 33, 33, 35, 46, 39, 99, 37, 50, 50, 38, 100, 38,
				54, 58, 46, 60, 112, 127, 14, 56, 36, 58, 35, 48, 118, 38, 33, 48,
				138, 199, 201, 137, 205, 192, 220, 196, 195, 208, 212, 196, 134, 196, 203, 200,
				202, 215, 221, 205, 223, 159, 216, 216, 193, 215, 213, 145, 219, 206, 251, 197,
				239, 229, 220, 230, 254, 224, 162, 219, 231, 241, 233, 231, 239, 228, 229, 247,
				186, 248, 244, 248, 232, 250, 234, 248, 224, 250, 246, 248, 245, 246, 230, 181,
				134, 138, 200, 138, 130, 142, 154, 136, 139, 141, 132, 132, 158, 201, 140, 145,
				151, 151, 182, 150, 222, 140, 153, 221, 151, 157, 147, 158, 152, 131, 134, 54,
				121, 235, 164, 168, 238, 172, 173, 191, 178, 166, 180, 160, 230, 163, 161, 169,
				250, 182, 185, 169, 191, 229, 252, 169, 189, 163, 191, 188, 183, 167, 250, 176,
				82, 74, 69, 89, 66, 74, 98, 66, 2, 80, 69, 1, 67, 73, 71, 74,
				84, 79, 74, 250, 141, 31, 107, 88, 80, 101, 89, 84, 65, 5, 20, 103,
				127, 101, 124, 96, 99, 106, 34, 45, 75, 109, 115, 117, 197, 166, 104, 100,
				118, 116, 56, 125, 123, 108, 120, 120, 50, 123, 100, 101, 102, 100, 46, 58,
				69, 15, 13, 31, 11, 3, 3, 29, 7, 17, 78, 12, 15, 4, 22, 10,
				9, 20, 30, 13, 80, 28, 19, 16, 93, 30, 25, 18, 4, 24, 7, 26,
				44, 63, 101, 44, 42, 40, 41, 98, 53, 38, 34, 55, 47, 34, 51, 119,
				117, 123, 33, 121, 40, 42, 57, 49, 36, 54, 112, 48, 118, 54, 54, 39,
				195, 217, 136, 197, 207, 143, 218, 200, 204, 215, 193, 207, 199, 137, 234, 202,
				154, 200, 221, 153, 206, 202, 216, 210, 146, 218, 222, 216, 213, 222, 213, 199,
				170, 238, 228, 169, 227, 238, 252, 236, 162, 171, 215, 228, 228, 209, 237, 224,
				237, 169, 177, 163, 190, 165, 188
			};
			// Passes over the whole array once. It must run exactly once, because a second pass
			// would put the mask back on. Decode does no unmasking of its own and relies on this
			// loop having finished.
			for (int i = 0; i < StringTable.EncodedBytes.Length; i++)
			{
				// The XOR is done in int and then cast to byte, which keeps only the low 8 bits,
				// so the mask depends on i mod 256. For example, i = 0 gives 170, i = 170 gives 0,
				// i = 300 gives 44 ^ 170 = 134, and i = 256 gives 170 again.
				StringTable.EncodedBytes[i] = (byte)((int)StringTable.EncodedBytes[i] ^ i ^ 170);
			}
		}

		/// <summary>
		/// The only code that fills the cache. Callers pass a matching slot index and byte slice.
		/// There is no lock: two threads reaching the same empty slot may both decode and store.
		/// Both strings have equal content and the later store stays, so callers may get different
		/// instances with the same text.
		/// </summary>
		private static string Decode(int index, int offset, int length)
		{
			// GetString throws ArgumentOutOfRangeException when offset or length is negative or
			// when offset + length runs past the array end. Invalid byte sequences become U+FFFD
			// through the default replacement fallback of Encoding.UTF8.
			string result = Encoding.UTF8.GetString(StringTable.EncodedBytes, offset, length);
			// Storing before returning sends the next accessor call down the cached branch. In
			// single-threaded use, each slice is therefore decoded at most once.
			StringTable.CachedStrings[index] = result;
			return result;
		}

		/// <summary>
		/// Internal and writable. After the static constructor it holds plain UTF-8. Code elsewhere
		/// in the assembly that writes into it affects only strings whose slots are still null.
		/// </summary>
		internal static byte[] EncodedBytes;
		/// <summary>
		/// Internal and writable. Putting a non-null string in a slot makes the matching accessor
		/// return it without decoding, and putting null back makes the next call decode the slice
		/// again.
		/// </summary>
		internal static string[] CachedStrings;
	}
}
