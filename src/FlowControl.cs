/*
 * Signals that the IContext control methods return to steer execution.
 */
namespace BehaviorTree
{
    public enum FlowControl
    {
        Undefined,
        Yield,
        Return,
        ReturnAndSuspend,
        ExecuteChild,
        ExecuteCurrent,
        Finish,
        Exception
    }
}
