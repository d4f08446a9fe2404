/*
 * Two kinds of data expression: Literal, the default (0), and Script.
 */
namespace raldelio.system.script
{
    public enum DataExpressionKind {
        Literal,
        Script
    }
}
