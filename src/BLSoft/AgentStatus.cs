/*
 * Each HeartBeat opens its own connection from the string the constructor built, writes one upsert
 * and disposes the connection, so calls share no connection state. ModuleName starts empty, so it
 * has to be set before the first beat, or rows and log lines carry an empty module name.
 */
using System;
using MySql.Data.MySqlClient;
using ReaderUtils;

namespace BLSoft
{
    /// <summary>
    /// Reports a module's state as heartbeats in the agent_status table: one current row for each
    /// module and machine, replaced at each beat.
    /// </summary>
    public class AgentStatus
    {
        private readonly string connString;

        public string ModuleName { get; set; } = string.Empty;

        public AgentStatus(string server, int port, string database, string userid, string password)
        {
            // utf8mb4 lets message hold any Unicode text, including characters beyond the Basic
            // Multilingual Plane.
            connString = new MySqlConnectionStringBuilder
            {
                Server = server, Port = (uint)port, Database = database, UserID = userid, Password = password, CharacterSet = "utf8mb4"
            }.ConnectionString;
        }

        /// <summary>
        /// A failed beat is logged, never thrown.
        /// </summary>
        public void HeartBeat(bool ok, string message, int interval)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(connString))
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO agent_status (moduleName, machine, ok, message, heartbeatInterval, updated) " +
                    "VALUES (@module, @machine, @ok, @message, @interval, NOW()) " +
                    "ON DUPLICATE KEY UPDATE ok=@ok, message=@message, heartbeatInterval=@interval, updated=NOW()", conn))
                {
                    // The update half of the statement reuses these named parameters, so each is
                    // added only once.
                    cmd.Parameters.AddWithValue("@module", ModuleName);
                    cmd.Parameters.AddWithValue("@machine", Environment.MachineName);
                    cmd.Parameters.AddWithValue("@ok", ok);
                    cmd.Parameters.AddWithValue("@message", message);
                    cmd.Parameters.AddWithValue("@interval", interval);
                    // A failure in Open or in the query falls to the catch below.
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, ModuleName + ": Heartbeat failed: " + ex.Message);
            }
        }
    }
}
