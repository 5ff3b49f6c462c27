/*
 * Implements sequence and selector composites that run children one at a time through the context.
 * On each entry a composite either starts a child with ExecuteChild, or, when re-entered after a
 * child returns, reads that child's slot and either starts the next child or returns.
 */
namespace BehaviorTree
{
	// All children get executed until one returns "false". (Any false, all false)
	public class SequenceNode : Node
	{
		public SequenceNode ()
		{
		}
		
		public SequenceNode (string nodeName) : base (nodeName)
		{
		}
		
		public override FlowControl Execute(IContext context)
		{
			NodeState state = context.GetChildNodeState();
			int childCount = GetChildCount();
			
			// A non-empty child slot holds the child that just returned: with three children where
			// child 1 fails, children 0 and 1 run and the sequence returns false. No children
			// gives true.
			if (!state.IsNull())
			{
				if (!state.result) return context.Return (FilterOut (false));
				
				if (state.siblingIndex < childCount - 1)
				{
					// Next child
					int nextIndex = state.siblingIndex + 1;
					state.Reset ();
					state.node = GetChild (nextIndex);
					state.siblingIndex = nextIndex;
					return context.ExecuteChild (state.node, nextIndex);
				}
			}
			else
			{
				if (childCount > 0) {
					// First child
					state.Reset ();
					state.node = GetChild (0);
					state.siblingIndex = 0;
					return context.ExecuteChild (state.node, 0);
				}
			}
			
			return context.Return (FilterOut (true));
		}
	}
	
	// All children get executed until one returns "true". (Any true, all true)
	public class SelectorNode : Node
	{
		public SelectorNode ()
		{
		}
		
		public SelectorNode (string nodeName) : base (nodeName)
		{
		}
		
		/// <summary>
		/// Override to change the visiting order; -1 means no child is left, which ends the
		/// selector with false, as does having no children.
		/// </summary>
		protected virtual int GetNextChildIndex (IContext context, bool isFirstTime)
		{
			int childCount = GetChildCount();
			if (isFirstTime) {
				if (childCount > 0) return 0;
			} else {
				int siblingIndex = context.GetChildNodeState().siblingIndex;
				if (siblingIndex < childCount - 1) return siblingIndex + 1;
			}
			return -1;
		}
		
		public override FlowControl Execute(IContext context)
		{
			NodeState state = context.GetChildNodeState();
			
			if (!state.IsNull()) {
				if (state.result) return context.Return(FilterOut(true));
				int nextIndex = GetNextChildIndex(context, false);
				if (nextIndex != -1) {
					state.Reset();
					state.node = GetChild(nextIndex);
					state.siblingIndex = nextIndex;
					return context.ExecuteChild (state.node, nextIndex);
				}
			} else {
				int nextIndex = GetNextChildIndex(context, true);
				int childCount = GetChildCount();
				if (nextIndex != -1 && childCount > 0) {
					state.Reset();
					state.node = GetChild(nextIndex);
					state.siblingIndex = nextIndex;
					return context.ExecuteChild (state.node, nextIndex);
				}
			}
			return context.Return(FilterOut(false));
		}
	}

//======================================================================
}
