/*
 * Checks the IBValue types: the names GetType reports, conversions between types, equality across
 * types, and each type's Parse helper. A last test shows Find on a dictionary matching a bool
 * entry with a number.
 */
using System.Collections.Generic;
using BehaviorTree;
using Xunit;

public class ValueTests
{
    [Fact]
    public void ValuesConvertCompareAndParse()
    {
        // values and types are parallel arrays: types[i] names values[i], and the inner loops
        // below rely on that order.
        IBValue[] values = { Const.True, new IntValue(1), new LongValue(1), new FloatValue(1), new StringValue("1"), Const.Null };
        string[] types = { "Bool", "Int", "Long", "Float", "String", "Null" };
        for (int i = 0; i < values.Length; i++)
        {
            IBValue type = null;
            Assert.Equal(MethodResult.OK, values[i].CallMethod(null, "GetType", ref type));
            Assert.Equal(types[i], type.ToString());
            Assert.Equal(MethodResult.MethodNotFound, values[i].CallMethod(null, "Nope", ref type));
            // Converting any value to String gives the same text as its ToString.
            Assert.Equal(values[i].ToString(), values[i].ConvertTo((int)BType.String).ToString());
        }
        // Bool and the numbers convert into each other; the text "1" into each number.
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 5; j++)
                if (i > 0 || j < 4)
                    Assert.True(values[i].Equals(values[j].ConvertTo(values[i].GetTypeID())), types[i] + " " + types[j]);
        // The string "1" equals the float 1.
        Assert.True(values[4].Equals(values[3]));
        for (int i = 0; i < 5; i++)
            Assert.False(values[i].Equals(Const.Null), types[i]);
        Assert.True(Const.Null.Equals(Const.Null.ConvertTo((int)BType.Int)));
        // True converts to the int 1, so it does not equal 2.
        Assert.False(new IntValue(2).Equals(Const.True.ConvertTo((int)BType.Int)));
        // The conversion truncates toward zero: -0.9 becomes 0.
        Assert.Equal(0, ((IntValue)new FloatValue(-0.9f).ConvertTo((int)BType.Int)).Value);
        Assert.Same(Const.False, BoolValue.Parse("False"));
        Assert.Equal(7, IntValue.Parse("7").Value);
        Assert.Equal(1L << 40, LongValue.Parse((1L << 40).ToString()).Value);
        Assert.Equal(2.5f, FloatValue.Parse(2.5f.ToString()).Value);
        Assert.Equal("x", StringValue.Parse("x").Value);
        // NullValue.Parse returns null even for "Null", as IntValue.Parse does for text that is
        // not a number.
        Assert.Null(NullValue.Parse("Null"));
        Assert.Null(IntValue.Parse("x"));
    }

    [Fact]
    public void FindComparesABoolEntryWithANumber()
    {
        var board = new Blackboard();
        board.SetVar("flags", new DictionaryVariable(new Dictionary<string, IBValue> { { "a", Const.True } }));
        board.SetValueAsVar("one", new IntValue(1));
        // The bool entry true equals the int 1 after conversion, so Find returns the key a.
        Assert.Equal("a", board.GetValueFromExpr("flags::Find({$one$})").ToString());
    }
}
