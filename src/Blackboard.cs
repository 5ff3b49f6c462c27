/*
 * Stores named variables in two tables, static and local, and resolves expressions against them
 * through one shared VariableExprParser. Lookups check static names before local ones. GetValue
 * walks a variable through property, index and method tokens, starting from a ReferenceValue
 * wrapper so each step can ask for the referenced variable. The expression helpers parse, resolve
 * against this blackboard and then read the result, in that order, on the one parser. Positional
 * parameters are passed by storing them as locals named "0" upward.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
	public class Blackboard
	{
		private Dictionary<string, IBVariable> staticVars = new Dictionary<string, IBVariable>();
		private Dictionary<string, IBVariable> localVars = new Dictionary<string, IBVariable>();

		private VariableExprParser parser = new VariableExprParser();
		public VariableExprParser ExprParser {
			get { return parser; }
		}

		public Blackboard() {
		}

		/// <summary>
		/// Copies both tables into new dictionaries, but the variable objects are shared with the
		/// source; the clone gets its own parser from the field initializer.
		/// </summary>
		protected Blackboard(Dictionary<string, IBVariable> staticVars, Dictionary<string, IBVariable> localVars) {
			foreach (var kvp in staticVars) {
				this.staticVars.Add (kvp.Key, kvp.Value);
			}
			foreach (var kvp in localVars) {
				this.localVars.Add (kvp.Key, kvp.Value);
			}
		}

		public void Clear() {
			Clear (false);
		}

		public void ClearLocals() {
			Clear (true);
		}

		/// <summary>
		/// Locals are always cleared; statics only when onlyLocals is false.
		/// </summary>
		private void Clear(bool onlyLocals) {
			if (!onlyLocals) {
				staticVars.Clear ();
			}
			localVars.Clear ();
		}

		public Blackboard Clone() {
			return new Blackboard (staticVars, localVars);
		}

		/// <summary>
		/// A static variable shadows a local one with the same name; null when neither exists.
		/// </summary>
		public IBVariable GetVar(string name) {
			IBVariable ret;
			if (staticVars.TryGetValue(name, out ret)) {
				return ret;
			} else if (localVars.TryGetValue(name, out ret)) {
				return ret;
			}
			return null;
		}

		/// <summary>
		/// Returns the variable that owns the last named property, not that property's value. Each
		/// property whose value is a reference moves the walk into the referenced variable, while a
		/// non-reference value leaves the current variable in place. Example: with properties
		/// ("pos", "x") where pos holds a reference to variable P, the result is P. The result is
		/// null if the name is missing.
		/// </summary>
		public IBVariable GetVariable(string name, params string[] properties) {
			IBVariable var = GetVar (name);
			if (var == null) return null;
			IBValue parent = null;
			IBVariable val = var;
			if (properties.Length > 0) {
				for (int i = 0; i < properties.Length; i++) {
					string prop = properties [i];
					var = val;
					if (var == null) {
						return null;
					}
					parent = var.GetProperty (prop);
					if (parent is IBRefValue) {
						val = parent.GetReference();
					}
				}
			}
			return var;
		}

		/// <summary>
		/// Null removes the name; otherwise the variable is stored and renamed to this key, so a
		/// variable registered under two names keeps the last one.
		/// </summary>
		public IBVariable SetStaticVar(string name, IBVariable var) {
			if (var == null) {
				staticVars.Remove (name);
			} else {
				staticVars[name] = var;
				var.Name = name;
			}
			return var;
		}

		public IBVariable SetVar(string name, IBVariable var) {
			if (var == null) {
				localVars.Remove (name);
			} else {
				localVars[name] = var;
				var.Name = name;
			}
			return var;
		}

		/// <summary>
		/// A reference value registers the referenced variable itself, so both names then share one
		/// variable; any other value is wrapped in a new PrimitiveVariable.
		/// </summary>
		public void SetValueAsVar(string name, IBValue value) {
			if (value is IBRefValue) {
				SetVar (name, value.GetReference ());
			} else {
				SetVar (name, new PrimitiveVariable (value));
			}
		}

		/// <summary>
		/// Removes the name from both tables, unlike SetVar and SetStaticVar, which each touch one.
		/// </summary>
		public void UnsetVar(string name) {
			staticVars.Remove (name);
			localVars.Remove (name);
		}

		/// <summary>
		/// With no tokens this returns the variable's plain value. Otherwise Property and Index
		/// tokens read a property of the current referenced variable. A Method token takes the
		/// Param tokens right after it as arguments, up to five, and replaces the current value
		/// with the call's result. The loop then meets those Param tokens again, but they match no
		/// branch and are skipped. Example: Property "pos", Method "Add", Param 1, Param 2 reads
		/// pos, then calls Add with two arguments.
		/// </summary>
		public IBValue GetValue(string name, List<TokenValue> tokens) {
			IBVariable var = GetVar (name);
			if (var == null) {
				// Logs only when the next step is a method call; otherwise a missing variable
				// silently yields Const.Null.
				if (tokens.Count > 0 && tokens [0].type == Token.Method) {
					Core.Debug.LogError("Variable not exists: Name=" + name + " NextToken=" + tokens[0].value.ToString());
				}
				return Const.Null;
			}

			IBValue val = null;

			if (tokens.Count == 0) {
				val = var.GetValue ();
			} else {
				// reference type variable has reference value as intermediate
				if (var is IBRefValue) {
					val = var as IBRefValue;
				} else {
					val = new ReferenceValue(var);
				}
				for (int i = 0, cnt = tokens.Count; i < cnt; i++) {
					TokenValue tok = tokens [i];
					if (val == null) {
						break;
					}
			
					if (tok.type == Token.Property || tok.type == Token.Index) {
						// A primitive value has no referenced variable, so reading a property of
						// it sets val to null, which ends the walk at the next check.
						IBVariable varParent = val.GetReference ();
                        if(varParent == null)
                        {
                            val = null;
                        }
                        else
                        {
                            val = varParent.GetProperty(tok.value.ToString());
                        }
					} else if (tok.type == Token.Method) {
						int paramCount = 0;
						int item = i + 1;
						for (; item < cnt; item ++) {
							if (tokens[item].type == Token.Param) {
                                paramCount++;
							} else {
								break;
							}
						}
                        MethodResult result = MethodResult.OK;
						switch (paramCount) {
						case 0:
							// val is passed by ref, so the called method overwrites the current
							// value with its result.
							result = val.CallMethod (this, tok.value.ToString (), ref val);
							break;
						case 1:
							result = val.CallMethod (this, tok.value.ToString (), ref val, tokens[i + 1].value);
							break;
						case 2:
							result = val.CallMethod (this, tok.value.ToString (), ref val, tokens[i + 1].value, tokens[i + 2].value);
							break;
						case 3:
							result = val.CallMethod (this, tok.value.ToString (), ref val, tokens[i + 1].value, tokens[i + 2].value, tokens[i + 3].value);
							break;
						case 4:
							result = val.CallMethod (this, tok.value.ToString (), ref val, tokens[i + 1].value, tokens[i + 2].value, tokens[i + 3].value, tokens[i + 4].value);
							break;
						case 5:
							result = val.CallMethod (this, tok.value.ToString (), ref val, tokens[i + 1].value, tokens[i + 2].value, tokens[i + 3].value, tokens[i + 4].value, tokens[i + 5].value);
							break;
						// Six or more Param tokens reject the whole call rather than truncating
						// the arguments.
						default:
							Core.Debug.LogError("Too many parameter: Name=" + name + " VarType=" + (val.GetReference() != null ? val.GetReference ().GetType () : val.GetType ()) + " Method=" + tok.value.ToString ());
							return Const.Null;
						}
						if (result != MethodResult.OK) {
							Core.Debug.LogError("Method call failed: Name=" + name + " VarType=" + (val.GetReference() != null ? val.GetReference ().GetType () : val.GetType ()) + " Method=" + tok.value.ToString () + " Result=" + result.ToString ());
							return Const.Null;
						}
					}
				}
			}

			// Missing variables and failed calls return Const.Null, but a broken property walk
			// returns plain null after this log.
			if (val == null) {
				Core.Debug.LogError ("Invalid operation: Name=" + name);
			}
			return val;
		}

		/// <summary>
		/// Parses and resolves only for their side effects; nothing is read back or returned.
		/// </summary>
		public void Evaluate(string expr) {
			parser.Parse (expr, true);
			parser.ResolveVariableRef (this, expr);
		}

		// 戻り値: nullと判定されたらtrue, nullでないと判定されたらfalseを返す
		public bool IsNull (string expr)
		{
			parser.Parse (expr, false);
			parser.ResolveVariableRef (this, expr);
			var values = parser.GetResolvedValues ();
			// Only the first resolved value is inspected; literal text or an empty result is
			// logged and treated as null.
			if (values.Count > 0) {
				if (values [0] is TextValue) {
					Core.Debug.LogError ("Requires a variable, not text: Expr=" + expr);
					return true;
				} else {
					return values [0] is NullValue;
				}
			} else {
				Core.Debug.LogError ("Requires variable expr: Expr=" + expr);
				return true;
			}
		}

		public IBValue GetValueFromExpr(string expr, int typeID) {
			parser.Parse (expr, false);
			parser.ResolveVariableRef (this, expr);
			return parser.GetResolvedValue (typeID);
		}

		public IBValue GetValueFromExpr(string expr) {
			parser.Parse (expr, false);
			parser.ResolveVariableRef (this, expr);
			return parser.GetResolvedValue ();
		}

		/// <summary>
		/// Parameters stay stored as locals "0" to "2" after the call, and a null argument leaves
		/// whatever an earlier call stored under that name.
		/// </summary>
		public IBValue GetValueFromExpr(string expr, int typeID, IBVariable param1, IBVariable param2, IBVariable param3) {
			if (param1 != null) SetVar ("0", param1);
			if (param2 != null) SetVar ("1", param2);
			if (param3 != null) SetVar ("2", param3);
			return GetValueFromExpr (expr, typeID);
		}

		public IBValue GetValueFromExpr(string expr, int typeID, IBVariable param1) {
			return GetValueFromExpr (expr, typeID, param1, null, null);
		}
		
		public IBValue GetValueFromExpr(string expr, int typeID, IBVariable param1, IBVariable param2) {
			return GetValueFromExpr (expr, typeID, param1, param2, null);
		}

		/// <summary>
		/// A null or empty expression returns string.Empty without touching the parser.
		/// </summary>
		public string GetStringFromExpr(string expr) {
			if (string.IsNullOrEmpty(expr)) return string.Empty;
			parser.Parse (expr, true);
			parser.ResolveVariableRef (this, expr);
			var val = parser.GetResolvedValue((int)BType.String);
			return val.ToString ();
		}

		public string GetStringFromExpr(string expr, string param1 = null, string param2 = null, 
			string param3 = null, string param4 = null, string param5 = null) {
			// Each parameter is first evaluated as an expression to text and stored as a string
			// local, "0" to "4", before the main expression is parsed on the same parser.
			if (param1 != null) SetVar ("0", new PrimitiveVariable(Value (GetStringFromExpr(param1))));
			if (param2 != null) SetVar ("1", new PrimitiveVariable(Value (GetStringFromExpr(param2))));
			if (param3 != null) SetVar ("2", new PrimitiveVariable(Value (GetStringFromExpr(param3))));
			if (param4 != null) SetVar ("3", new PrimitiveVariable(Value (GetStringFromExpr(param4))));
			if (param5 != null) SetVar ("4", new PrimitiveVariable(Value (GetStringFromExpr(param5))));
			return GetStringFromExpr (expr);
		}

		/// <summary>
		/// The as-cast gives null whenever the resolved value is not of the requested kind; the
		/// same holds for the typed getters below.
		/// </summary>
		public BoolValue GetBoolFromExpr(string expr) {
			return GetValueFromExpr (expr, (int)BType.Bool) as BoolValue;
		}

		public IntValue GetIntFromExpr(string expr) {
			return GetValueFromExpr (expr, (int)BType.Int) as IntValue;
		}

		public LongValue GetLongFromExpr(string expr) {
			return GetValueFromExpr (expr, (int)BType.Long) as LongValue;
		}

		public FloatValue GetFloatFromExpr(string expr) {
			return GetValueFromExpr (expr, (int)BType.Float) as FloatValue;
		}

		public IBValue GetReferenceFromExpr(string expr) {
			return GetValueFromExpr (expr, (int)BType.Reference);
		}

		private IBValue Value(int value) {
			return new IntValue (value);
		}

		private IBValue Value(long value) {
			return new LongValue (value);
		}

		private IBValue Value(float value) {
			return new FloatValue (value);
		}

		/// <summary>
		/// Bool reuses the shared constants instead of allocating.
		/// </summary>
		private IBValue Value(bool value) {
			return value ? Const.True : Const.False;
		}

		private IBValue Value(string value) {
			return new StringValue (value);
		}
	}

	/// <summary>
	/// Pairs a token kind with its value; for Param tokens the value is handed unchanged to
	/// CallMethod as an argument.
	/// </summary>
	public struct TokenValue
	{
		public Token type;
		public IBValue value;
		public TokenValue(Token type, IBValue value) {
			this.type = type;
			this.value = value;
		}
	}
}
