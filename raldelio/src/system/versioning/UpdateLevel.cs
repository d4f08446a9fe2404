/*
 * Update levels Normal, Minor, Major; Normal is the default (0).
 */
namespace raldelio.system.versioning
{
    public enum UpdateLevel {
        Normal,
        Minor,
        Major
    }
}
