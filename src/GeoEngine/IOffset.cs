 /*
  * Contract for types that can give themselves as an Offset3.
  */
 namespace GeoEngine
{
    public interface IOffset
    {
        Offset3 AsOffset3();
    }
}
