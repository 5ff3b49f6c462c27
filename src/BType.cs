/*
 * Type tags compared against GetTypeID results; Var aliases Reference.
 */
namespace BehaviorTree
{
    public enum BType
    {
        Null,
        Bool,
        Int,
        Long,
        Float,
        String,
        Reference,
        Dictionary,
        Complex,
        Var = Reference,
    }
}
