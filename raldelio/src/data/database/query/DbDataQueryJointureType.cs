/*
 * Enumerates query jointure kinds, including Union; the default is None (0).
 */
namespace raldelio.data.database.query
{
    public enum DbDataQueryJointureType {
        None,
        Inner,
        Left,
        Right,
        Union
    }
}
