/*
 * Declares CoreACP, which adds nothing and inherits every AuthenticationModule member.
 */
namespace ACP_network
{
    class CoreACP : AuthenticationModule
    {
    }
}
