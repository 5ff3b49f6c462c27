/*
 * Builds a two-branch behavior tree that fights while the hero's HP is above 10 and flees
 * otherwise, runs it on a blackboard holding the hero, and prints the outcome and a filled text.
 * HpAbove reads hero:HP through Operators.CompareNumber and turns the three results into Return or
 * Exception. Main calls Run again until Finish or Exception, since a run can also stop at Yield or
 * ReturnAndSuspend.
 */
using System;
using System.Collections.Generic;
using BehaviorTree;

// A caller's own node: true while the hero's HP is above the given expression.
class HpAbove : Node
{
    readonly string limit;
    public HpAbove(string limit) { this.limit = limit; }

    public override FlowControl Execute(IContext context)
    {
        string message = null;
        switch (Operators.CompareNumber(context.Blackboard, "hero:HP", limit, Operators.CompareOp.Greater, Name, ref message))
        {
            case Operators.OpResult.True: return context.Return(FilterOut(true));
            case Operators.OpResult.False: return context.Return(FilterOut(false));
            // Any other result is the Exception case, which carries the message CompareNumber
            // wrote into message.
            default: return context.Exception(message);
        }
    }
}

class Program
{
    static void Main()
    {
        var board = new Blackboard();
        board.SetVar("hero", new DictionaryVariable(new Dictionary<string, IBValue> {
            { "Name", new StringValue("Ada") }, { "HP", new IntValue(12) } }));

        // Fight while HP is above 10, else flee. Parents are joined before their children.
        var root = new SelectorNode("Root");
        var fight = new SequenceNode("Fight");
        root.AddChild(fight);
        root.AddChild(new TrueNode());
        // With HP 12, the comparison 12 > 10 is true, so Fight goes on to its TrueNode and the
        // selector ends true without reaching the flee branch.
        fight.AddChild(new HpAbove("10"));
        fight.AddChild(new TrueNode());

        var context = Executor<Context>.CreateContext(root);
        context.Blackboard = board;
        FlowControl flow;
        do flow = Executor<Context>.Run(context); while (flow != FlowControl.Finish && flow != FlowControl.Exception);

        Console.WriteLine(flow == FlowControl.Exception ? "Exception: " + context.message : "Result: " + context.GetCurrentNodeState().result);
        // Text mode fills both $...$ parts, giving "Ada has 12 HP".
        Console.WriteLine(board.GetStringFromExpr("$hero:Name$ has $hero:HP$ HP"));
    }
}
