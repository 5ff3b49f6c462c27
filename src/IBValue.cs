namespace BehaviorTree
{
    /// <summary>
    /// GetTypeID and ConvertTo use BType members cast to int as type ids.
    /// </summary>
    public interface IBValue
    {
        int GetTypeID();
        bool Equals(IBValue value);
        IBValue ConvertTo(int typeID);
        IBVariable GetReference();
        MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters);
    }

    /// <summary>
    /// Marks a value that stands for a variable; GetReference gives that variable.
    /// </summary>
    public interface IBRefValue : IBValue
    {
    }
}
