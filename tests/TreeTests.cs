/*
 * Runs small trees through Executor<Context> and checks the flow each Run returns and the final
 * node result. ScriptNode counts its runs and ends each one with a chosen step. Tree attaches
 * children in order and returns the parent, so whole trees nest in one expression.
 */
using System;
using BehaviorTree;
using Xunit;

public class TreeTests
{
    // A caller's own node: counts its runs and ends each one with the given step.
    class ScriptNode : Node
    {
        public int Runs;
        readonly Func<IContext, FlowControl> step;
        public ScriptNode(Func<IContext, FlowControl> step) { this.step = step; }
        public override FlowControl Execute(IContext context) { Runs++; return step(context); }
    }

    static Node Tree(Node root, params Node[] children)
    {
        foreach (var child in children) root.AddChild(child);
        return root;
    }

    [Fact]
    public void TreeRunsToItsResult()
    {
        // Trace: TrueNode is true; the selector skips FalseNode and takes TrueNode; FalseNode with
        // OutModifier True gives true. The sequence is therefore true, and Not turns the root
        // false.
        var root = Tree(new SequenceNode { OutModifier = NodeModifier.Not },
            new TrueNode(), Tree(new SelectorNode(), new FalseNode(), new TrueNode()), new FalseNode { OutModifier = NodeModifier.True });
        var context = Executor<Context>.CreateContext(root);
        Assert.Equal(FlowControl.Finish, Executor<Context>.Run(context));
        Assert.False(context.GetCurrentNodeState().result);
    }

    [Fact]
    public void SelectorAndSequenceStopAtTheFirstChildThatDecides()
    {
        var notRun = new ScriptNode(c => c.Return(true));
        // The same notRun node sits in both trees: the sequence stops at FalseNode, the selector
        // stops at TrueNode, so it never runs.
        var sequence = Executor<Context>.CreateContext(Tree(new SequenceNode(), new TrueNode(), new FalseNode(), notRun));
        Executor<Context>.Run(sequence);
        var selector = Executor<Context>.CreateContext(Tree(new SelectorNode(), new FalseNode(), new TrueNode(), notRun));
        Executor<Context>.Run(selector);
        Assert.False(sequence.GetCurrentNodeState().result);
        Assert.True(selector.GetCurrentNodeState().result);
        Assert.Equal(0, notRun.Runs);
    }

    [Fact]
    public void YieldingNodeRunsAgainOnTheNextRun()
    {
        // The node yields while its yieldCount is below 2, then returns true. FalseNode then fails
        // the sequence, and the selector's last child, TrueNode with Not, makes the root false.
        var yielder = new ScriptNode(c => c.GetCurrentNodeState().yieldCount < 2 ? c.Yield() : c.Return(true));
        var root = Tree(new SelectorNode(),
            Tree(new SequenceNode(), new TrueNode(), yielder, new FalseNode()), new TrueNode { OutModifier = NodeModifier.Not });
        var context = Executor<Context>.CreateContext(root);
        Assert.Equal(FlowControl.Yield, Executor<Context>.Run(context));
        Assert.Equal(FlowControl.Yield, Executor<Context>.Run(context));
        Assert.Equal(FlowControl.Finish, Executor<Context>.Run(context));
        // Three Runs mean Yield, Yield, Finish: the yielding node is entered once per Run.
        Assert.Equal(3, yielder.Runs);
        Assert.False(context.GetCurrentNodeState().result);
    }

    [Fact]
    public void ReturnAndSuspendGoesOnAndExceptionStops()
    {
        var suspender = new ScriptNode(c => c.ReturnAndSuspend(true));
        var context = Executor<Context>.CreateContext(Tree(new SequenceNode(), suspender, new TrueNode()));
        // The first Run stops after the suspender returns true; the second resumes at TrueNode
        // without running the suspender again.
        Assert.Equal(FlowControl.ReturnAndSuspend, Executor<Context>.Run(context));
        Assert.Equal(FlowControl.Finish, Executor<Context>.Run(context));
        Assert.Equal(1, suspender.Runs);
        Assert.True(context.GetCurrentNodeState().result);

        // The last two nodes stand at depth 9, the deepest slot.
        Node deep = Tree(new SequenceNode(), new ScriptNode(c => c.ReturnAndSuspend(true)), new TrueNode());
        for (int depth = 8; depth > 0; depth--) deep = Tree(new SequenceNode(), deep);
        var deepContext = Executor<Context>.CreateContext(deep);
        Assert.Equal(FlowControl.ReturnAndSuspend, Executor<Context>.Run(deepContext));
        Assert.Equal(FlowControl.Finish, Executor<Context>.Run(deepContext));

        // Once a run has ended in Exception, further Runs keep returning Exception and the message
        // is kept.
        var failing = Executor<Context>.CreateContext(Tree(new SequenceNode(), new ScriptNode(c => c.Exception("boom")), new TrueNode()));
        Assert.Equal(FlowControl.Exception, Executor<Context>.Run(failing));
        Assert.Equal(FlowControl.Exception, Executor<Context>.Run(failing));
        Assert.Equal("boom", failing.message);
    }
}
