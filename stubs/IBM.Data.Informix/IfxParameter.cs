// Stand-in for IBM.Data.Informix's IfxParameter, its collection and IfxType (IBM's Informix .NET
// provider, which no registry serves): only the members the program calls. Values are handed to
// PostgreSQL untyped by IfxCommand, so the server infers their type as Informix does.
using System.Collections;
using System.Collections.Generic;

namespace IBM.Data.Informix
{
    public enum IfxType
    {
        BigInt,
        Boolean,
        Char,
        DateTime,
        Integer,
        LVarChar,
        NVarChar,
        SmallInt,
        VarChar
    }

    public sealed class IfxParameter
    {
        public IfxParameter()
        {
            ParameterName = "";
        }

        public IfxParameter(string pParameterName, IfxType pIfxType)
        {
            ParameterName = pParameterName ?? "";
            IfxType = pIfxType;
        }

        public string ParameterName { get; set; }
        public IfxType IfxType { get; set; }
        public object Value { get; set; }
    }

    public sealed class IfxParameterCollection : IEnumerable
    {
        private readonly List<IfxParameter> _parameters = new List<IfxParameter>();

        public int Count
        {
            get { return _parameters.Count; }
        }

        public IfxParameter Add(object pParameter)
        {
            var lParameter = (IfxParameter)pParameter;
            _parameters.Add(lParameter);
            return lParameter;
        }

        public IfxParameter Add(string pParameterName, object pValue)
        {
            return Add(new IfxParameter(pParameterName, IfxType.VarChar) { Value = pValue });
        }

        public void Clear()
        {
            _parameters.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }
    }
}
