/*
 * Declares ScriptDefinition, a class without any members or behaviour.
 */
namespace raldelio.system.script
{
	public class ScriptDefinition
	{
	}
}
