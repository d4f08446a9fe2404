/*
 * Enumerates database kinds; the default value is None, numbered 0.
 */
namespace raldelio.data.database
{
    public enum DatabaseKind {
        None,
        MSSqlServer,
        Oracle,
        MySQL,
        PostgreSQL,
        MicrosoftAccess
    }
}
