/*
 * Holds the state of one behavior tree run: a fixed stack of NodeState slots indexed by depth, the
 * current depth, the last flow-control request and the node that last returned. Nodes call Yield,
 * Return, ReturnAndSuspend, ExecuteChild, Finish or Exception to record what should happen next,
 * and the executor reads FlowControl and moves CurrentDepth. A parent reads its child's outcome
 * from the slot one level below its own.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
	public class Context : IContext
	{
		const int MAX_DEPTH = 10;
		const int INVALID_DEPTH = -1;
		int currentDepth = INVALID_DEPTH;
		public int CurrentDepth {
			get { return currentDepth; }
			set { currentDepth = value; }
		}
		FlowControl flowCtrl = FlowControl.Undefined;
		public FlowControl FlowControl {
			get { return flowCtrl; }
		}
		Node returnedNode = null;
		public Node ReturnedNode {
			get { return returnedNode; }
		}
		public Node PendingNode { get; set; } = null;
		
		// Exceptional Message
		public string message = null;
		
		// Blackboard
		public Blackboard Blackboard { get; set; } = null;
		
		/// <summary>
		/// Slots are created once and reset in place; a node can start a child only while the depth
		/// is below MAX_DEPTH - 1.
		/// </summary>
		List<NodeState> executionStates = new List<NodeState> (MAX_DEPTH);
		
		public Context ()
		{
			for (int i = 0; i < MAX_DEPTH; i++) {
				executionStates.Add (new NodeState ());
			}
		}
		
		/// <summary>
		/// With the depth at -1, ExecuteChild places the root in slot 0, so the first Run descends
		/// into it.
		/// </summary>
		public void ResetExecution (Node node)
		{
			ResetNodeStates ();
			ExecuteChild (node, 0);
		}
		
		public void ResetNodeStates ()
		{
			currentDepth = INVALID_DEPTH;
			flowCtrl = FlowControl.Undefined;
			for (int i = 0; i < MAX_DEPTH; i++) {
				executionStates [i].Reset();
			}
		}
		
		public NodeState GetCurrentNodeState ()
		{
			return executionStates [currentDepth];
		}
		
		public NodeState GetChildNodeState ()
		{
			return executionStates [currentDepth + 1];
		}
		
		public FlowControl Yield ()
		{
			flowCtrl = FlowControl.Yield;
			executionStates [currentDepth].yieldCount ++;
			return flowCtrl;
		}
		
		public FlowControl Return (bool result)
		{
			// Resetting the slot below clears this node's finished child so it does not linger;
			// the parent later sees this node's result through GetChildNodeState.
			returnedNode = executionStates [currentDepth].node;
			executionStates [currentDepth].result = result;
			if (currentDepth + 1 < MAX_DEPTH)
				executionStates [currentDepth + 1].Reset ();
			flowCtrl = FlowControl.Return;
			return flowCtrl;
		}
		
		public FlowControl ReturnAndSuspend (bool result)
		{
			returnedNode = executionStates [currentDepth].node;
			executionStates [currentDepth].result = result;
			if (currentDepth + 1 < MAX_DEPTH)
				executionStates [currentDepth + 1].Reset ();
			flowCtrl = FlowControl.ReturnAndSuspend;
			return flowCtrl;
		}
		
		public FlowControl ExecuteChild (Node node, int siblingIndex)
		{
			executionStates [currentDepth + 1].Reset ();
			executionStates [currentDepth + 1].node = node;
			executionStates [currentDepth + 1].siblingIndex = siblingIndex;
			flowCtrl = FlowControl.ExecuteChild;
			return flowCtrl;
		}
		
		public FlowControl Finish ()
		{
			returnedNode = executionStates [currentDepth].node;
			flowCtrl = FlowControl.Finish;
			return flowCtrl;
		}
		
		public FlowControl Exception (string msg)
		{
			returnedNode = executionStates [currentDepth].node;
			flowCtrl = FlowControl.Exception;
			message = msg;
			return flowCtrl;
		}
	}
}
