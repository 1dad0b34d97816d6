/*
 * The three Gerber tools: pen, knife and light.
 */
namespace Quaneren.Conversion.Gbr
{
	internal enum GerberTool
	{
		Pen,
		Knife,
		Light
	}
}
