using System.Collections.Generic;

namespace BehaviorTree
{
	/// <summary>
	/// Turns an expression into tokens and resolves them on a Blackboard. Text mode reads variable
	/// expressions between '$' signs (Hi $player:Name$); value mode also reads an expression that
	/// does not start with '$' and holds a ':' as one variable expression (games:{$idx$}:my).
	/// A variable expression is a Name token, its steps, then End.
	/// </summary>
	public class VariableExprParser
	{
		private List<TokenValue> tokens = new List<TokenValue>();
		private List<TokenValue> resolvedTokens = new List<TokenValue>();
		private List<IBValue> resolvedValues = new List<IBValue>();

		public void Parse(string expr, bool isText) {
			tokens.Clear ();
			if (string.IsNullOrEmpty (expr)) return;
			if (!isText && expr [0] != '$' && expr.IndexOf (':') >= 0) {
				ParseVariable (expr);
				return;
			}
			int pos = 0;
			while (pos < expr.Length) {
				int start = pos;
				if (expr [pos] == '$') {
					// A '$' left open runs to the end.
					pos = FindAny (expr, start + 1, "$");
					ParseVariable (expr.Substring (start + 1, pos - start - 1));
					pos++;
				} else {
					pos = expr.IndexOf ('$', start);
					if (pos < 0) pos = expr.Length;
					tokens.Add (new TokenValue (Token.Text, new TextValue (expr.Substring (start, pos - start))));
				}
			}
		}

		// name:key:{indirect}::Method(param,{indirect})
		private void ParseVariable(string expr) {
			if (expr.Length == 0) return;
			int pos = FindAny (expr, 0, ":");
			tokens.Add (new TokenValue (Token.Name, new TextValue (expr.Substring (0, pos))));
			while (pos < expr.Length) {
				if (string.CompareOrdinal (expr, pos, "::", 0, 2) == 0) {
					int start = pos + 2;
					pos = FindAny (expr, start, ":(");
					tokens.Add (new TokenValue (Token.Method, new TextValue (expr.Substring (start, pos - start))));
					if (pos < expr.Length && expr [pos] == '(') {
						int end = FindAny (expr, pos + 1, ")");
						string args = expr.Substring (pos + 1, end - pos - 1);
						for (int arg = 0; arg < args.Length; ) {
							int next = FindAny (args, arg, ",");
							AddStep (args.Substring (arg, next - arg), Token.Param, Token.IndirectParam);
							arg = next + 1;
						}
						pos = end + 1;
					}
				} else {
					int start = pos + 1;
					pos = FindAny (expr, start, ":");
					AddStep (expr.Substring (start, pos - start), Token.Property, Token.IndirectIndex);
				}
			}
			tokens.Add (new TokenValue (Token.End, null));
		}

		// {expr} is kept as its inner expression, to be resolved later.
		private void AddStep(string text, Token literal, Token indirect) {
			if (text.Length >= 2 && text [0] == '{' && text [text.Length - 1] == '}') {
				tokens.Add (new TokenValue (indirect, new TextValue (text.Substring (1, text.Length - 2))));
			} else {
				tokens.Add (new TokenValue (literal, new TextValue (text)));
			}
		}

		// The first of stops outside {...} from start on, or the length when there is none.
		private static int FindAny(string expr, int start, string stops) {
			int depth = 0;
			for (int i = start; i < expr.Length; i++) {
				char c = expr [i];
				if (c == '{') depth++;
				else if (c == '}') depth--;
				else if (depth == 0 && stops.IndexOf (c) >= 0) return i;
			}
			return expr.Length;
		}

		/// <summary>
		/// Gives one value per part: text as TextValue, a variable expression as Blackboard.GetValue,
		/// Const.Null where that finds nothing. Indirect steps are resolved by parsers of their own.
		/// </summary>
		public void ResolveVariableRef(Blackboard blackboard, string expr) {
			resolvedTokens.Clear ();
			resolvedValues.Clear ();
			int nameIndex = 0;
			foreach (TokenValue tok in tokens) {
				TokenValue resolved = tok;
				if (tok.type == Token.IndirectIndex || tok.type == Token.IndirectParam) {
					VariableExprParser inner = new VariableExprParser ();
					inner.Parse (tok.value.ToString (), false);
					inner.ResolveVariableRef (blackboard, tok.value.ToString ());
					resolved = new TokenValue (tok.type == Token.IndirectIndex ? Token.Index : Token.Param, inner.GetResolvedValue ());
				}
				if (tok.type == Token.Text) {
					resolvedValues.Add (tok.value);
				} else if (tok.type == Token.Name) {
					nameIndex = resolvedTokens.Count;
				} else if (tok.type == Token.End) {
					List<TokenValue> steps = resolvedTokens.GetRange (nameIndex + 1, resolvedTokens.Count - nameIndex - 1);
					resolvedValues.Add (blackboard.GetValue (resolvedTokens [nameIndex].value.ToString (), steps) ?? Const.Null);
				}
				resolvedTokens.Add (resolved);
			}
		}

		public List<IBValue> GetResolvedValues() {
			return resolvedValues;
		}

		/// <summary>
		/// Const.Null for no part, the value itself for one, and the parts' texts joined for several.
		/// </summary>
		public IBValue GetResolvedValue() {
			if (resolvedValues.Count == 0) return Const.Null;
			if (resolvedValues.Count == 1) return resolvedValues [0];
			return new StringValue (string.Concat (resolvedValues));
		}

		public IBValue GetResolvedValue(int typeID) {
			return GetResolvedValue ().ConvertTo (typeID);
		}

		public IBValue GetResolvedValue(BType type) {
			return GetResolvedValue ((int)type);
		}

		/// <summary>
		/// True when the expression is one variable expression of properties and indexes only; gives
		/// its name and resolved keys, the path Blackboard.GetVariable takes.
		/// </summary>
		public bool GetResolvedVariableTokens(string name, ref string varName, ref List<string> varTokens) {
			int last = resolvedTokens.Count - 1;
			if (last < 1 || resolvedTokens [0].type != Token.Name || resolvedTokens [last].type != Token.End) return false;
			for (int i = 1; i < last; i++) {
				if (resolvedTokens [i].type != Token.Property && resolvedTokens [i].type != Token.Index) return false;
			}
			varName = resolvedTokens [0].value.ToString ();
			for (int i = 1; i < last; i++) {
				varTokens.Add (resolvedTokens [i].value.ToString ());
			}
			return true;
		}
	}
}
