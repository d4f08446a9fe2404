/*
 * Two literal modes; NeverAsScript is declared first, so it is the default.
 */
namespace raldelio.system.script
{
    public enum DataExpressionLiteralMode {
        NeverAsScript,
        PossiblyAsScript
    }
}
