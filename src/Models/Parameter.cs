using System.Data;

namespace DAL.Models
{
    /// <summary>
    /// One stored-procedure parameter, handed on by DbContext as a SqlParameter.
    /// </summary>
    public class Parameter
    {
        public Parameter() { }

        public Parameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    }
}
