/*
 * Maps an integer index to an HSLColor through a static dictionary that has one entry for each key
 * from 0 to 255. GetDxfColor is the only public entry point. It answers any index outside that
 * range with HSLColor.White. For an index inside the range, it builds the dictionary through
 * InitTable on its first such call and then reads the entry. The dictionary is the only shared
 * state: it stays null until that first in-range call and is never cleared afterwards, so every
 * later lookup reuses the same entries. Callers need no setup step, because the lookup itself
 * triggers the build.
 */
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.Conversion.Dxf
{
  /// <summary>
  /// Holds only static members, so the single table is shared by every caller and everything the
  /// class does is reached through the type itself rather than through an instance.
  /// </summary>
  public class ColorTable
  {
    #region Private Fields
    /// <summary>
    /// Null until the first in-range call to GetDxfColor. After InitTable runs, it holds exactly
    /// 256 entries keyed 0 to 255 with no gaps, which is what lets GetDxfColor index it directly
    /// once its range check has passed. Nothing in this class removes or replaces entries after the
    /// build.
    /// </summary>
    private static Dictionary<int, HSLColor> _dxfColorTable;
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the table colour for an index in 0 to 255 and HSLColor.White for anything else. For
    /// example, GetDxfColor(3) builds the table if it is still null and returns the entry made from
    /// FromArgb(255, 0, 255, 0). GetDxfColor(-1) and GetDxfColor(256) both return HSLColor.White
    /// without touching the table at all.
    /// </summary>
    public static HSLColor GetDxfColor(int dxfColor)
    {
      
      // The bounds check runs before initialisation, so out-of-range input never causes the table
      // to be built. Its limits cover exactly the keys InitTable adds, so any value that passes it
      // is guaranteed to be present and the indexer below cannot throw KeyNotFoundException.
      if (dxfColor < 0 || dxfColor > 255)
        return HSLColor.White;
      // Lazy build: the first in-range call pays the cost of creating all 256 entries, and every
      // later call skips straight to the lookup because the field is no longer null.
      if (_dxfColorTable == null)
        InitTable();

      // Uses the direct indexer rather than TryGetValue, relying on the range check above together
      // with the complete, gap-free key set that InitTable produces.
      return _dxfColorTable[dxfColor];
    }


    #endregion

    #region Private Methods


    /// <summary>
    /// Fills the shared dictionary with one entry for each integer from 0 through 255 in ascending
    /// order. Every entry is built with 255 as the first FromArgb argument, followed by three
    /// further arguments, each between 0 and 255. It is called only from GetDxfColor, and only
    /// while the field is still null.
    /// </summary>
    private static void InitTable()
    {
      // A fresh dictionary is assigned before any Add call, so the Adds below never meet an
      // existing key and cannot throw for a duplicate. If this method ran a second time, it would
      // simply replace the earlier table with an equal one.
      _dxfColorTable = new Dictionary<int, HSLColor>();
      // Keys 0 to 9 each have their own arguments and follow no shared pattern. From key 10
      // onward, the entries follow the block grouping described at key 10, and keys 250 to 255
      // form a separate run at the end.
      _dxfColorTable.Add(0, HSLColor.FromArgb(255, 0, 0, 0));
      // Keys 1 to 6 reappear later with identical arguments at keys 10, 50, 90, 130, 170 and 210
      // respectively. Two different indices can therefore give equal colours, so mapping a colour
      // back to an index would not be unique.
      _dxfColorTable.Add(1, HSLColor.FromArgb(255, 255, 0, 0));
      _dxfColorTable.Add(2, HSLColor.FromArgb(255, 255, 255, 0));
      _dxfColorTable.Add(3, HSLColor.FromArgb(255, 0, 255, 0));
      _dxfColorTable.Add(4, HSLColor.FromArgb(255, 0, 255, 255));
      _dxfColorTable.Add(5, HSLColor.FromArgb(255, 0, 0, 255));
      _dxfColorTable.Add(6, HSLColor.FromArgb(255, 255, 0, 255));
      // Key 7 uses the same arguments as key 255 at the very end of the table, so looking up
      // either index gives equal colours.
      _dxfColorTable.Add(7, HSLColor.FromArgb(255, 255, 255, 255));
      // Keys 8 and 9 have all three colour arguments equal, as do keys 250 to 255 further down.
      _dxfColorTable.Add(8, HSLColor.FromArgb(255, 65, 65, 65));
      _dxfColorTable.Add(9, HSLColor.FromArgb(255, 128, 128, 128));
      // Keys 10 to 249 form 24 blocks of ten consecutive keys, each block starting at a multiple
      // of ten. Within a block, the largest of the three colour arguments steps down through 255,
      // 189, 129, 104 and 79 across the five key pairs. Each even key has at least one argument of
      // 0, and the odd key after it has none. For example, key 10 is (255, 0, 0) and key 11 is
      // (255, 170, 170), then key 12 is (189, 0, 0).
      _dxfColorTable.Add(10, HSLColor.FromArgb(255, 255, 0, 0));
      _dxfColorTable.Add(11, HSLColor.FromArgb(255, 255, 170, 170));
      _dxfColorTable.Add(12, HSLColor.FromArgb(255, 189, 0, 0));
      _dxfColorTable.Add(13, HSLColor.FromArgb(255, 189, 126, 126));
      _dxfColorTable.Add(14, HSLColor.FromArgb(255, 129, 0, 0));
      _dxfColorTable.Add(15, HSLColor.FromArgb(255, 129, 86, 86));
      _dxfColorTable.Add(16, HSLColor.FromArgb(255, 104, 0, 0));
      _dxfColorTable.Add(17, HSLColor.FromArgb(255, 104, 69, 69));
      _dxfColorTable.Add(18, HSLColor.FromArgb(255, 79, 0, 0));
      _dxfColorTable.Add(19, HSLColor.FromArgb(255, 79, 53, 53));
      _dxfColorTable.Add(20, HSLColor.FromArgb(255, 255, 63, 0));
      _dxfColorTable.Add(21, HSLColor.FromArgb(255, 255, 191, 170));
      _dxfColorTable.Add(22, HSLColor.FromArgb(255, 189, 46, 0));
      _dxfColorTable.Add(23, HSLColor.FromArgb(255, 189, 141, 126));
      _dxfColorTable.Add(24, HSLColor.FromArgb(255, 129, 31, 0));
      _dxfColorTable.Add(25, HSLColor.FromArgb(255, 129, 96, 86));
      _dxfColorTable.Add(26, HSLColor.FromArgb(255, 104, 25, 0));
      _dxfColorTable.Add(27, HSLColor.FromArgb(255, 104, 78, 69));
      _dxfColorTable.Add(28, HSLColor.FromArgb(255, 79, 19, 0));
      _dxfColorTable.Add(29, HSLColor.FromArgb(255, 79, 59, 53));
      _dxfColorTable.Add(30, HSLColor.FromArgb(255, 255, 127, 0));
      _dxfColorTable.Add(31, HSLColor.FromArgb(255, 255, 212, 170));
      _dxfColorTable.Add(32, HSLColor.FromArgb(255, 189, 94, 0));
      _dxfColorTable.Add(33, HSLColor.FromArgb(255, 189, 157, 126));
      _dxfColorTable.Add(34, HSLColor.FromArgb(255, 129, 64, 0));
      _dxfColorTable.Add(35, HSLColor.FromArgb(255, 129, 107, 86));
      _dxfColorTable.Add(36, HSLColor.FromArgb(255, 104, 52, 0));
      _dxfColorTable.Add(37, HSLColor.FromArgb(255, 104, 86, 29));
      _dxfColorTable.Add(38, HSLColor.FromArgb(255, 79, 39, 0));
      _dxfColorTable.Add(39, HSLColor.FromArgb(255, 79, 66, 53));
      _dxfColorTable.Add(40, HSLColor.FromArgb(255, 255, 191, 0));
      _dxfColorTable.Add(41, HSLColor.FromArgb(255, 255, 243, 170));
      _dxfColorTable.Add(42, HSLColor.FromArgb(255, 189, 141, 0));
      _dxfColorTable.Add(43, HSLColor.FromArgb(255, 189, 173, 126));
      _dxfColorTable.Add(44, HSLColor.FromArgb(255, 129, 96, 0));
      _dxfColorTable.Add(45, HSLColor.FromArgb(255, 129, 118, 86));
      _dxfColorTable.Add(46, HSLColor.FromArgb(255, 104, 78, 0));
      _dxfColorTable.Add(47, HSLColor.FromArgb(255, 104, 95, 69));
      _dxfColorTable.Add(48, HSLColor.FromArgb(255, 79, 59, 0));
      _dxfColorTable.Add(49, HSLColor.FromArgb(255, 79, 73, 53));
      // Block starting at 50, whose first entry repeats key 2's arguments; the largest argument
      // restarts at 255 here, as it does at the start of every block.
      _dxfColorTable.Add(50, HSLColor.FromArgb(255, 255, 255, 0));
      _dxfColorTable.Add(51, HSLColor.FromArgb(255, 255, 255, 170));
      _dxfColorTable.Add(52, HSLColor.FromArgb(255, 189, 189, 0));
      _dxfColorTable.Add(53, HSLColor.FromArgb(255, 189, 189, 126));
      _dxfColorTable.Add(54, HSLColor.FromArgb(255, 129, 129, 0));
      _dxfColorTable.Add(55, HSLColor.FromArgb(255, 129, 129, 86));
      _dxfColorTable.Add(56, HSLColor.FromArgb(255, 104, 104, 0));
      _dxfColorTable.Add(57, HSLColor.FromArgb(255, 104, 104, 69));
      _dxfColorTable.Add(58, HSLColor.FromArgb(255, 79, 79, 0));
      _dxfColorTable.Add(59, HSLColor.FromArgb(255, 79, 79, 53));
      _dxfColorTable.Add(60, HSLColor.FromArgb(255, 191, 255, 0));
      _dxfColorTable.Add(61, HSLColor.FromArgb(255, 234, 255, 170));
      _dxfColorTable.Add(62, HSLColor.FromArgb(255, 141, 189, 0));
      _dxfColorTable.Add(63, HSLColor.FromArgb(255, 173, 189, 126));
      _dxfColorTable.Add(64, HSLColor.FromArgb(255, 96, 129, 0));
      _dxfColorTable.Add(65, HSLColor.FromArgb(255, 118, 129, 86));
      _dxfColorTable.Add(66, HSLColor.FromArgb(255, 78, 104, 0));
      _dxfColorTable.Add(67, HSLColor.FromArgb(255, 95, 104, 69));
      _dxfColorTable.Add(68, HSLColor.FromArgb(255, 59, 79, 0));
      _dxfColorTable.Add(69, HSLColor.FromArgb(255, 73, 79, 53));
      _dxfColorTable.Add(70, HSLColor.FromArgb(255, 127, 255, 0));
      _dxfColorTable.Add(71, HSLColor.FromArgb(255, 212, 255, 170));
      _dxfColorTable.Add(72, HSLColor.FromArgb(255, 94, 189, 0));
      _dxfColorTable.Add(73, HSLColor.FromArgb(255, 157, 189, 126));
      _dxfColorTable.Add(74, HSLColor.FromArgb(255, 64, 129, 0));
      _dxfColorTable.Add(75, HSLColor.FromArgb(255, 107, 129, 86));
      _dxfColorTable.Add(76, HSLColor.FromArgb(255, 52, 104, 0));
      _dxfColorTable.Add(77, HSLColor.FromArgb(255, 86, 104, 69));
      _dxfColorTable.Add(78, HSLColor.FromArgb(255, 39, 79, 0));
      _dxfColorTable.Add(79, HSLColor.FromArgb(255, 66, 79, 53));
      _dxfColorTable.Add(80, HSLColor.FromArgb(255, 63, 255, 0));
      _dxfColorTable.Add(81, HSLColor.FromArgb(255, 191, 255, 170));
      _dxfColorTable.Add(82, HSLColor.FromArgb(255, 46, 189, 0));
      _dxfColorTable.Add(83, HSLColor.FromArgb(255, 141, 189, 126));
      _dxfColorTable.Add(84, HSLColor.FromArgb(255, 31, 129, 0));
      _dxfColorTable.Add(85, HSLColor.FromArgb(255, 96, 129, 86));
      _dxfColorTable.Add(86, HSLColor.FromArgb(255, 25, 104, 0));
      _dxfColorTable.Add(87, HSLColor.FromArgb(255, 78, 104, 69));
      _dxfColorTable.Add(88, HSLColor.FromArgb(255, 19, 79, 0));
      _dxfColorTable.Add(89, HSLColor.FromArgb(255, 59, 79, 53));
      // Block starting at 90, whose first entry repeats key 3's arguments.
      _dxfColorTable.Add(90, HSLColor.FromArgb(255, 0, 255, 0));
      _dxfColorTable.Add(91, HSLColor.FromArgb(255, 170, 255, 170));
      _dxfColorTable.Add(92, HSLColor.FromArgb(255, 0, 189, 0));
      _dxfColorTable.Add(93, HSLColor.FromArgb(255, 126, 189, 126));
      _dxfColorTable.Add(94, HSLColor.FromArgb(255, 0, 129, 0));
      _dxfColorTable.Add(95, HSLColor.FromArgb(255, 86, 129, 86));
      _dxfColorTable.Add(96, HSLColor.FromArgb(255, 0, 104, 0));
      _dxfColorTable.Add(97, HSLColor.FromArgb(255, 69, 104, 69));
      _dxfColorTable.Add(98, HSLColor.FromArgb(255, 0, 79, 0));
      _dxfColorTable.Add(99, HSLColor.FromArgb(255, 53, 79, 53));
      _dxfColorTable.Add(100, HSLColor.FromArgb(255, 0, 255, 63));
      _dxfColorTable.Add(101, HSLColor.FromArgb(255, 170, 255, 191));
      _dxfColorTable.Add(102, HSLColor.FromArgb(255, 0, 189, 46));
      _dxfColorTable.Add(103, HSLColor.FromArgb(255, 126, 189, 141));
      _dxfColorTable.Add(104, HSLColor.FromArgb(255, 0, 129, 31));
      _dxfColorTable.Add(105, HSLColor.FromArgb(255, 86, 129, 96));
      _dxfColorTable.Add(106, HSLColor.FromArgb(255, 0, 104, 25));
      _dxfColorTable.Add(107, HSLColor.FromArgb(255, 69, 104, 78));
      _dxfColorTable.Add(108, HSLColor.FromArgb(255, 0, 79, 19));
      _dxfColorTable.Add(109, HSLColor.FromArgb(255, 53, 79, 59));
      _dxfColorTable.Add(110, HSLColor.FromArgb(255, 0, 255, 127));
      _dxfColorTable.Add(111, HSLColor.FromArgb(255, 170, 255, 212));
      _dxfColorTable.Add(112, HSLColor.FromArgb(255, 0, 189, 94));
      _dxfColorTable.Add(113, HSLColor.FromArgb(255, 126, 189, 157));
      _dxfColorTable.Add(114, HSLColor.FromArgb(255, 0, 129, 64));
      _dxfColorTable.Add(115, HSLColor.FromArgb(255, 86, 129, 107));
      _dxfColorTable.Add(116, HSLColor.FromArgb(255, 0, 104, 52));
      _dxfColorTable.Add(117, HSLColor.FromArgb(255, 69, 104, 86));
      _dxfColorTable.Add(118, HSLColor.FromArgb(255, 0, 79, 39));
      _dxfColorTable.Add(119, HSLColor.FromArgb(255, 53, 79, 66));
      _dxfColorTable.Add(120, HSLColor.FromArgb(255, 0, 255, 191));
      _dxfColorTable.Add(121, HSLColor.FromArgb(255, 170, 255, 234));
      _dxfColorTable.Add(122, HSLColor.FromArgb(255, 0, 189, 141));
      _dxfColorTable.Add(123, HSLColor.FromArgb(255, 126, 189, 173));
      _dxfColorTable.Add(124, HSLColor.FromArgb(255, 0, 129, 96));
      _dxfColorTable.Add(125, HSLColor.FromArgb(255, 86, 129, 118));
      _dxfColorTable.Add(126, HSLColor.FromArgb(255, 0, 104, 78));
      _dxfColorTable.Add(127, HSLColor.FromArgb(255, 69, 104, 95));
      _dxfColorTable.Add(128, HSLColor.FromArgb(255, 0, 79, 59));
      _dxfColorTable.Add(129, HSLColor.FromArgb(255, 53, 79, 73));
      // Block starting at 130, whose first entry repeats key 4's arguments.
      _dxfColorTable.Add(130, HSLColor.FromArgb(255, 0, 255, 255));
      _dxfColorTable.Add(131, HSLColor.FromArgb(255, 170, 255, 255));
      _dxfColorTable.Add(132, HSLColor.FromArgb(255, 0, 189, 189));
      _dxfColorTable.Add(133, HSLColor.FromArgb(255, 126, 189, 189));
      _dxfColorTable.Add(134, HSLColor.FromArgb(255, 0, 129, 129));
      _dxfColorTable.Add(135, HSLColor.FromArgb(255, 86, 129, 129));
      _dxfColorTable.Add(136, HSLColor.FromArgb(255, 0, 104, 104));
      _dxfColorTable.Add(137, HSLColor.FromArgb(255, 69, 104, 104));
      _dxfColorTable.Add(138, HSLColor.FromArgb(255, 0, 79, 79));
      _dxfColorTable.Add(139, HSLColor.FromArgb(255, 53, 79, 79));
      _dxfColorTable.Add(140, HSLColor.FromArgb(255, 0, 191, 255));
      _dxfColorTable.Add(141, HSLColor.FromArgb(255, 170, 234, 255));
      _dxfColorTable.Add(142, HSLColor.FromArgb(255, 0, 141, 189));
      _dxfColorTable.Add(143, HSLColor.FromArgb(255, 126, 173, 189));
      _dxfColorTable.Add(144, HSLColor.FromArgb(255, 0, 96, 129));
      _dxfColorTable.Add(145, HSLColor.FromArgb(255, 86, 118, 129));
      _dxfColorTable.Add(146, HSLColor.FromArgb(255, 0, 78, 104));
      _dxfColorTable.Add(147, HSLColor.FromArgb(255, 69, 95, 104));
      _dxfColorTable.Add(148, HSLColor.FromArgb(255, 0, 59, 79));
      _dxfColorTable.Add(149, HSLColor.FromArgb(255, 53, 73, 79));
      _dxfColorTable.Add(150, HSLColor.FromArgb(255, 0, 127, 255));
      _dxfColorTable.Add(151, HSLColor.FromArgb(255, 170, 212, 255));
      _dxfColorTable.Add(152, HSLColor.FromArgb(255, 0, 94, 189));
      _dxfColorTable.Add(153, HSLColor.FromArgb(255, 126, 157, 189));
      _dxfColorTable.Add(154, HSLColor.FromArgb(255, 0, 64, 129));
      _dxfColorTable.Add(155, HSLColor.FromArgb(255, 86, 107, 129));
      _dxfColorTable.Add(156, HSLColor.FromArgb(255, 0, 52, 104));
      _dxfColorTable.Add(157, HSLColor.FromArgb(255, 69, 86, 104));
      _dxfColorTable.Add(158, HSLColor.FromArgb(255, 0, 39, 79));
      _dxfColorTable.Add(159, HSLColor.FromArgb(255, 53, 66, 79));
      _dxfColorTable.Add(160, HSLColor.FromArgb(255, 0, 63, 255));
      _dxfColorTable.Add(161, HSLColor.FromArgb(255, 170, 191, 255));
      _dxfColorTable.Add(162, HSLColor.FromArgb(255, 0, 46, 189));
      _dxfColorTable.Add(163, HSLColor.FromArgb(255, 126, 141, 189));
      _dxfColorTable.Add(164, HSLColor.FromArgb(255, 0, 31, 129));
      _dxfColorTable.Add(165, HSLColor.FromArgb(255, 86, 96, 129));
      _dxfColorTable.Add(166, HSLColor.FromArgb(255, 0, 25, 104));
      _dxfColorTable.Add(167, HSLColor.FromArgb(255, 69, 78, 104));
      _dxfColorTable.Add(168, HSLColor.FromArgb(255, 0, 19, 79));
      _dxfColorTable.Add(169, HSLColor.FromArgb(255, 53, 59, 79));
      // Block starting at 170, whose first entry repeats key 5's arguments.
      _dxfColorTable.Add(170, HSLColor.FromArgb(255, 0, 0, 255));
      _dxfColorTable.Add(171, HSLColor.FromArgb(255, 170, 170, 255));
      _dxfColorTable.Add(172, HSLColor.FromArgb(255, 0, 0, 189));
      _dxfColorTable.Add(173, HSLColor.FromArgb(255, 126, 126, 189));
      _dxfColorTable.Add(174, HSLColor.FromArgb(255, 0, 0, 129));
      _dxfColorTable.Add(175, HSLColor.FromArgb(255, 86, 86, 129));
      _dxfColorTable.Add(176, HSLColor.FromArgb(255, 0, 0, 104));
      _dxfColorTable.Add(177, HSLColor.FromArgb(255, 69, 69, 104));
      _dxfColorTable.Add(178, HSLColor.FromArgb(255, 0, 0, 79));
      _dxfColorTable.Add(179, HSLColor.FromArgb(255, 53, 53, 79));
      _dxfColorTable.Add(180, HSLColor.FromArgb(255, 63, 0, 255));
      _dxfColorTable.Add(181, HSLColor.FromArgb(255, 191, 170, 255));
      _dxfColorTable.Add(182, HSLColor.FromArgb(255, 46, 0, 189));
      _dxfColorTable.Add(183, HSLColor.FromArgb(255, 141, 126, 189));
      _dxfColorTable.Add(184, HSLColor.FromArgb(255, 31, 0, 129));
      _dxfColorTable.Add(185, HSLColor.FromArgb(255, 96, 86, 129));
      _dxfColorTable.Add(186, HSLColor.FromArgb(255, 25, 0, 104));
      _dxfColorTable.Add(187, HSLColor.FromArgb(255, 78, 69, 104));
      _dxfColorTable.Add(188, HSLColor.FromArgb(255, 19, 0, 79));
      _dxfColorTable.Add(189, HSLColor.FromArgb(255, 59, 53, 79));
      _dxfColorTable.Add(190, HSLColor.FromArgb(255, 127, 0, 255));
      _dxfColorTable.Add(191, HSLColor.FromArgb(255, 212, 170, 255));
      _dxfColorTable.Add(192, HSLColor.FromArgb(255, 94, 0, 189));
      _dxfColorTable.Add(193, HSLColor.FromArgb(255, 157, 126, 189));
      _dxfColorTable.Add(194, HSLColor.FromArgb(255, 64, 0, 129));
      _dxfColorTable.Add(195, HSLColor.FromArgb(255, 107, 86, 129));
      _dxfColorTable.Add(196, HSLColor.FromArgb(255, 52, 0, 104));
      _dxfColorTable.Add(197, HSLColor.FromArgb(255, 86, 69, 104));
      _dxfColorTable.Add(198, HSLColor.FromArgb(255, 39, 0, 79));
      _dxfColorTable.Add(199, HSLColor.FromArgb(255, 66, 53, 79));
      _dxfColorTable.Add(200, HSLColor.FromArgb(255, 191, 0, 255));
      _dxfColorTable.Add(201, HSLColor.FromArgb(255, 243, 170, 255));
      _dxfColorTable.Add(202, HSLColor.FromArgb(255, 141, 0, 189));
      _dxfColorTable.Add(203, HSLColor.FromArgb(255, 173, 126, 189));
      _dxfColorTable.Add(204, HSLColor.FromArgb(255, 96, 0, 129));
      _dxfColorTable.Add(205, HSLColor.FromArgb(255, 118, 86, 129));
      _dxfColorTable.Add(206, HSLColor.FromArgb(255, 78, 0, 104));
      _dxfColorTable.Add(207, HSLColor.FromArgb(255, 95, 69, 104));
      _dxfColorTable.Add(208, HSLColor.FromArgb(255, 59, 0, 79));
      _dxfColorTable.Add(209, HSLColor.FromArgb(255, 73, 53, 79));
      // Block starting at 210, whose first entry repeats key 6's arguments. The next four blocks,
      // up to key 249, close out the grouping.
      _dxfColorTable.Add(210, HSLColor.FromArgb(255, 255, 0, 255));
      _dxfColorTable.Add(211, HSLColor.FromArgb(255, 255, 170, 255));
      _dxfColorTable.Add(212, HSLColor.FromArgb(255, 189, 0, 189));
      _dxfColorTable.Add(213, HSLColor.FromArgb(255, 189, 126, 189));
      _dxfColorTable.Add(214, HSLColor.FromArgb(255, 129, 0, 129));
      _dxfColorTable.Add(215, HSLColor.FromArgb(255, 129, 86, 129));
      _dxfColorTable.Add(216, HSLColor.FromArgb(255, 104, 0, 104));
      _dxfColorTable.Add(217, HSLColor.FromArgb(255, 104, 69, 104));
      _dxfColorTable.Add(218, HSLColor.FromArgb(255, 79, 0, 79));
      _dxfColorTable.Add(219, HSLColor.FromArgb(255, 79, 53, 79));
      _dxfColorTable.Add(220, HSLColor.FromArgb(255, 255, 0, 191));
      _dxfColorTable.Add(221, HSLColor.FromArgb(255, 255, 170, 234));
      _dxfColorTable.Add(222, HSLColor.FromArgb(255, 189, 0, 141));
      _dxfColorTable.Add(223, HSLColor.FromArgb(255, 189, 126, 173));
      _dxfColorTable.Add(224, HSLColor.FromArgb(255, 129, 0, 96));
      _dxfColorTable.Add(225, HSLColor.FromArgb(255, 129, 86, 118));
      _dxfColorTable.Add(226, HSLColor.FromArgb(255, 104, 0, 78));
      _dxfColorTable.Add(227, HSLColor.FromArgb(255, 104, 69, 95));
      _dxfColorTable.Add(228, HSLColor.FromArgb(255, 79, 0, 59));
      _dxfColorTable.Add(229, HSLColor.FromArgb(255, 79, 53, 73));
      _dxfColorTable.Add(230, HSLColor.FromArgb(255, 255, 0, 127));
      _dxfColorTable.Add(231, HSLColor.FromArgb(255, 255, 170, 212));
      _dxfColorTable.Add(232, HSLColor.FromArgb(255, 189, 0, 94));
      _dxfColorTable.Add(233, HSLColor.FromArgb(255, 189, 126, 157));
      _dxfColorTable.Add(234, HSLColor.FromArgb(255, 129, 0, 64));
      _dxfColorTable.Add(235, HSLColor.FromArgb(255, 129, 86, 107));
      _dxfColorTable.Add(236, HSLColor.FromArgb(255, 104, 0, 52));
      _dxfColorTable.Add(237, HSLColor.FromArgb(255, 104, 69, 86));
      _dxfColorTable.Add(238, HSLColor.FromArgb(255, 79, 0, 39));
      _dxfColorTable.Add(239, HSLColor.FromArgb(255, 79, 53, 66));
      _dxfColorTable.Add(240, HSLColor.FromArgb(255, 255, 0, 63));
      _dxfColorTable.Add(241, HSLColor.FromArgb(255, 255, 170, 191));
      _dxfColorTable.Add(242, HSLColor.FromArgb(255, 189, 0, 46));
      _dxfColorTable.Add(243, HSLColor.FromArgb(255, 189, 126, 141));
      _dxfColorTable.Add(244, HSLColor.FromArgb(255, 129, 0, 31));
      _dxfColorTable.Add(245, HSLColor.FromArgb(255, 129, 86, 96));
      _dxfColorTable.Add(246, HSLColor.FromArgb(255, 104, 0, 25));
      _dxfColorTable.Add(247, HSLColor.FromArgb(255, 104, 69, 78));
      _dxfColorTable.Add(248, HSLColor.FromArgb(255, 79, 0, 19));
      _dxfColorTable.Add(249, HSLColor.FromArgb(255, 79, 53, 59));
      // Keys 250 to 255 leave the block pattern. Each has three equal arguments, and they rise
      // from 51 to 255 across the six keys.
      _dxfColorTable.Add(250, HSLColor.FromArgb(255, 51, 51, 51));
      _dxfColorTable.Add(251, HSLColor.FromArgb(255, 80, 80, 80));
      _dxfColorTable.Add(252, HSLColor.FromArgb(255, 105, 105, 105));
      _dxfColorTable.Add(253, HSLColor.FromArgb(255, 130, 130, 130));
      _dxfColorTable.Add(254, HSLColor.FromArgb(255, 190, 190, 190));
      // Last key added. Together with key 0, it sets the range that the check in GetDxfColor
      // relies on, so growing or shrinking this table means changing that check in step. Otherwise
      // valid indices would fall back to HSLColor.White, or missing keys would reach the indexer.
      _dxfColorTable.Add(255, HSLColor.FromArgb(255, 255, 255, 255));
    }

    #endregion
    }
}
