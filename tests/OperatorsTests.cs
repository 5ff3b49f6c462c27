/*
 * Checks the comparison and addition helpers of Operators against the BlackboardTests fixture.
 * Each call returns OpResult True, False or Exception, and on Exception fills the ref message with
 * text tagged by the node name passed in, shown as "(@n)". Operands may be expressions or IBValue
 * objects.
 */
using BehaviorTree;
using Xunit;
using static BehaviorTree.Operators;

public class OperatorsTests
{
    [Fact]
    public void ValuesAndExpressionsAreCompared()
    {
        var board = BlackboardTests.Board();
        string msg = null;
        // my:Int and $idx2 both read 5, so they are equal.
        Assert.Equal(OpResult.True, AreEqual(board, "my:Int", "$idx2", "n", ref msg));
        // The string "5" and the int 3 are compatible, so the result is False rather than
        // Exception.
        Assert.Equal(OpResult.False, AreEqual(board, new StringValue("5"), new IntValue(3), "n", ref msg));
        Assert.Equal(OpResult.True, CompareNumber(board, "my:Int", "0", CompareOp.Greater, "n", ref msg));
        Assert.Equal(OpResult.False, CompareNumber(board, "4", "$idx", CompareOp.LessOrEqual, "n", ref msg));
        // msg stays null as long as no call fails.
        Assert.Null(msg);

        Assert.Equal(OpResult.Exception, AreEqual(board, "", "$idx", "n", ref msg));
        Assert.Equal("Empty Value1 parameter. (@n): ", msg);
        Assert.Equal(OpResult.Exception, CompareNumber(board, "$idx", null, CompareOp.Less, "n", ref msg));
        Assert.StartsWith("Empty Value2 parameter.", msg);
        // $nope finds nothing on either side, and two missing values count as incompatible.
        Assert.Equal(OpResult.Exception, AreEqual(board, "$nope", "$nope", "n", ref msg));
        Assert.StartsWith("Both values are not compatible. (@n)", msg);
    }

    [Fact]
    public void NumbersAreAdded()
    {
        var board = BlackboardTests.Board();
        string msg = null;
        // AddVarNumber writes the sum back: 42 + 8 × 1 = 50. Below, the string "2" times -1 gives
        // 3 - 2 = 1.
        Assert.Equal(OpResult.True, AddVarNumber(board, "games:{$idx$}:my", new IntValue(8), 1, "n", ref msg));
        Assert.Equal(50, board.GetIntFromExpr("games:{$idx$}:my").Value);
        Assert.Equal(OpResult.True, AddVarNumber(board, "$idx", new StringValue("2"), -1, "n", ref msg));
        Assert.Equal(1, board.GetIntFromExpr("$idx").Value);
        // Adding Int-convertible text "2" and float 0.5 gives a FloatValue 2.5.
        Assert.Equal(OpResult.True, AddNumber(board, new StringValue("2"), new FloatValue(0.5f), 1, out IBValue sum, "n", ref msg));
        Assert.Equal(2.5f, ((FloatValue)sum).Value);

        // "100" is plain text, not a variable expression, so there is nothing to write to.
        Assert.Equal(OpResult.Exception, AddVarNumber(board, "100", new IntValue(1), 1, "n", ref msg));
        Assert.StartsWith("Requires a variable expr (@n)", msg);
        Assert.Equal(OpResult.Exception, AddVarNumber(board, "my:Name", new IntValue(1), 1, "n", ref msg));
        Assert.StartsWith("Variable expr must be numeric type", msg);
    }

    [Fact]
    public void TextThatDoesNotConvertIsAnExceptionNotAThrow()
    {
        var board = BlackboardTests.Board();
        string msg = null;
        Assert.Equal(OpResult.Exception, AreEqual(board, "my:Int", "abc", "n", ref msg));
        Assert.StartsWith("Both values are not compatible. (@n): ", msg);
        msg = null;
        Assert.Equal(OpResult.Exception, CompareNumber(board, "my:Int", "abc", CompareOp.Greater, "n", ref msg));
        Assert.StartsWith("Both values are not compatible. (@n): ", msg);
        msg = null;
        Assert.Equal(OpResult.Exception, AddNumber(board, new IntValue(5), new TextValue("abc"), 1, out IBValue sum, "n", ref msg));
        Assert.StartsWith("Both values are not compatible. (@n): ", msg);
        // For the same unconvertible text, AddVarNumber reports a cast failure instead of the
        // incompatibility message.
        Assert.Equal(OpResult.Exception, AddVarNumber(board, "my:Int", new TextValue("abc"), 1, "n", ref msg));
        Assert.StartsWith("Cannot cast operand2 to operand1 type (@n)", msg);
    }
}
