using MySql.Data.MySqlClient;

namespace BLSoft
{
    /// <summary>
    /// Keeps the rows of the source table, which tell where topics and stories come from.
    /// </summary>
    public class SourceTracking
    {
        public enum SourceType { DataFeed }

        private readonly MySqlConnection connection;
        private readonly string table;

        /// <summary>
        /// connection must be open; tablePrefix goes before the table's name ("" for none).
        /// </summary>
        public SourceTracking(MySqlConnection connection, string tablePrefix)
        {
            this.connection = connection;
            table = tablePrefix + "source";
        }

        /// <summary>
        /// The id of the source with this name and type, inserted first when missing.
        /// </summary>
        public int GetSourceId(string name, string shortName, SourceType type, string url, string description)
        {
            using (MySqlCommand cmd = new MySqlCommand("SELECT ID FROM " + table + " WHERE name=@name AND type=@type", connection))
            {
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@type", type.ToString());
                object id = cmd.ExecuteScalar();
                if (id != null) return (int)id;

                cmd.CommandText = "INSERT INTO " + table + " (name, shortName, type, url, description) VALUES (@name, @shortName, @type, @url, @description)";
                cmd.Parameters.AddWithValue("@shortName", shortName);
                cmd.Parameters.AddWithValue("@url", url);
                cmd.Parameters.AddWithValue("@description", description);
                cmd.ExecuteNonQuery();
                return (int)cmd.LastInsertedId;
            }
        }
    }
}
