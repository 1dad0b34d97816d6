/*
 * Names the four Boolean polygon operations: difference, intersection, exclusive-or and union.
 */
namespace GpcWrapper
{
    public enum GpcOperation
	{
		Difference, 
		Intersection, 
		XOr, 
		Union			
	}
}
