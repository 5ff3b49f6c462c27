/*
 * Wraps a string-keyed map of values so the map is both a blackboard variable and its own value.
 * Reads go through GetProperty, where the name "Count" is reserved for the entry total. Writes go
 * through SetProperty, where a null value deletes the key. Script-style operations are dispatched
 * by name in CallMethod, each reporting success or a parameter or lookup failure through
 * MethodResult.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
    public class DictionaryVariable : IBVariable, IBRefValue
    {
        private Dictionary<string, IBValue> values;
        private static readonly System.Random ran = new System.Random();

        public string Name { get; set; }
        public ICollection<string> Keys { get { return values.Keys; } }

        public DictionaryVariable()
        {
            values = new Dictionary<string, IBValue>();
        }

        /// <summary>
        /// The given dictionary reference is stored directly, so later changes made through the
        /// caller's reference show up here.
        /// </summary>
        public DictionaryVariable(Dictionary<string, IBValue> values) 
        {
            this.values = values;
        }

        public int GetTypeID() { return (int)BType.Dictionary; }
        /// <summary>
        /// Equality is by reference: two instances holding the same entries are not equal.
        /// </summary>
        public bool Equals(IBValue value) { return this == value; }
        /// <summary>
        /// Only the generic Var type or the Dictionary type yields this object; any other type ID
        /// gives Const.Null.
        /// </summary>
        public IBValue ConvertTo(int typeID) { return typeID == (int)BType.Var || typeID == GetTypeID() ? this : Const.Null; }

        public IBVariable GetReference() { return this; }

        public IBValue GetValue() { return this; }
        public IBValue GetValue(int typeID) { return GetTypeID() == typeID ? this : Const.Null; }

        public IBValue GetProperty(string property)
        {
            // "Count" is tested before the lookup, so an entry stored under the key "Count" cannot
            // be read through this method.
            if (property == "Count")
               return new IntValue(values.Count);
            else            
            {
                IBValue propValue;
                if (values.TryGetValue(property, out propValue))
                    return propValue;
                else
                    return Const.Null;
            }
        }
        public IBValue GetProperty(string property, int typeID)
        {
            if (property == "Count")
                return new IntValue(values.Count).ConvertTo(typeID);
            else
            {
                IBValue propValue;
                // A found value is converted to the requested type; a missing key returns
                // Const.Null without conversion.
                if (values.TryGetValue(property, out propValue))
                    return propValue.ConvertTo(typeID);
                else
                    return Const.Null;
            }
        }

        public IBValue SetValue(IBValue value) { return Const.Null; }

        public IBValue SetProperty(string property, IBValue value) 
        {
            // Null or NullValue removes the key instead of being stored, so a later read of it
            // gives Const.Null; the passed value is returned in both branches.
            if (value == null || value is NullValue)
                values.Remove(property);
            else
            {
                values[property] = value;
            }
            return value;
        }

        public MethodResult CallMethod(Blackboard blackboard, string method,
			                           ref IBValue returnVal, params IBValue[] parameters)
		{
			if (method == "GetType")
			{
                returnVal = new StringValue(BType.Dictionary.ToString()); 
				return MethodResult.OK;
			}
			else if (method == "ContainsKey")
			{
				if (parameters.Length == 1)
				{
					// The key is taken from the parameter's ToString(), so the match depends on
					// how that value formats itself.
					bool result = values.ContainsKey(parameters[0].ToString()); 
					returnVal = result ? Const.True : Const.False;
					return MethodResult.OK;
				}
				else
				{
					returnVal = Const.Null;
					return MethodResult.InvalidParameter;
				}
			}
            else if (method == "Find")
			{
				if (parameters.Length == 1)
				{
                    // Returns the key of the first value equal to the parameter, in dictionary
                    // enumeration order; no match gives Const.Null with OK, not an error.
                    foreach (var pair in values)
                    {
                        if(pair.Value.Equals(parameters[0]))
                        {
                            returnVal = new StringValue(pair.Key);
                            return MethodResult.OK;
                        }
                    }

                    returnVal = Const.Null;
                    return MethodResult.OK;
                }
				else
				{
					returnVal = Const.Null;
                    return MethodResult.InvalidParameter;
				}
			}
			else if (method == "Remove")
			{
				if (parameters.Length == 1)
				{
					bool result = values.Remove(parameters[0].ToString());
                    returnVal = result ? Const.True : Const.False;
					return MethodResult.OK;
				}
				else
				{
					returnVal = Const.Null;
					return MethodResult.InvalidParameter;
				}
            }
            else if (method == "RandomSelect")
            {
                // The keys are copied to a list so one can be picked by index; an empty map gives
                // Const.Null with OK.
                List<string> keyList = new List<string>(values.Keys);
                if (keyList.Count == 0)
                {
                    returnVal = Const.Null;
                    return MethodResult.OK;
                }
                // Next() is non-negative, so the modulo stays within 0..Count-1; for example, 7
                // with three keys picks index 1.
                returnVal = new StringValue(keyList[ran.Next() % keyList.Count]);
                return MethodResult.OK;
            }
            else
			{
				returnVal = Const.Null;
				return MethodResult.MethodNotFound;
			}
		}
    }
}
