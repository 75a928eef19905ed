/*
 * Lists the restrictor assembly kinds a configuration can report, plus None.
 */
namespace Norlanex.Infrastructure.Enums;
public enum RestrictorAssembly
{
    None,
    Traditional,
    ToolLess
}
