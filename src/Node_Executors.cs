/*
 * Leaf nodes that return at once with a fixed result, true or false, passed through FilterOut.
 */
namespace BehaviorTree
{
	public class TrueNode : Node
	{
		public override FlowControl Execute(IContext context)
		{
			return context.Return(FilterOut(true));
		}
	}
	
	public class FalseNode : Node
	{
		public override FlowControl Execute(IContext context)
		{
			return context.Return(FilterOut(false));
		}
	}
	
//======================================================================
}
