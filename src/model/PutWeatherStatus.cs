/*
 * Declares an empty class, so its instances carry no data at all.
 */
namespace milaZa.model
{
    public class PutWeatherStatus
    {
    }
}
