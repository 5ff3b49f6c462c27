/*
 * Checks the Blackboard's variable store and expression readers on the shared fixture from Board,
 * which OperatorsTests also uses. The tests cover local and static variables, cloning and
 * clearing, typed reads, text filling, dictionary properties and methods, and which expressions
 * give a plain variable path.
 */
using System.Collections.Generic;
using BehaviorTree;
using Xunit;

public class BlackboardTests
{
    // my {Int: 5, Name: Bob}, games {"3": {my: 42}}, idx 3, idx2 5
    internal static Blackboard Board()
    {
        var board = new Blackboard();
        board.SetVar("my", new DictionaryVariable(new Dictionary<string, IBValue> { { "Int", new IntValue(5) }, { "Name", new StringValue("Bob") } }));
        var game = new DictionaryVariable(new Dictionary<string, IBValue> { { "my", new IntValue(42) } });
        board.SetVar("games", new DictionaryVariable(new Dictionary<string, IBValue> { { "3", game } }));
        board.SetValueAsVar("idx", new IntValue(3));
        board.SetValueAsVar("idx2", new IntValue(5));
        return board;
    }

    [Fact]
    public void VariablesAreKeptOnTheBoard()
    {
        var board = Board();
        var local = new PrimitiveVariable(new IntValue(1));
        board.SetVar("hp", local);
        board.SetStaticVar("hp", new PrimitiveVariable(new IntValue(2)));
        // With both a local and a static hp set, $hp reads 2, the static value.
        Assert.Equal(2, board.GetIntFromExpr("$hp").Value);
        // A ReferenceValue stored as a variable makes GetVar on the alias return the very object
        // it refers to.
        board.SetValueAsVar("alias", new ReferenceValue(board.GetVar("my")));
        Assert.Same(board.GetVar("my"), board.GetVar("alias"));
        board.UnsetVar("idx");
        Assert.Null(board.GetVar("idx"));

        // The clone has its own table, so setting idx2 to null there leaves the original alone,
        // but the variable objects are shared, as Same on my shows.
        var clone = board.Clone();
        clone.SetVar("idx2", null);
        Assert.NotNull(board.GetVar("idx2"));
        Assert.Same(board.GetVar("my"), clone.GetVar("my"));

        // ClearLocals drops the local my but not the static hp; Clear below also removes the
        // static one.
        board.ClearLocals();
        Assert.Null(board.GetVar("my"));
        Assert.Equal(2, board.GetIntFromExpr("$hp").Value);
        board.Clear();
        Assert.Null(board.GetVar("hp"));
    }

    [Fact]
    public void ValuesAreReadByExpression()
    {
        var board = Board();
        board.SetValueAsVar("on", Const.True);
        board.SetValueAsVar("big", new LongValue(1L << 40));
        board.SetValueAsVar("half", new FloatValue(0.5f));
        Assert.Equal(5, ((IntValue)board.GetValueFromExpr("my:Int")).Value);
        // The inner {$idx$} resolves first to 3, which is used as the key "3" of games, and my on
        // that entry gives 42.
        Assert.Equal(42, ((IntValue)board.GetValueFromExpr("games:{$idx$}:my")).Value);
        // Find looks up the key whose value equals the argument; idx2 is 5, which matches the
        // entry Int.
        Assert.Equal("Int", board.GetValueFromExpr("my::Find({$idx2$})").ToString());
        Assert.True(board.GetBoolFromExpr("my::ContainsKey(Int)").Value);
        // A '$' with no closing '$' runs to the end, so "$on" reads the variable on.
        Assert.True(board.GetBoolFromExpr("$on").Value);
        Assert.Equal(1L << 40, board.GetLongFromExpr("$big").Value);
        Assert.Equal(0.5f, board.GetFloatFromExpr("$half").Value);
        Assert.Equal(5, board.GetIntFromExpr("$idx2").Value);
        Assert.Same(board.GetVar("my"), board.GetReferenceFromExpr("$my"));
        Assert.True(board.IsNull("$nope"));
        Assert.True(board.IsNull("100"));
        Assert.False(board.IsNull("$idx"));
    }

    [Fact]
    public void TextModeAndValueModeReadColonsApart()
    {
        var board = Board();
        // In text mode an expression without '$' stays literal; in value mode a ':' makes it one
        // variable expression.
        Assert.Equal("my:Int", board.GetStringFromExpr("my:Int"));
        Assert.Equal(5, ((IntValue)board.GetValueFromExpr("my:Int")).Value);
        // "100" has neither a leading '$' nor a ':', so value mode also keeps it as text.
        Assert.IsType<TextValue>(board.GetValueFromExpr("100"));
        // A '$' left open runs to the end; one inside {...} belongs to the inner expression.
        Assert.Equal("at 42", board.GetStringFromExpr("at $games:{$idx$}:my"));
    }

    [Fact]
    public void TextIsFilled()
    {
        var board = Board();
        Assert.Equal("Hi Bob, you have 5 HP", board.GetStringFromExpr("Hi $my:Name$, you have $my:Int$ HP"));
        // $0$, $1$ and $2$ are filled from the extra arguments in order, and the third argument is
        // itself read as an expression, giving 5.
        Assert.Equal("Bob hits Orc for 5", board.GetStringFromExpr("$0$ hits $1$ for $2$", "Bob", "Orc", "$my:Int$"));
        // Evaluate is used here only for its side effect: removing Name brings Count from 2 to 1.
        board.Evaluate("$my::Remove(Name)$");
        Assert.Equal(1, board.GetIntFromExpr("my:Count").Value);
    }

    [Fact]
    public void DictionaryVariablesAnswerPropertiesAndMethods()
    {
        var board = Board();
        var my = board.GetVar("my");
        // Adding Class makes Count 3; setting it to Const.Null afterwards removes the key, as the
        // false ContainsKey shows.
        my.SetProperty("Class", new StringValue("Rogue"));
        Assert.Equal("Rogue", board.GetStringFromExpr("$my:Class$"));
        Assert.Equal(3, board.GetIntFromExpr("my:Count").Value);
        my.SetProperty("Class", Const.Null);
        Assert.True(board.IsNull("$my:Class"));
        Assert.Equal("Dictionary", board.GetStringFromExpr("$my::GetType$"));
        Assert.False(board.GetBoolFromExpr("my::ContainsKey(Class)").Value);
        Assert.Equal("Name", board.GetStringFromExpr("$my::Find(Bob)$"));
        Assert.Contains(board.GetStringFromExpr("$my::RandomSelect$"), new[] { "Int", "Name" });
        // Remove reports whether the key was there: true the first time, false once Int is gone.
        Assert.True(board.GetBoolFromExpr("my::Remove(Int)").Value);
        Assert.False(board.GetBoolFromExpr("my::Remove(Int)").Value);
        Assert.Equal(1, board.GetIntFromExpr("my:Count").Value);
    }

    [Fact]
    public void OnlyAVariableOfPropertiesAndIndexesGivesItsTokens()
    {
        var board = Board();
        var parser = new VariableExprParser();
        string name = null;
        var keys = new List<string>();
        // Parse must come before ResolveVariableRef, and GetResolvedVariableTokens reads what that
        // resolution left; the indirect {$idx$} becomes the key "3".
        parser.Parse("games:{$idx$}:my", false);
        parser.ResolveVariableRef(board, "games:{$idx$}:my");
        Assert.True(parser.GetResolvedVariableTokens("games:{$idx$}:my", ref name, ref keys));
        Assert.Equal("games", name);
        Assert.Equal(new[] { "3", "my" }, keys);
        // Each case fails: text mode keeps my:Int as plain text, a ::Method step is not a property
        // or index, and two variables joined by text are not one expression.
        foreach (var (expr, isText) in new[] { ("my:Int", true), ("my::Find(Bob)", false), ("$my$ $idx$", false) })
        {
            parser.Parse(expr, isText);
            parser.ResolveVariableRef(board, expr);
            Assert.False(parser.GetResolvedVariableTokens(expr, ref name, ref keys));
        }
    }
}
