/*
 * Names the single barcode handle property, Center, with underlying value zero.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Texts {
	public enum BarcodeHandleProperty {
		Center
	}
}
