// Stand-in for the Carpa framework's database helper (Carpa.Web.Script.DbHelper), written from
// its callers: parameters are gathered with the Add* calls and sent with the next Execute* call,
// then cleared. Real ADO.NET on System.Data.SqlClient; when the connection string's Data Source is
// SqlStandIn.StandInServer.ServerName the same command goes to that stand-in instead.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SqlStandIn;

namespace Carpa.Web.Script
{
    public class DbHelper : IDisposable
    {
        private readonly string connectionString;
        private readonly List<StandInParameter> parameters = new List<StandInParameter>();

        public DbHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void AddParameter(string name, object value)
        {
            parameters.Add(new StandInParameter(name, value, ParameterDirection.Input));
        }

        public void AddOutputParameter(string name, object value)
        {
            parameters.Add(new StandInParameter(name, value, ParameterDirection.Output));
        }

        public void AddInputOutputParameter(string name, object value)
        {
            parameters.Add(new StandInParameter(name, value, ParameterDirection.InputOutput));
        }

        public DataTable ExecuteSQL(string sql)
        {
            return Execute(sql, false, true).Table;
        }

        public DataRow ExecuteFirstRowSQL(string sql)
        {
            DataTable table = ExecuteSQL(sql);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public IHashObject SelectFirstRow(string sql)
        {
            DataRow row = ExecuteFirstRowSQL(sql);
            return row == null ? null : HashObject.FromRow(row);
        }

        public int ExecuteNonQuerySQL(string sql)
        {
            return Execute(sql, false, false).RowsAffected;
        }

        /// <summary>
        /// The first column of the first row as an int; 0 when there is none.
        /// </summary>
        public int ExecuteIntSQL(string sql)
        {
            DataRow row = ExecuteFirstRowSQL(sql);
            return row == null || row[0] is DBNull ? 0 : Convert.ToInt32(row[0]);
        }

        public DataTable ExecuteProcedure(string procName)
        {
            return Execute(procName, true, true).Table;
        }

        public int ExecuteNonQueryProcedure(string procName)
        {
            return Execute(procName, true, false).RowsAffected;
        }

        public int ExecuteReturnValueProcedure(string procName)
        {
            return Execute(procName, true, false).ReturnValue;
        }

        public object ExecuteScalerProcedure(string procName)
        {
            DataTable table = Execute(procName, true, true).Table;
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        public DataTable ExecuteProcedureAndReturnValue(string procName, out int returnValue)
        {
            Result result = Execute(procName, true, true);
            returnValue = result.ReturnValue;
            return result.Table;
        }

        public IHashObjectList ProcedureSelectAndReturnValue(string procName, out int returnValue)
        {
            Result result = Execute(procName, true, true);
            returnValue = result.ReturnValue;
            var list = new HashObjectList();
            foreach (DataRow row in result.Table.Rows)
                list.Add(HashObject.FromRow(row));
            return list;
        }

        /// <summary>
        /// Runs the procedure; outputValues holds each output and input-output parameter under the
        /// name it was added with, found under any letter case.
        /// </summary>
        public int ExecuteOutputParameterProcedureAndReturnValue(string procName, out IHashObject outputValues)
        {
            Result result = Execute(procName, true, false);
            outputValues = new HashObject(StringComparer.OrdinalIgnoreCase);
            foreach (var output in result.Outputs)
                outputValues[output.Key] = output.Value;
            return result.ReturnValue;
        }

        protected class Result
        {
            public DataTable Table = new DataTable();
            public int ReturnValue;
            public int RowsAffected;
            public Dictionary<string, object> Outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends one command with the gathered parameters, reads back the outputs and the return
        /// value, and clears the parameters.
        /// </summary>
        protected Result Execute(string commandText, bool isProcedure, bool withTable)
        {
            var sent = new List<StandInParameter>(parameters);
            parameters.Clear();
            var result = new Result();
            if (string.Equals(new SqlConnectionStringBuilder(connectionString).DataSource, StandInServer.ServerName, StringComparison.OrdinalIgnoreCase))
            {
                result.Table = StandInServer.Execute(commandText, isProcedure, sent, out result.ReturnValue, out result.RowsAffected);
            }
            else
            {
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand(commandText, connection))
                {
                    command.CommandType = isProcedure ? CommandType.StoredProcedure : CommandType.Text;
                    foreach (var p in sent)
                        command.Parameters.Add(new SqlParameter(p.Name, p.Value ?? DBNull.Value) { Direction = p.Direction, Size = p.Direction == ParameterDirection.Input ? 0 : 4000 });
                    SqlParameter returnParameter = command.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
                    connection.Open();
                    if (withTable)
                        result.RowsAffected = new SqlDataAdapter(command).Fill(result.Table);
                    else
                        result.RowsAffected = command.ExecuteNonQuery();
                    foreach (var p in sent)
                        p.Value = command.Parameters[p.Name].Value;
                    result.ReturnValue = returnParameter.Value is int ? (int)returnParameter.Value : 0;
                }
            }
            foreach (var p in sent)
                if (p.Direction != ParameterDirection.Input)
                    result.Outputs[p.Name] = p.Value is DBNull ? null : p.Value;
            return result;
        }

        public void Dispose()
        {
            parameters.Clear();
        }
    }
}
