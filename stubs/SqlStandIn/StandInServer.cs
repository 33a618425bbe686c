// Stand-in for SQL Server with the account set's database. It is NOT a SQL engine: see the rules
// in ../../README.md. Interface only so far.
using System;
using System.Collections.Generic;
using System.Data;

namespace SqlStandIn
{
    /// <summary>
    /// One parameter of a command sent to the stand-in; output values are written back into Value.
    /// </summary>
    public class StandInParameter
    {
        public StandInParameter(string name, object value, ParameterDirection direction)
        {
            Name = name;
            Value = value;
            Direction = direction;
        }

        public string Name { get; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; }
    }

    public static class StandInServer
    {
        /// <summary>
        /// The Data Source name that sends a connection's commands here.
        /// </summary>
        public const string ServerName = "sqlstandin";

        public static DataTable Execute(string commandText, bool isProcedure, IList<StandInParameter> parameters, out int returnValue, out int rowsAffected)
        {
            returnValue = 0;
            rowsAffected = 0;
            return new DataTable();
        }
    }
}
