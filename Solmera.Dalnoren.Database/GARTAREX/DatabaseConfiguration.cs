using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Linq;
using System.Reflection;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Entity Framework configuration of <see cref="DatabaseContext"/> (found by EF in the context's assembly):
    /// registers the SQLite provider in code, since a UIP gets no application configuration file from its host,
    /// and makes the connections of connection strings SQLite connections.
    /// </summary>
    public class DatabaseConfiguration : DbConfiguration
    {
        /// <summary>
        /// Initializes static members of the <see cref="DatabaseConfiguration"/> class: before the EF6 provider is
        /// touched, its System.Data.SQLite (1.0.115.5) is bound to the one that ships (1.0.111), which the .NET
        /// Framework does not do without a binding redirect, and a UIP's host gives it no configuration file.
        /// </summary>
        static DatabaseConfiguration()
        {
            // A static constructor runs once per AppDomain, so the handler is added only once and
            // before any instance touches the EF6 provider.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveSqlite;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfiguration"/> class.
        /// </summary>
        public DatabaseConfiguration()
        {
            // SQLiteFactory.Instance is touched first, which loads the shipped System.Data.SQLite
            // so that ResolveSqlite can find it among the loaded assemblies.
            this.SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            this.SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // Connections made by SqliteConnectionFactory are System.Data.SQLite connections, so
            // EF looks up their services under this invariant name.
            this.SetProviderServices("System.Data.SQLite", GetProviderServices());
            this.SetDefaultConnectionFactory(new SqliteConnectionFactory());
        }

        /// <summary>
        /// Gets the EF6 provider services of System.Data.SQLite.EF6. Its SQLiteProviderFactory.GetService would hand
        /// them out too, but logs through a member that System.Data.SQLite 1.0.111 lacks (the EF6 provider served here
        /// is 1.0.115.5, the core with the Linux interop is 1.0.111), so the instance is taken from its static field.
        /// </summary>
        private static DbProviderServices GetProviderServices()
        {
            // Passing true makes a missing type throw TypeLoadException instead of returning null.
            Type servicesType = typeof(SQLiteProviderFactory).Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderServices", true);
            FieldInfo instance = servicesType.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (DbProviderServices)instance.GetValue(null);
        }

        /// <summary>
        /// Gives the System.Data.SQLite that ships (loaded by the constructor before the EF6 provider asks for its
        /// version) for any version of it asked for.
        /// </summary>
        private static Assembly ResolveSqlite(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            // Returns only an already loaded assembly. For any other name, or if it is not loaded
            // yet, it returns null and leaves resolution to the runtime.
            return name == "System.Data.SQLite" ? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetName().Name == name) : null;
        }

        /// <summary>
        /// Creates a SQLite connection for a connection string.
        /// </summary>
        private class SqliteConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                // The argument is always taken as a connection string. A bare name is not looked
                // up.
                return new SQLiteConnection(nameOrConnectionString);
            }
        }
    }
}
