/*
 * Node result modifiers, and the result codes of method calls.
 */
namespace BehaviorTree
{
    public enum NodeModifier
    {
        None,
        True,
        False,
        Not,
    }

    public enum MethodResult
    {
        OK,
        MethodNotFound,
        InvalidParameter,
    }
}
