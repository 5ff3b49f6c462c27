/*
 * A named variable that reads or writes its whole value or a named property, with overloads taking
 * a type ID, and forwards method calls.
 */
namespace BehaviorTree
{
    public interface IBVariable
    {
        string Name { set; get; }
        int GetTypeID();
        IBValue GetValue();
        IBValue GetValue(int typeID);
        IBValue GetProperty(string property);
        IBValue GetProperty(string property, int typeID);
        IBValue SetValue(IBValue value);
        IBValue SetProperty(string property, IBValue value);
        MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] args);
    }
}
