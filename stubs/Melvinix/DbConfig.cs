/*
 * Stand-in for the suite's host library MelvinixDataLib.DbConfig: the main database's connection
 * string. Here it is read from the program's config file (App.config, connection string "Main"),
 * and the suite's own inventory tables are made sure to exist in that database (SuiteDatabase).
 */
using System.Configuration;

namespace MelvinixDataLib
{
    public static class DbConfig
    {
        private static string _main;

        public static string MainConnectionString
        {
            get
            {
                if (_main == null) MainConnectionString = ConfigurationManager.ConnectionStrings["Main"].ConnectionString;
                return _main;
            }
            // The suite sets it when a user signs in to a database; unset, the config file's is used.
            set
            {
                SuiteDatabase.Ensure(value);
                _main = value;
            }
        }
    }
}
