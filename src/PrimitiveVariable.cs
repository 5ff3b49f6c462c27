/*
 * Holds one non-reference value under a name; the constructor and SetValue throw on any
 * IBRefValue, property access always yields Const.Null, and method calls are forwarded to the held
 * value.
 */
namespace BehaviorTree
{
    public class PrimitiveVariable : IBVariable
    {
        private IBValue value;

        public string Name { get; set; }

        private PrimitiveVariable() { }

        public PrimitiveVariable(IBValue value)
        {
            this.value = value;
            if (value is IBRefValue)
            {
                throw new System.SystemException("PrimitiveVariable only hold value type.");
            }
        }

        public int GetTypeID() { return value.GetTypeID(); }

        public IBValue GetValue() { return value; }
        /// <summary>
        /// Type conversion is left to the held value's ConvertTo.
        /// </summary>
        public IBValue GetValue(int typeID) { return value.ConvertTo(typeID); }

        public IBValue GetProperty(string property) { return Const.Null; }
        public IBValue GetProperty(string property, int typeID) { return Const.Null; }

        public IBValue SetValue(IBValue value) { if (value is IBRefValue) throw new System.SystemException("PrimitiveVariable only hold value type."); return this.value = value; }

        public IBValue SetProperty(string property, IBValue value) { return Const.Null; }

        public MethodResult CallMethod(Blackboard blackboard, string method,
                                       ref IBValue returnVal, params IBValue[] parameters)
        {
            // A null value, which neither the constructor nor SetValue rejects, makes every call
            // report MethodNotFound.
            if (value != null)
                return value.CallMethod(blackboard, method, ref returnVal, parameters);
            else
            {
                returnVal = Const.Null;
                return MethodResult.MethodNotFound;
            }
        }
    }
}
