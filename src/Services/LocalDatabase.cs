/*
 * Provides one shared SQLite connection over the bundled color data, which is kept in the user's
 * documents folder. On first use, the embedded mpc.db resource is copied out if no file exists,
 * and the tables are ensured. The stored UserInfo version is then compared with DBVersion. On a
 * mismatch, the file is overwritten with the bundled copy and the user row is carried across.
 * Every query method runs under the same static lock that guards creation of the instance.
 */
using WellaZo.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WellaZo.Services
{
    public class LocalDatabase
    {
        SQLiteConnection database;
        private const string FILE_NAME = "mpc.db";
        private static readonly object locker = new object();
        private static LocalDatabase current;

        public string FullPath { get; private set; }
        /// <summary>
        /// This is the version stamp expected in UserInfo. Changing it makes the next start replace
        /// the on-disk data with the bundled copy.
        /// </summary>
        public static string DBVersion = "V3";

        /// <summary>
        /// Returns false when no UserInfo row exists, so a copy without a user row is also treated
        /// as outdated.
        /// </summary>
        bool DatabaseIsCurrent
        {
            get
            {
                var info = GetUserInfo();
                if (info == null)
                    return false;
                else
                    return info.DBVersion == DBVersion;
            }
        }

        public static LocalDatabase Current
        {
            get
            {
                // The constructor runs inside this lock, and its GetUserInfo call takes the same
                // lock again. That works because C# locks are re-entrant for the thread that owns
                // them.
                lock (locker)
                {
                    if(current == null)
                    {
                        current = new LocalDatabase();
                    }
                    return current;
                }
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this path is already set when
        /// Init uses it.
        /// </summary>
        string DIRECTORY = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        private LocalDatabase()
        {
            Init();
        }

        public void Init()
        {
            DirectoryInfo dir = new DirectoryInfo(DIRECTORY);
            if(!dir.Exists)
            {
                dir.Create();
            }
            FullPath = Path.Combine(DIRECTORY, FILE_NAME);

            // The resource is copied only when no file exists, so an existing file keeps its user
            // row; version mismatches are handled afterwards by MigrateDatabase.
            if(!new FileInfo(FullPath).Exists)
            {
                var assembly = Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream("WellaZo.mpc.db"))
                {
                    using (FileStream fs = File.Create(FullPath))
                    {
                        stream.CopyTo(fs);
                    }
                }
            }

            database = new SQLiteConnection(FullPath , true);
            database.CreateTable<PMS_Conversion>();
            database.CreateTable<RAL_Conversion>();
            database.CreateTable<RGB_Conversion>();
            database.CreateTable<CMYK_Conversion>();
            database.CreateTable<SOC_Chip>();
            database.CreateTable<UserInfo>();

            // This check must come after CreateTable<UserInfo>, because it queries that table.
            if (!DatabaseIsCurrent)
                MigrateDatabase();
            
        }

        /// <summary>
        /// Replaces the whole data file with the bundled copy. It then writes back the user row
        /// read before the swap, with its version updated so that later starts skip migration.
        /// </summary>
        void MigrateDatabase()
        {
            // Read the user row and close the connection before the copy below replaces its file.
            UserInfo user = GetUserInfo();
            database.Close();

            var assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("WellaZo.mpc.db"))
            {
                using (FileStream fs = File.Create(FullPath))
                {
                    stream.CopyTo(fs);
                }
            }

            if (user != null)
            {
                user.DBVersion = DBVersion;
            }

            // A new connection is required, because the old one was closed before its file was
            // overwritten.
            database = new SQLiteConnection(FullPath, true);
            database.CreateTable<PMS_Conversion>();
            database.CreateTable<RAL_Conversion>();
            database.CreateTable<RGB_Conversion>();
            database.CreateTable<CMYK_Conversion>();
            database.CreateTable<SOC_Chip>();
            database.CreateTable<UserInfo>();

            // Writes the saved row into the fresh file by ID, which also stores the new DBVersion.
            SetUserInfo(user);
        }

        public List<PMS_Conversion> GetPMS_Conversions()
        {
            lock (locker)
            {
                string command = "SELECT * FROM PMS_Conversion";
                return database.Query<PMS_Conversion>(command);
            }
        }

        public List<RAL_Conversion> GetRAL_Conversions()
        {
            lock (locker)
            {
                string command = "SELECT * FROM RAL_Conversion";
                return database.Query<RAL_Conversion>(command);
            }
        }

        public List<RGB_Conversion> GetRGB_Conversions()
        {
            lock (locker)
            {
                string command = "SELECT * FROM RGB_Conversion";
                return database.Query<RGB_Conversion>(command);
            }
        }

        public List<CMYK_Conversion> GetCMYK_Conversions()
        {
            lock (locker)
            {
                string command = "SELECT * FROM CMYK_Conversion";
                return database.Query<CMYK_Conversion>(command);
            }
        }

        public List<SOC_Chip> GetSOC_Chips()
        {
            lock (locker)
            {
                string command = "SELECT * FROM SOC_Chip";
                return database.Query<SOC_Chip>(command);
            }
        }

        public List<SOC_Chip> GetSOC_Chips(string search)
        {
            lock (locker)
            {
                // Matches substrings. For example, search "12" becomes "%12%", which matches a
                // ColorName containing 12 or an MPNumber such as 3124, since LIKE compares the
                // integer as text. An empty search gives "%%", which matches any non-null value.
                string pattern = "%" + search + "%";
                string command = "SELECT * FROM SOC_Chip WHERE ColorName LIKE ? OR MPNumber LIKE ?";
                return database.Query<SOC_Chip>(command, pattern, pattern);
            }
        }

        public UserInfo GetUserInfo()
        {
            lock (locker)
            {
                string command = "SELECT * FROM UserInfo";
                // Returns null when the table is empty; if there are several rows, only the first
                // is used.
                return database.Query<UserInfo>(command).FirstOrDefault();
            }
        }

        public void SetUserInfo(UserInfo user)
        {
            lock (locker)
            {
                // Inserts the row, or replaces the existing row that has the same ID.
                database.InsertOrReplace(user);
            }
        }
    }
}
