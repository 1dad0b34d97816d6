/*
 * Holds strips as a VertexList array beside a separate count.
 */
namespace GpcWrapper
{
  public class Tristrip
  {
    public int NofStrips;
    public VertexList[] Strip;
  }
}
