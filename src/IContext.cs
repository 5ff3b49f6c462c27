/*
 * Execution state of a running tree: depth, pending node, blackboard and node states; each control
 * method returns a FlowControl that tells the caller what runs next.
 */
namespace BehaviorTree
{
    public interface IContext
    {
        int CurrentDepth { get; set; }

        FlowControl FlowControl { get; }
        Node PendingNode { get; set; }

        Blackboard Blackboard { get; set; }

        NodeState GetCurrentNodeState();
        NodeState GetChildNodeState();

        void ResetExecution(Node node);

        FlowControl Yield();
        FlowControl Return(bool result);
        FlowControl ReturnAndSuspend(bool result);
        FlowControl ExecuteChild(Node node, int siblingIndex);
        FlowControl Finish();
        FlowControl Exception(string msg);
    }
}
