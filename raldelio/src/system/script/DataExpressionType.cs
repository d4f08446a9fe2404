/*
 * Three values; Both is its own member (2), not a flag combination.
 */
namespace raldelio.system.script
{
    public enum DataExpressionType {
        Literal,
        Script,
        Both
    }
}
