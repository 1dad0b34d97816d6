/*
 * Command codes from NO_CMD to EC_CUTME2. Values follow declaration order from zero, so NO_CMD is
 * 0, EC_BEZI is 1 and EC_CUTME2 is 40.
 */
namespace Quaneren.Conversion.Pan
{
	public enum CmdCommands
	{
		NO_CMD,
		EC_BEZI,
		EC_BITF,
		EC_BITN,
		EC_BYTE,
		EC_CIRC,
		EC_COMM,
		EC_CURO,
		EC_CURP,
		EC_CUTD,
		EC_CUTF,
		EC_CUTME,
		EC_CUTN,
		EC_CUTU,
		EC_DRAR,
		EC_DRIL,
		EC_ENDS,
		EC_FACE,
		EC_GRUP,
		EC_HEAD,
		EC_MARK,
		EC_MOVE,
		EC_MOVR,
		EC_MTRL,
		EC_NOTE,
		EC_PANO,
		EC_PAUS,
		EC_PENME,
		EC_PNCH,
		EC_SEGA,
		EC_SEGP,
		EC_SKIP,
		EC_TEXT,
		EC_VERS,
		EC_WAIT,
		EC_WARP,
		EC_WORD,
		EC_ZEPR,
		EC_UNKCMD,
		EC_REFME,
		EC_CUTME2
	}
}
