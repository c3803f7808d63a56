using System;
using System.Data.SqlClient;

namespace Calranex.Unity.Connection
{
    /// <summary>
    /// Stores the information of the SQL Query Execution 
    /// This is returned in Add, Update and Delete methods
    /// </summary>
    public struct DbFetchResult
    {
        /// <summary>
        /// Successful execution of SQL Query
        /// </summary>
        public bool Successful { get; set; }
        /// <summary>
        /// Any Error details with the SQL Query Execution
        /// </summary>
        public string ErrorDetails { get; set; }
        /// <summary>
        /// The executed quesry with any param aruments
        /// </summary>
        public string SQLQuery { get; set; }
        /// <summary>
        /// Number of rows affected after execution of SQL Query
        /// </summary>
        public int RowsAffected { get; set; }

        /// <summary>
        /// Overriden ToString mehtod of the struct shows the result information of sql query excecution
        /// </summary>
        /// <returns>Formated String with information about the SQL Query Execution</returns>
        public override string ToString()
        {
            // Only the query and error text are shown; Successful and RowsAffected are left out,
            // and the embedded newline splits the output over two lines.
            return string.Format("Query={0} \n Error={1}", this.SQLQuery, this.ErrorDetails);
        }
    }
}
