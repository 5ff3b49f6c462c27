/*
 * Token kinds, from plain text through indirect parameters, closed by End.
 */
namespace BehaviorTree
{
    public enum Token
    {
        Text,
        Name,
        Index,
        IndirectIndex,
        Property,
        Method,
        Param,
        IndirectParam,
        End,
    }
}
