/*
 * Defines the value kinds a blackboard holds (null, bool, int, long, float, string, text and
 * reference) behind IBValue, each with a type ID, cross-type equality, conversion, parsing and a
 * method-call hook. Each Equals compares directly against the primitive kinds it knows. For any
 * other kind it asks the other value to ConvertTo its own type ID and treats a mismatched result
 * as unequal. Primitive kinds answer only "GetType", while ReferenceValue forwards calls to the
 * variable it points at.
 */
namespace BehaviorTree
{
	/// <summary>
	/// Shared instances: BoolValue.Parse and the numeric ConvertTo(Bool) cases hand out True and
	/// False from here, and unknown method calls return Null.
	/// </summary>
	public class Const
	{
		public static readonly NullValue Null = new NullValue ();
		public static readonly BoolValue True = new BoolValue (true);
		public static readonly BoolValue False = new BoolValue (false);
		public static readonly StringValue EmptyString = new StringValue (string.Empty);
		public static readonly IntValue Zero = new IntValue (0);
	}

	//======================================================================

	public class NullValue : IBValue
	{
		public int GetTypeID() { return (int)BType.Null; }

		/// <summary>
		/// Any value whose type ID is Null counts as equal; a ReferenceValue has its own type ID,
		/// so it never matches here even if its variable holds null.
		/// </summary>
		public bool Equals(IBValue value) {
			return value.GetTypeID() == GetTypeID();
		}

		public override string ToString() {
			return BType.Null.ToString();
		}

		/// <summary>
		/// Returns itself for every target, so a null stays a NullValue and type checks such as "is
		/// BoolValue" after conversion fail.
		/// </summary>
		public IBValue ConvertTo(int typeID) {
			return this;
		}

		public IBVariable GetReference() { return null; }

		public static IBValue Parse(string value) {
			return null;
		}

		/// <summary>
		/// Only "GetType" is known and yields the type name as a new StringValue; any other name
		/// sets returnVal to Const.Null and reports MethodNotFound, which Blackboard.GetValue logs
		/// and turns into Const.Null.
		/// </summary>
		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.Null.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	public class BoolValue : IBValue
	{
		private bool val;
		public bool Value { get { return val; } }

		public BoolValue(bool value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.Bool; }

		/// <summary>
		/// Strings compare against bool.ToString, which gives "True" or "False", so the string
		/// "true" is not equal to True. Other kinds are converted to Bool first: IntValue 5
		/// converts to True and matches, while a NullValue stays itself and gives false.
		/// </summary>
		public bool Equals(IBValue value) {
			switch (value.GetTypeID()) {
			case (int)BType.Bool:
				return val == ((BoolValue)value).Value;
			case (int)BType.String:
				return ToString() == ((StringValue)value).Value;
			}
			IBValue convVal = value.ConvertTo(GetTypeID());
			if (convVal is BoolValue) {
				return val == ((BoolValue)convVal).Value;
			}
			return false;
		}

		public override string ToString() {
			return val.ToString();
		}

		/// <summary>
		/// True maps to 1 and false to 0 in every numeric kind; unlisted type IDs give Const.Null,
		/// whereas the numeric kinds return plain null for them.
		/// </summary>
		public IBValue ConvertTo(int typeID) {
			switch (typeID) {
			case (int)BType.Bool: return this;
			case (int)BType.Int: return new IntValue(val ? 1 : 0);
			case (int)BType.Long: return new LongValue(val ? 1 : 0);
			case (int)BType.Float: return new FloatValue(val ? 1 : 0);
			case (int)BType.String: return new StringValue(ToString());
			}
			return Const.Null;
		}

		public IBVariable GetReference() { return null; }

		/// <summary>
		/// bool.TryParse accepts "true" or "false" in any letter case; failure returns null so
		/// StringValue.ConvertTo can substitute Const.Null.
		/// </summary>
		public static BoolValue Parse(string value) {
			bool ret;
			if (bool.TryParse(value, out ret))
				return ret ? Const.True : Const.False;
			return null;
		}

		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.Bool.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	public class IntValue : IBValue
	{
		private int val;
		public int Value { get { return val; } }

		public IntValue(int value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.Int; }

		/// <summary>
		/// Bool compares by truthiness, so 7 equals True and 0 equals False. Float compares after
		/// widening the int to float, and String compares against the decimal text, so 5 equals "5"
		/// but not "05" or "5.0".
		/// </summary>
		public bool Equals(IBValue value) {
			switch (value.GetTypeID()) {
			case (int)BType.Bool: return ((val == 0 ? 0 : 1) == (((BoolValue)value).Value ? 1 : 0));
			case (int)BType.Int: return val == ((IntValue)value).Value;
			case (int)BType.Long: return val == ((LongValue)value).Value;
			case (int)BType.Float: return val == ((FloatValue)value).Value;
			case (int)BType.String: return ToString() == ((StringValue)value).Value;
			}
			IBValue convVal = value.ConvertTo(GetTypeID());
			return convVal is IntValue ? val == ((IntValue)convVal).Value : false;
		}

		public override string ToString() {
			return val.ToString();
		}

		/// <summary>
		/// Int to Float can round once the magnitude exceeds 16777216, the range in which float
		/// holds every integer exactly.
		/// </summary>
		public IBValue ConvertTo(int typeID) {
			switch (typeID) {
			case (int)BType.Bool: return val != 0 ? Const.True : Const.False;
			case (int)BType.Int: return this;
			case (int)BType.Long: return new LongValue(val);
			case (int)BType.Float: return new FloatValue(val);
			case (int)BType.String: return new StringValue(ToString());
			}
			return null;
		}

		public IBVariable GetReference() { return null; }

		public static IntValue Parse(string value) {
			int ret;
			if (int.TryParse(value, out ret))
				return new IntValue(ret);
			return null;
		}

		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.Int.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	public class LongValue : IBValue
	{
		private long val;
		public long Value { get { return val; } }

		public LongValue(long value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.Long; }

		/// <summary>
		/// Same rules as IntValue.Equals with a long on the left; the Float case converts the long
		/// to float, so 16777217L equals FloatValue 16777216.
		/// </summary>
		public bool Equals(IBValue value) {
			switch (value.GetTypeID()) {
			case (int)BType.Bool: return ((val == 0 ? 0 : 1) == (((BoolValue)value).Value ? 1 : 0));
			case (int)BType.Int: return val == ((IntValue)value).Value;
			case (int)BType.Long: return val == ((LongValue)value).Value;
			case (int)BType.Float: return val == ((FloatValue)value).Value;
			case (int)BType.String: return ToString() == ((StringValue)value).Value;
			}
			IBValue convVal = value.ConvertTo(GetTypeID());
			return convVal is LongValue ? val == ((LongValue)convVal).Value : false;
		}

		public override string ToString() {
			return val.ToString();
		}

		public IBValue ConvertTo(int typeID) {
			switch (typeID) {
			case (int)BType.Bool: return val != 0L ? Const.True : Const.False;
			// In an unchecked context the cast keeps only the low 32 bits, so 4294967297 becomes
			// 1.
			case (int)BType.Int: return new IntValue((int)val);
			case (int)BType.Long: return this;
			case (int)BType.Float: return new FloatValue(val);
			case (int)BType.String: return new StringValue(ToString());
			}
			return null;
		}

		public IBVariable GetReference() { return null; }

		public static LongValue Parse(string value) {
			long ret;
			if (long.TryParse(value, out ret))
				return new LongValue(ret);
			return null;
		}

		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.Long.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	public class FloatValue : IBValue
	{
		private float val;
		public float Value { get { return val; } }

		public FloatValue(float value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.Float; }

		public bool Equals(IBValue value) {
			switch (value.GetTypeID()) {
			// Float equality is exact, and the String case depends on float.ToString, which
			// follows the current culture, so 2.5 may print as "2,5" and not match "2.5".
			case (int)BType.Bool: return ((val == 0.0f ? 0 : 1) == (((BoolValue)value).Value ? 1 : 0));
			case (int)BType.Int: return val == ((IntValue)value).Value;
			case (int)BType.Long: return val == ((LongValue)value).Value;
			case (int)BType.Float: return val == ((FloatValue)value).Value;
			case (int)BType.String: return ToString() == ((StringValue)value).Value;
			}
			IBValue convVal = value.ConvertTo(GetTypeID());
			return convVal is FloatValue ? val == ((FloatValue)convVal).Value : false;
		}

		public override string ToString() {
			return val.ToString();
		}

		public IBValue ConvertTo(int typeID) {
			switch (typeID) {
			case (int)BType.Bool: return val != 0.0f ? Const.True : Const.False;
			// Casts truncate toward zero: 2.9 becomes 2 and -2.9 becomes -2.
			case (int)BType.Int: return new IntValue((int)val);
			case (int)BType.Long: return new LongValue((long)val);
			case (int)BType.Float: return this;
			case (int)BType.String: return new StringValue(ToString());
			}
			return null;
		}

		public IBVariable GetReference() { return null; }

		public static FloatValue Parse(string value) {
			float ret;
			if (float.TryParse(value, out ret))
				return new FloatValue(ret);
			return null;
		}

		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.Float.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	public class StringValue : IBValue
	{
		private string val;
		public string Value { get { return val; } }

		public StringValue(string value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.String; }

		/// <summary>
		/// Every primitive kind, Bool included, is compared by its ToString text, so "True" equals
		/// BoolValue true and "5" equals IntValue 5. Other kinds go through ConvertTo(String),
		/// where a ReferenceValue returns null and a NullValue returns itself, so both compare
		/// unequal.
		/// </summary>
		public bool Equals(IBValue value) {
			switch (value.GetTypeID()) {
			case (int)BType.Bool: 
			case (int)BType.Int:
			case (int)BType.Long:
			case (int)BType.Float:
			case (int)BType.String: return val == value.ToString();
			}
			IBValue convVal = value.ConvertTo(GetTypeID());
			return convVal is StringValue ? val == ((StringValue)convVal).Value : false;
		}

		public override string ToString() {
			return val;
		}

		public IBValue ConvertTo(int typeID) {
			switch (typeID) {
			// Returns Const.Null when the text does not parse, as a failed conversion.
			case (int)BType.Bool: return (IBValue)BoolValue.Parse(val) ?? Const.Null;
			case (int)BType.Int: return (IBValue)IntValue.Parse(val) ?? Const.Null;
			case (int)BType.Long: return (IBValue)LongValue.Parse(val) ?? Const.Null;
			case (int)BType.Float: return (IBValue)FloatValue.Parse(val) ?? Const.Null;
			case (int)BType.String: return this;
			}
			return null;
		}

		public IBVariable GetReference() { return null; }

		/// <summary>
		/// Wraps any text, so parsing as a string cannot fail.
		/// </summary>
		public static StringValue Parse(string value) {
			return new StringValue(value);
		}

		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType") {
				returnVal = new StringValue(BType.String.ToString());
				return MethodResult.OK;
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}

	/// <summary>
	/// Shares the String type ID and all behavior; only its runtime type differs, which
	/// Blackboard.IsNull checks to reject literal text where a variable is required.
	/// </summary>
	public class TextValue : StringValue
	{
		public TextValue(string value) : base(value) {
		}
	}

	/// <summary>
	/// Points at a blackboard variable instead of holding a value; Blackboard.GetValue wraps a
	/// variable in one to start walking property and method tokens.
	/// </summary>
	public class ReferenceValue : IBRefValue, IBValue
	{
		private IBVariable val;
		public IBVariable Value { get { return val; } }

		public ReferenceValue(IBVariable value) {
			val = value;
		}

		public int GetTypeID() { return (int)BType.Reference; }

		/// <summary>
		/// Compares the referenced variable's current value, dereferencing the other side too when
		/// it is a reference, so two references to variables holding equal values are equal; the
		/// stored variable must be non-null here.
		/// </summary>
		public bool Equals(IBValue value) {
			IBRefValue refValue = value as IBRefValue;
			if (refValue != null) {
				return val.GetValue().Equals(refValue.GetReference().GetValue());
			}
			return val.GetValue().Equals(value);
		}

		public override string ToString() {
			return "Ref";
		}

		/// <summary>
		/// Converts only to Reference; every other target, String included, gives null.
		/// </summary>
		public IBValue ConvertTo(int typeID) {
			if (typeID == GetTypeID()) return this;
			return null;
		}

		public IBVariable GetReference() { return val; }

		public static ReferenceValue Parse(string value) {
			return null;
		}

		/// <summary>
		/// Forwards to the referenced variable, so a method token on a reference acts on that
		/// variable; with no variable it fails like an unknown method.
		/// </summary>
		public MethodResult CallMethod(Blackboard blackboard, string method, ref IBValue returnVal, params IBValue[] parameters)
		{
			if (val != null) {
				return val.CallMethod(blackboard, method, ref returnVal, parameters);
			} else {
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
	}
}
