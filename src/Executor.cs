/*
 * Drives a behavior tree by looping over the flow-control requests that nodes leave in the
 * context. ExecuteChild descends one level and runs the child. Return climbs back and re-runs the
 * parent so it can read the child's result. Yield, ReturnAndSuspend, Finish and Exception stop the
 * loop, so Run can be called again on the same context to resume.
 */
using System;

namespace BehaviorTree
{
	public static class Executor<ContextType> where ContextType : IContext, new()
	{
		public static ContextType CreateContext (Node root)
		{
			ContextType context = new ContextType ();
			context.ResetExecution (root);
			return context;
		}
		
		// Callbacks
		private static FlowControl ExecuteNode (Node node, IContext context)
		{
			return node.Execute (context);
		}
		
		public static FlowControl Run (ContextType context)
		{
			NodeState state;
			FlowControl internalFlow = context.FlowControl;
			
			// After ReturnAndSuspend the pending return continues into the parent, and after Yield
			// the yielding node runs again; a finished or failed context returns at once without
			// running anything.
			switch (internalFlow) {
			case FlowControl.ReturnAndSuspend:
				internalFlow = FlowControl.Return;
				break;
			case FlowControl.Yield:
				internalFlow = FlowControl.ExecuteCurrent;
				break;
			case FlowControl.Finish:
			case FlowControl.Exception:
				return internalFlow;
			}
			
			bool finish = false;
			while (!finish) {
				switch (internalFlow) {
				case FlowControl.ExecuteChild:
					state = context.GetChildNodeState ();
					context.CurrentDepth = context.CurrentDepth + 1;
					internalFlow = ExecuteNode (state.node, context);
					break;
				case FlowControl.ExecuteCurrent:
					internalFlow = ExecuteNode (context.GetCurrentNodeState ().node, context);
					break;
				case FlowControl.Return:
					// Node execution finished successfully.
					if (context.CurrentDepth == 0) {
						// We've are back to the start node and it has returned, so finish
						internalFlow = context.Finish ();
						finish = true;
					} else { // Unwind recursion by one level -> back to parent
						context.CurrentDepth = context.CurrentDepth - 1;
						internalFlow = ExecuteNode (context.GetCurrentNodeState ().node, context);
					}
					break;
				case FlowControl.ReturnAndSuspend:
					finish = true;
					break;
				case FlowControl.Yield:
				case FlowControl.Finish:
				case FlowControl.Exception:
					finish = true;
					break;
				}
			}
			return internalFlow;
		}
	}
}
