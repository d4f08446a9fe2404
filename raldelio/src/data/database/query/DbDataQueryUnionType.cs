/*
 * Two-member enum; the default is None (0) and Union is 1.
 */
namespace raldelio.data.database.query
{
    public enum DbDataQueryUnionType
    {
        None,
        Union
    }
}
