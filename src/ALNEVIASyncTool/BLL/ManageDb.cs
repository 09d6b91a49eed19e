using SolroVel.DAL;

namespace ALNEVIASyncTool.BLL
{
    /// <summary>
    /// Keeps the Manage database's connection string and opens connections on it.
    /// </summary>
    public static class ManageDb
    {
        private static string connString;

        public static void init(string server, string uid, string pwd, string database, string other)
        {
            connString = "Server=" + server
                + ";Database=" + database
                + ";User Id=" + uid
                + ";Password=" + pwd + ";" + other;
        }

        public static Db2 open()
        {
            return new Db2(connString);
        }
    }
}
