/*
 * Entity Framework context over a SQLite database that holds trend records, the time, level,
 * threshold and false-echo contexts they refer to, and a header table read and written as a single
 * row. GetContext builds a context for a file path or for an in-memory database and forces model
 * initialization. OnModelCreating registers the SQLite.CodeFirst create-if-missing initializer
 * along with the relationships and discriminator columns. Each query or save method of the class
 * holds databaseLock while it touches the tables. The MCU-timestamp lookups load a sorted list
 * under the lock and then search it outside the lock with the matching public Find method.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using SQLite.CodeFirst;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class DatabaseContext : DbContext
    {
        /// <summary>
        /// Shared monitor for the methods below; DatabaseLock exposes it, so code outside the class
        /// can serialize its own work on the DbSets with these methods.
        /// </summary>
        private object databaseLock = new object();

        /// <summary>
        /// Passing true makes the context own the connection, so disposing the context also
        /// disposes the given connection.
        /// </summary>
        public DatabaseContext(DbConnection connection)
            : base(connection, true)
        {
        }

        /// <summary>
        /// The string goes to DbContext unchanged; GetContext builds it with
        /// SQLiteConnectionStringBuilder.
        /// </summary>
        public DatabaseContext(string connectionString)
            : base(connectionString)
        {
        }

        #region Tables
        public virtual DbSet<DbHeader> Headers { get; set; }

        public virtual DbSet<Trend> Trends { get; set; }

        public virtual DbSet<RecordDetails> RecordDetails { get; set; }

        public virtual DbSet<Peak> Peaks { get; set; }

        public virtual DbSet<TimeContext> TimeContexts { get; set; }

        public virtual DbSet<LevelContext> LevelContexts { get; set; }

        public virtual DbSet<ThresholdContext> ThresholdContexts { get; set; }

        public virtual DbSet<ThresholdPoint> ThresholdPoints { get; set; }

        public virtual DbSet<FalseEchoContext> FalseEchoContexts { get; set; }

        public virtual DbSet<FalseEchoPoint> FalseEchoPoints { get; set; }

        #endregion Tables

        /// <summary>
        /// Enables foreign keys so the required relationships configured in OnModelCreating are
        /// enforced by SQLite. Initialize(true) runs the initializer now rather than on the first
        /// query, which creates the tables when the file has none.
        /// </summary>
        public static DatabaseContext GetContext(string path)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = path;
            builder.ForeignKeys = true;
            builder.Version = 3;

            DatabaseContext context = new DatabaseContext(builder.ConnectionString);
            context.Database.Initialize(true);
            return context;
        }

        public static DatabaseContext GetContext()
        {
            //Make database connection - "in-memory" database
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = ":memory:";
            builder.ForeignKeys = true;
            builder.Version = 3;

            DatabaseContext context = new DatabaseContext(builder.ConnectionString);
            if (null != context)
            {
                // An in-memory SQLite database lives only as long as its connection is open, so
                // the connection is opened before initialization and left open; if it closed, the
                // schema and data would be lost.
                context.Database.Connection.Open();
            }
            context.Database.Initialize(true);
            return context;
        }


        /// <summary>
        /// Removing the pluralizing convention makes table names match the entity class names, for
        /// example Trend rather than Trends.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {            
            //Get rid of pluralizing table names convention
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // SQLite.CodeFirst builds its CREATE TABLE statements from this model builder, so the
            // initializer is created here. SetInitializer applies it to every DatabaseContext, and
            // it creates tables only when the database does not exist yet.
            SqliteCreateDatabaseIfNotExists<DatabaseContext> sqliteCreateDatabaseIfNotExists =
                new SqliteCreateDatabaseIfNotExists<DatabaseContext>(modelBuilder);

            System.Data.Entity.Database.SetInitializer(sqliteCreateDatabaseIfNotExists);

            // Trend is the principal of a required one-to-one link to RecordDetails, so the
            // details row uses the trend's key as its own.
            modelBuilder.Entity<Trend>().HasRequired(trend => trend.Details).WithRequiredPrincipal();

            // Every Trend must reference one time context, and one context may serve many trends;
            // the level, threshold and false-echo contexts below follow the same pattern.
            modelBuilder.Entity<Trend>().HasRequired(trend => trend.TimeContextInfo)
                                        .WithMany(timeContext => timeContext.Trends);

            modelBuilder.Entity<Trend>().HasRequired(trend => trend.LevelContextInfo)
                                        .WithMany(levelContext => levelContext.Trends);

            modelBuilder.Entity<Trend>().HasRequired(trend => trend.ThresholdContextInfo)
                                        .WithMany(thresholdContext => thresholdContext.Trends);

            modelBuilder.Entity<Trend>().HasRequired(trend => trend.FalseEchoContextInfo)
                                        .WithMany(falseEchoContext => falseEchoContext.Trends);



            // Peaks, threshold points and false-echo points each belong to exactly one parent
            // through an explicit foreign key property, with no navigation back to the parent.
            modelBuilder.Entity<RecordDetails>().HasMany(details => details.Peaks)
                                                .WithRequired()
                                                .HasForeignKey(details => details.RecordDetailsId);

            modelBuilder.Entity<ThresholdContext>().HasMany(tc => tc.Points)
                                                   .WithRequired().HasForeignKey(tc => tc.ThresholdContextId);

            modelBuilder.Entity<FalseEchoContext>().HasMany(fc => fc.Points)
                                                   .WithRequired().HasForeignKey(fc => fc.FalseEchoContextId);



            // Table-per-hierarchy mapping: all detail subclasses share one table, and the
            // RecordType value from 0 to 3 tells EF which subclass to build when it reads a row.
            // Changing these numbers would make EF misread rows that are already stored.
            modelBuilder.Entity<RecordDetails>().Map<LiveLogDetails>(m => m.Requires("RecordType").HasValue(0));
            modelBuilder.Entity<RecordDetails>().Map<LongLogDetails>(m => m.Requires("RecordType").HasValue(1));
            modelBuilder.Entity<RecordDetails>().Map<ShortLogDetails>(m => m.Requires("RecordType").HasValue(2));
            modelBuilder.Entity<RecordDetails>().Map<AlertLogDetails>(m => m.Requires("RecordType").HasValue(3));

            // ThresholdContext and ThresholdContext2 share one table, told apart by
            // ThresholdContextType 0 or 1; queries on ThresholdContexts return both kinds.
            modelBuilder.Entity<ThresholdContext>().Map<ThresholdContext>(m => m.Requires("ThresholdContextType").HasValue(0));
            modelBuilder.Entity<ThresholdContext>().Map<ThresholdContext2>(m => m.Requires("ThresholdContextType").HasValue(1));
        }

        public object DatabaseLock
        {
            get { return databaseLock; }
        }

        /// <summary>
        /// Returns all of the trends.
        /// </summary>
        public List<Trend> GetTrends()
        {
            lock (databaseLock)
            {
                // ToList runs the query while the lock is held; returning the deferred query
                // instead would let it run later without the lock.
                return Trends.ToList();
            }
        }

        public void AddTrends(List<Trend> trends)
        {
            lock (databaseLock)
            {
                // Adding and saving happen under one hold of the lock, so no other locked method
                // can read or save between the two steps.
                Trends.AddRange(trends);
                SaveChanges();            
            }
        }

        /// <summary>
        /// Trends whose Details is null are skipped and stay stored. For example, passing three
        /// trends where one lacks Details removes two. When none qualify, SaveChanges is not
        /// called.
        /// </summary>
        public void RemoveTrends(List<Trend> trends)
        {
            lock (databaseLock)
            {
                //Somehow the trend.Details property can be null on some trends.
                List<Trend> trendsWithDetails = new List<Trend>();
                foreach (Trend trend in trends)
                {
                    if (null != trend.Details)
                    {
                        trendsWithDetails.Add(trend);
                    }
                }


                if (trendsWithDetails.Count > 0)
                {
                    Trends.RemoveRange(trendsWithDetails);
                    SaveChanges();
                }
            }
        }

        public List<TimeContext> GetTimeContexts()
        {
            List<TimeContext> contexts = null;
            lock (databaseLock)
            {
                // Sorted ascending by McuTimestamp, which is the order the Find methods expect.
                contexts = TimeContexts.OrderBy(tc => tc.McuTimestamp).ToList();
            }
            return contexts;
        }

        /// <summary>
        /// The sorted list is loaded under the lock, then searched after the lock is released
        /// because the search works only on this local list.
        /// </summary>
        public TimeContext GetTimeContext(long mcuTimestamp)
        {
            List<TimeContext> contexts = null;
            lock (databaseLock)
            {
                contexts = TimeContexts.OrderBy(tc => tc.McuTimestamp).ToList();
            }
            return FindTimeContext(contexts, mcuTimestamp);
        }


        /// <summary>
        /// Expects contexts sorted ascending by McuTimestamp and scans backward for the last one
        /// whose timestamp is at or before mcuTimestamp. If mcuTimestamp is earlier than the second
        /// entry, the first entry is returned, even when mcuTimestamp is earlier than every entry;
        /// an empty list gives null. Example with timestamps 10, 20, 30: mcuTimestamp 25 gives the
        /// one at 20, 35 gives 30, and 5 gives 10.
        /// </summary>
        public TimeContext FindTimeContext(List<TimeContext> contexts, long mcuTimestamp)
        {
            TimeContext timeContext = null;
            if (contexts.Count > 0)
            {
                timeContext = contexts[0];
                if (contexts.Count > 1)
                {
                    // Passing this check guarantees that the backward loop matches by index 1 at
                    // the latest, so it stops before index 0.
                    if (mcuTimestamp >= contexts[1].McuTimestamp)
                    {
                        for (int i = (contexts.Count - 1); i > 0; i--)
                        {
                            if (mcuTimestamp >= contexts[i].McuTimestamp)
                            {
                                timeContext = contexts[i];
                                break;
                            }
                        }
                    }
                }
            }
            return timeContext;
        }

        /// <summary>
        /// Use this method only when converting legacy data and there are no mcu timestamps
        /// available for binary searching through the time contexts.
        /// </summary>
        public TimeContext GetTimeContext(System.DateTime timestamp)
        {
            // Same selection rule as FindTimeContext but on wall-clock time. The list is sorted by
            // RealTimestamp while the comparison uses GetRealTimestampLocal(), and the whole
            // search stays inside the lock.
            lock (databaseLock)
            {
                TimeContext timeContext = null;
                List<TimeContext> contexts = TimeContexts.OrderBy(tc => tc.RealTimestamp).ToList();
                if (contexts.Count > 0)
                {
                    timeContext = contexts[0];
                    if (contexts.Count > 1)
                    {
                        if (timestamp >= contexts[1].GetRealTimestampLocal())
                        {
                            for (int i = (contexts.Count - 1); i > 0; i--)
                            {
                                if (timestamp >= contexts[i].GetRealTimestampLocal())
                                {
                                    timeContext = contexts[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                return timeContext;
            }
        }

        public void AddTimeContexts(List<TimeContext> contexts)
        {
            lock (databaseLock)
            {
                // Order of insertion does not matter, since every lookup sorts the contexts again.
                TimeContexts.AddRange(contexts);
                SaveChanges();
            }
        }

        /// <summary>
        /// Same load-then-search steps as GetTimeContext(long), applied to level contexts.
        /// </summary>
        public LevelContext GetLevelContext(long mcuTimestamp)
        {
            List<LevelContext> contexts = null;
            lock (databaseLock)
            {
                contexts = LevelContexts.OrderBy(tc => tc.McuTimestamp).ToList();
            }
            return FindLevelContext(contexts, mcuTimestamp);
        }

        /// <summary>
        /// Same rule as FindTimeContext: the last entry at or before mcuTimestamp, the first entry
        /// for earlier values, and null for an empty list.
        /// </summary>
        public LevelContext FindLevelContext(List<LevelContext> contexts, long mcuTimestamp)
        {
            LevelContext levelContext = null;
            if (contexts.Count > 0)
            {
                levelContext = contexts[0];
                if (contexts.Count > 1)
                {
                    if (mcuTimestamp >= contexts[1].McuTimestamp)
                    {
                        for (int i = (contexts.Count - 1); i > 0; i--)
                        {
                            if (mcuTimestamp >= contexts[i].McuTimestamp)
                            {
                                levelContext = contexts[i];
                                break;
                            }
                        }
                    }
                }
            }
            return levelContext;
        }

        public void AddLevelContexts(List<LevelContext> contexts)
        {
            lock (databaseLock)
            {
                LevelContexts.AddRange(contexts);
                SaveChanges();
            }
        }

        public ThresholdContext GetThresholdContext(long mcuTimestamp)
        {
            List<ThresholdContext> contexts = null;
            lock (databaseLock)
            {
                // Because of the discriminator mapping, this list can mix ThresholdContext and
                // ThresholdContext2 rows, and they are searched together.
                contexts = ThresholdContexts.OrderBy(tc => tc.McuTimestamp).ToList();
            }
            return FindThresholdContext(contexts, mcuTimestamp);
        }

        /// <summary>
        /// Same rule as FindTimeContext, applied to threshold contexts.
        /// </summary>
        public ThresholdContext FindThresholdContext(List<ThresholdContext> contexts, long mcuTimestamp)
        {
            ThresholdContext thresholdContext = null;
            if (contexts.Count > 0)
            {
                thresholdContext = contexts[0];
                if (contexts.Count > 1)
                {
                    if (mcuTimestamp >= contexts[1].McuTimestamp)
                    {
                        for (int i = (contexts.Count - 1); i > 0; i--)
                        {
                            if (mcuTimestamp >= contexts[i].McuTimestamp)
                            {
                                thresholdContext = contexts[i];
                                break;
                            }
                        }
                    }
                }
            }
            return thresholdContext;
        }

        public void AddThresholdContexts(List<ThresholdContext> contexts)
        {
            lock (databaseLock)
            {
                ThresholdContexts.AddRange(contexts);
                SaveChanges();
            }
        }

        public FalseEchoContext GetFalseEchoContext(long mcuTimestamp)
        {
            List<FalseEchoContext> contexts = null;
            lock (databaseLock)
            {
                // Loaded and sorted under the lock like the other context lookups; the search
                // below runs without it.
                contexts = FalseEchoContexts.OrderBy(tc => tc.McuTimestamp).ToList();
            }
            return FindFalseEchoContext(contexts, mcuTimestamp);
        }

        /// <summary>
        /// Same rule as FindTimeContext, applied to false-echo contexts.
        /// </summary>
        public FalseEchoContext FindFalseEchoContext(List<FalseEchoContext> contexts, long mcuTimestamp)
        {
            FalseEchoContext falseEchoContext = null;
            if (contexts.Count > 0)
            {
                falseEchoContext = contexts[0];
                if (contexts.Count > 1)
                {
                    if (mcuTimestamp >= contexts[1].McuTimestamp)
                    {
                        for (int i = (contexts.Count - 1); i > 0; i--)
                        {
                            if (mcuTimestamp >= contexts[i].McuTimestamp)
                            {
                                falseEchoContext = contexts[i];
                                break;
                            }
                        }
                    }
                }
            }
            return falseEchoContext;
        }

        public void AddFalseEchoContexts(List<FalseEchoContext> contexts)
        {
            lock (databaseLock)
            {
                FalseEchoContexts.AddRange(contexts);
                SaveChanges();
            }
        }

        /// <summary>
        /// Treats the header table as holding at most one row: it loads all rows and returns the
        /// first, or null when the table is empty.
        /// </summary>
        public DbHeader GetHeader()
        {
            lock (databaseLock)
            {
                DbHeader header = null;
                var headers = Headers.ToList();
                if (headers.Count > 0)
                {
                    header = headers[0];
                }
                return header;
            }
        }

        /// <summary>
        /// When a row exists, the eight listed fields are copied onto it and saved, so that row
        /// keeps its key and the passed object is not attached; any other property of header is
        /// ignored. Otherwise the passed object itself is added as the single row.
        /// </summary>
        public void SetHeader(DbHeader header)
        {
            lock (databaseLock)
            {
                DbHeader dbHeader = null;
                var headers = Headers.ToList();
                if (headers.Count > 0)
                {
                    dbHeader = headers[0];

                    dbHeader.ProtocolType = header.ProtocolType;
                    dbHeader.Manufacturer = header.Manufacturer;
                    dbHeader.DeviceType = header.DeviceType;
                    dbHeader.SerialNumber = header.SerialNumber;
                    dbHeader.ModelCode = header.ModelCode;
                    dbHeader.Tag = header.Tag;
                    dbHeader.DeviceRevision = header.DeviceRevision;
                    dbHeader.DbFormat = header.DbFormat;

                    SaveChanges();
                }
                else
                {
                    Headers.Add(header);
                    SaveChanges();
                }
            }
        }
    }
}
