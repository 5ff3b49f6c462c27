/*
 * Static comparison and arithmetic helpers that nodes run on blackboard values. The string
 * overloads parse each expression with a VariableExprParser and resolve its variable references
 * against the blackboard. One resolved value is used as is, and several are collapsed through
 * GetResolvedValue(BType.String). Operands are then coerced to a shared type before they are
 * compared or added. A NullValue left after conversion becomes OpResult.Exception, with the reason
 * written to exceptionMessage. AddVarNumber stores its sum back into the variable, while AddNumber
 * only hands the sum out through addedValue.
 */
namespace BehaviorTree
{
    public static class Operators
    {
        public enum CompareOp
        {
            Greater,
            GreaterOrEqual,
            Less,
            LessOrEqual,
        }

        /// <summary>
        /// Exception means exceptionMessage was filled in and no true or false answer exists;
        /// callers must check for it before reading the result as a boolean.
        /// </summary>
        public enum OpResult
        {
            True,
            False,
            Exception,
        }
        
        // AreEqual(my:Int, 100)
        // AreEqual(my::IntValue, 100)
        // AreEqual(games:{$idx$}:my, 100)
        // AreEqual(my::Reference::AsString, 100)
        public static OpResult AreEqual(Blackboard blackboard, IBValue v1, IBValue v2, string nodeName, ref string exceptionMessage)
        {
            // non null conversion
            if (!(v1 is NullValue) && !(v2 is NullValue)) {
                // inplace type conversions
                if (v1.GetTypeID() != (int)BType.String) {
                    // v1's type wins unless v1 is a string; then a non-string v2 sets the type, so
                    // two values are compared as strings only when both are strings.
                    v2 = v2.ConvertTo(v1.GetTypeID());
                }
                else if (v2.GetTypeID() != (int)BType.String) {
                    v1 = v1.ConvertTo(v2.GetTypeID());
                }
            }

            // test for null value
            if (v1 is NullValue || v2 is NullValue) {
                // This catches a null given by the caller as well as a NullValue returned by
                // ConvertTo, so an incompatible pair is reported instead of compared.
                exceptionMessage = string.Format("Both values are not compatible. (@{0}): {1}({2}), {3}({4})",
                    nodeName, v1.ToString(), v1.GetTypeID(), v2.ToString(), v2.GetTypeID());
                return OpResult.Exception;
            }

            // Equality is decided by the converted v1's Equals, so its type's rules apply.
            return v1.Equals(v2) ? OpResult.True : OpResult.False;
        }

        // AreEqual(my:Int, $idx2)
        public static OpResult AreEqual(Blackboard blackboard, string value1, string value2, string nodeName, ref string exceptionMessage)
        {
            // The same parser is reused for operand2, so operand1 is taken out of it before the
            // second Parse call.
            VariableExprParser parser = new VariableExprParser();

            //
            // operand1
            //
            parser.Parse(value1, false); // ex) my:Int
            // Resolution against the blackboard fills the values that GetResolvedValues returns
            // below.
            parser.ResolveVariableRef(blackboard, value1); // ex) my:Int ref idx
            IBValue operand1 = null;
            System.Collections.Generic.List<IBValue> resolvedValues = parser.GetResolvedValues();
            // An expression that resolves to nothing has no operand to compare, so it is reported
            // before operand2 is parsed.
            if (resolvedValues.Count == 0) {
                exceptionMessage = string.Format("Empty Value1 parameter. (@{0}): {1}", nodeName, value1);
                return OpResult.Exception;
            }
            else if (resolvedValues.Count == 1) {
                operand1 = resolvedValues[0];
            }
            else {
                // Several resolved pieces become a single operand through the string form, so a
                // mixed expression is compared as one value.
                operand1 = parser.GetResolvedValue(BType.String);
            }

            //
            // operand2
            //
            parser.Parse(value2, false);
            parser.ResolveVariableRef(blackboard, value2);
            IBValue operand2 = null;
            resolvedValues = parser.GetResolvedValues();
            if (resolvedValues.Count == 0)
            {
                exceptionMessage = string.Format("Empty Value2 parameter. (@{0}): {1}", nodeName, value2);
                return OpResult.Exception;
            }
            else if (resolvedValues.Count == 1)
            {
                operand2 = resolvedValues[0];
            }
            else
            {
                operand2 = parser.GetResolvedValue(BType.String);
            }

            // The IBValue overload does the type coercion and null checks on the resolved
            // operands.
            return AreEqual(blackboard, operand1, operand2, nodeName, ref exceptionMessage);
        }

        // Compare(my:Int:AsNumber, 0, Greater)
        public static OpResult CompareNumber(Blackboard blackboard, string value1, string value2, CompareOp op, string nodeName, ref string exceptionMessage)
        {
            // Operands are resolved in the same way as in the string AreEqual overload; only the
            // coercion and the ordered comparison differ.
            VariableExprParser parser = new VariableExprParser();

            //
            // operand1
            //
            parser.Parse(value1, false); // ex) my:Int
            parser.ResolveVariableRef(blackboard, value1); // ex) my:Int ref idx
            IBValue operand1 = null;
            System.Collections.Generic.List<IBValue> resolvedValues = parser.GetResolvedValues();
            if (resolvedValues.Count == 0)
            {
                exceptionMessage = string.Format("Empty Value1 parameter. (@{0}): {1}", nodeName, value1);
                return OpResult.Exception;
            }
            else if (resolvedValues.Count == 1)
            {
                operand1 = resolvedValues[0];
            }
            else
            {
                operand1 = parser.GetResolvedValue(BType.String);
            }

            //
            // operand2
            //
            parser.Parse(value2, false);
            parser.ResolveVariableRef(blackboard, value2);
            IBValue operand2 = null;
            resolvedValues = parser.GetResolvedValues();
            if (resolvedValues.Count == 0)
            {
                exceptionMessage = string.Format("Empty Value2 parameter. (@{0}): {1}", nodeName, value2);
                return OpResult.Exception;
            }
            else if (resolvedValues.Count == 1)
            {
                operand2 = resolvedValues[0];
            }
            else
            {
                operand2 = parser.GetResolvedValue(BType.String);
            }

            // this operator requires int or float type and both values must have the same type
            bool did_convert = false;
            bool has_number_operand1 = false;
            // Coercion order: a numeric operand1 sets the type for operand2; otherwise a numeric
            // operand2 sets it for operand1; if neither is numeric, both go to Long. For example,
            // Float against Int compares as Float, and String against String compares as Long.
            switch (operand1.GetTypeID())
            {
                case (int)BType.Int:
                case (int)BType.Long:
                case (int)BType.Float:
                    operand2 = operand2.ConvertTo(operand1.GetTypeID());
                    did_convert = true;
                    break;
            }
            // This is checked only when operand1 was not numeric, so operand1's type has priority.
            if (!did_convert)
            {
                switch (operand2.GetTypeID())
                {
                    case (int)BType.Int:
                    case (int)BType.Long:
                    case (int)BType.Float:
                        operand1 = operand1.ConvertTo(operand2.GetTypeID());
                        has_number_operand1 = true;
                        break;
                }
            }
            // When neither side is numeric, both are forced to Long.
            if (!did_convert && !has_number_operand1)
            {
                operand1 = operand1.ConvertTo((int)BType.Long);
                operand2 = operand2.ConvertTo((int)BType.Long);
            }

            // conversion failed and throw.
            if (operand1 is NullValue || operand2 is NullValue)
            {
                // The message shows the raw expressions with their converted type IDs, and the
                // node name is placeholder 4.
                exceptionMessage = string.Format("Both values are not compatible. (@{4}): {0}({1}), {2}({3})",
                    value1, operand1.GetTypeID(), value2, operand2.GetTypeID(), nodeName);
                return OpResult.Exception;
            }

            // Both operands now share operand1's type, so the casts below match; result stays
            // false for any op not listed.
            bool result = false;
            switch (operand1.GetTypeID())
            {
                case (int)BType.Int:
                    switch (op)
                    {
                        case CompareOp.Greater: result = ((IntValue)operand1).Value > ((IntValue)operand2).Value; break;
                        case CompareOp.GreaterOrEqual: result = ((IntValue)operand1).Value >= ((IntValue)operand2).Value; break;
                        case CompareOp.Less: result = ((IntValue)operand1).Value < ((IntValue)operand2).Value; break;
                        case CompareOp.LessOrEqual: result = ((IntValue)operand1).Value <= ((IntValue)operand2).Value; break;
                    }
                    break;
                case (int)BType.Long:
                    switch (op)
                    {
                        case CompareOp.Greater: result = ((LongValue)operand1).Value > ((LongValue)operand2).Value; break;
                        case CompareOp.GreaterOrEqual: result = ((LongValue)operand1).Value >= ((LongValue)operand2).Value; break;
                        case CompareOp.Less: result = ((LongValue)operand1).Value < ((LongValue)operand2).Value; break;
                        case CompareOp.LessOrEqual: result = ((LongValue)operand1).Value <= ((LongValue)operand2).Value; break;
                    }
                    break;
                case (int)BType.Float:
                    switch (op)
                    {
                        // Float comparisons follow IEEE rules, so a NaN operand makes every op
                        // false.
                        case CompareOp.Greater: result = ((FloatValue)operand1).Value > ((FloatValue)operand2).Value; break;
                        case CompareOp.GreaterOrEqual: result = ((FloatValue)operand1).Value >= ((FloatValue)operand2).Value; break;
                        case CompareOp.Less: result = ((FloatValue)operand1).Value < ((FloatValue)operand2).Value; break;
                        case CompareOp.LessOrEqual: result = ((FloatValue)operand1).Value <= ((FloatValue)operand2).Value; break;
                    }
                    break;
                // Any other type leaves result false, which returns OpResult.False rather than
                // Exception.
                default:
                    // no way
                    break;
            }

            return result ? OpResult.True : OpResult.False;
        }

        // AddVarNumber(my:Int, 1, 1), AddVarNumber(my:Int, 0.5, -1)
        public static OpResult AddVarNumber(Blackboard blackboard, string name, IBValue value, int sign, string nodeName, ref string exceptionMessage)
        {
            // The expression is parsed and resolved so that its variable name and property tokens
            // can be pulled out below.
            VariableExprParser parser = new VariableExprParser();
            parser.Parse(name, false);
            parser.ResolveVariableRef(blackboard, name);

            string varName = string.Empty;
            System.Collections.Generic.List<string> varTokens = new System.Collections.Generic.List<string>();
            // A false return means the expression does not name a variable; the message shows
            // whatever varName holds after the call.
            if (!parser.GetResolvedVariableTokens(name, ref varName, ref varTokens))
            {
                exceptionMessage = string.Format("Requires a variable expr (@{0}): VarName={1}", nodeName, varName);
                return OpResult.Exception;
            }

            // All tokens are passed to the lookup, and a null variable is reported as an invalid
            // expression.
            IBVariable var = blackboard.GetVariable(varName, varTokens.ToArray());
            if (var == null)
            {
                exceptionMessage = string.Format("Variable expr is not valid (@{0}): VarName={1}", nodeName, varName);
                return OpResult.Exception;
            }

            IBValue operand1 = null;
            // With no tokens, the variable's own value is the target; otherwise the last token
            // names the property that is read here and written back below.
            if (varTokens.Count == 0) operand1 = var.GetValue();
            else operand1 = var.GetProperty(varTokens[varTokens.Count - 1]);
            // Only Int, Long and Float targets can be incremented, and any other type is rejected
            // before value is converted.
            switch (operand1.GetTypeID())
            {
                case (int)BType.Int:
                case (int)BType.Long:
                case (int)BType.Float:
                    break;
                default:
                    exceptionMessage = string.Format("Variable expr must be numeric type (@{0}): VarName={1}", nodeName, varName);
                    return OpResult.Exception;
            }

            // convert the given value to operand1's type
            IBValue operand2 = value.ConvertTo(operand1.GetTypeID());
            // Both null and NullValue count as a failed conversion.
            if (operand2 == null || operand2 is NullValue)
            {
                // conversion failed and throw.
                exceptionMessage = string.Format("Cannot cast operand2 to operand1 type (@{0}): Name={1} Value={2}", nodeName, name, value.ToString());
                return OpResult.Exception;
            }

            // calc
            switch (operand1.GetTypeID())
            {
                case (int)BType.Int:
                    // operand2 is reused to hold the sum. For example, Int 3 with value 1 and sign
                    // -1 stores 3 + 1 * -1 = 2.
                    operand2 = new IntValue(((IntValue)operand1).Value + ((IntValue)operand2).Value * sign);
                    break;
                case (int)BType.Long:
                    operand2 = new LongValue(((LongValue)operand1).Value + ((LongValue)operand2).Value * sign);
                    break;
                case (int)BType.Float:
                    // With a float step of 0.5 and sign -1, the target drops by 0.5.
                    operand2 = new FloatValue(((FloatValue)operand1).Value + ((FloatValue)operand2).Value * sign);
                    break;
            }

            // save varName = operand1 + operand2
            if (varTokens.Count > 0)
            {
                // The write goes through the same last token that was read, so a property target
                // is updated and the rest of the variable is left alone.
                var.SetProperty(varTokens[varTokens.Count - 1], operand2);
            }
            else
            {
                var.SetValue(operand2);
            }

            // Reaching this point returns True; the new value is only stored and is not handed
            // back.
            return OpResult.True;
        }

        /// <summary>
        /// Adds v2 times sign to v1 without touching the blackboard. Coercion uses the same order
        /// as CompareNumber: a numeric v1's type first, then a numeric v2's type, otherwise Long.
        /// </summary>
        public static OpResult AddNumber(Blackboard blackboard, IBValue v1, IBValue v2, int sign, out IBValue addedValue, string nodeName, ref string exceptionMessage)
        {
            bool converted = false;
            bool isNumberV1 = false;
            switch (v1.GetTypeID())
            {
                case (int)BType.Int:
                case (int)BType.Long:
                case (int)BType.Float:
                    v2 = v2.ConvertTo(v1.GetTypeID());
                    converted = true;
                    break;
            }
            if (!converted)
            {
                switch (v2.GetTypeID())
                {
                    case (int)BType.Int:
                    case (int)BType.Long:
                    case (int)BType.Float:
                        v1 = v1.ConvertTo(v2.GetTypeID());
                        isNumberV1 = true;
                        break;
                }
            }
            // For example, two strings are both converted to Long before adding.
            if (!converted && !isNumberV1)
            {
                v1 = v1.ConvertTo((int)BType.Long);
                v2 = v2.ConvertTo((int)BType.Long);
            }

            // addedValue is set to Const.Null here because an out parameter must be assigned on
            // every return path.
            if (v1 is NullValue || v2 is NullValue)
            {
                exceptionMessage = string.Format("Both values are not compatible. (@{4}): {0}({1}), {2}({3})", v1.ToString(), v1.GetTypeID(), v2.ToString(), v2.GetTypeID(), nodeName);
                addedValue = Const.Null;
                return OpResult.Exception;
            }

            bool added = false;
            switch (v1.GetTypeID())
            {
                case (int)BType.Int:
                    // sign scales v2, so 1 adds and -1 subtracts. For example, Long 10 with v2 4
                    // and sign -1 gives 6.
                    addedValue = new IntValue(((IntValue)v1).Value + ((IntValue)v2).Value * sign);
                    added = true;
                    break;
                case (int)BType.Long:
                    addedValue = new LongValue(((LongValue)v1).Value + ((LongValue)v2).Value * sign);
                    added = true;
                    break;
                case (int)BType.Float:
                    addedValue = new FloatValue(((FloatValue)v1).Value + ((FloatValue)v2).Value * sign);
                    added = true;
                    break;
                // Any other type returns OpResult.False with addedValue set to Const.Null, which
                // is different from the Exception result for null operands.
                default:
                    addedValue = Const.Null;
                    break;
            }

            return added ? OpResult.True : OpResult.False;
        }
    }
}
