/*
 * Declares no members, so it carries no data as written.
 */
namespace milaZa.model
{
    public class MallOrdListItem
    {
    }
}
