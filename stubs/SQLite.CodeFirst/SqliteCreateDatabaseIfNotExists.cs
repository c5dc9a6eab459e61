// Stand-in for SQLite.CodeFirst (not the published package), written from its callers in this repository.
// Caller: DatabaseContext.OnModelCreating (new SqliteCreateDatabaseIfNotExists<DatabaseContext>(modelBuilder) handed
// to Database.SetInitializer).

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Text;

namespace SQLite.CodeFirst
{
    /// <summary>
    /// Creates the SQLite database of a context, with a table for each entity set of its model,
    /// when the database file does not exist yet (or is empty, or is an in-memory database).
    /// An existing database is left as it is.
    /// </summary>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    public class SqliteCreateDatabaseIfNotExists<TContext> : IDatabaseInitializer<TContext>
        where TContext : DbContext
    {
        private const string InMemoryDataSource = ":memory:";

        private readonly DbModelBuilder modelBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqliteCreateDatabaseIfNotExists{TContext}"/> class.
        /// </summary>
        /// <param name="modelBuilder">The model builder of the context, as given to OnModelCreating.</param>
        public SqliteCreateDatabaseIfNotExists(DbModelBuilder modelBuilder)
        {
            if (modelBuilder == null)
            {
                throw new ArgumentNullException("modelBuilder");
            }

            this.modelBuilder = modelBuilder;
        }

        /// <summary>
        /// Creates the tables of the model if the database does not exist yet.
        /// </summary>
        /// <param name="context">The context.</param>
        public void InitializeDatabase(TContext context)
        {
            if (this.DatabaseExists(context.Database.Connection))
            {
                return;
            }

            // Only columns, primary keys, foreign keys and their indexes are created here. Unlike
            // SQLite.CodeFirst, which turns the Unique, Collate, Autoincrement, SqlDefaultValue
            // and Index annotations into constraints and indexes, this stub ignores those
            // annotations.
            DbModel model = this.modelBuilder.Build(context.Database.Connection);
            foreach (string statement in CreateStatements(model.StoreModel))
            {
                context.Database.ExecuteSqlCommand(TransactionalBehavior.EnsureTransaction, statement);
            }
        }

        private bool DatabaseExists(DbConnection connection)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
            object dataSource;
            if (!builder.TryGetValue("data source", out dataSource))
            {
                builder.TryGetValue("datasource", out dataSource);
            }

            string path = dataSource as string;
            if (string.IsNullOrEmpty(path) || string.Equals(path, InMemoryDataSource, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var file = new FileInfo(path);
            return file.Exists && file.Length > 0;
        }

        /// <summary>
        /// Builds the CREATE TABLE (columns, primary key, foreign keys) and CREATE INDEX statements of the store model.
        /// </summary>
        private static IEnumerable<string> CreateStatements(EdmModel storeModel)
        {
            List<EntitySet> entitySets = storeModel.Container.EntitySets.ToList();
            List<ReferentialConstraint> constraints = storeModel.AssociationTypes
                .Where(association => association.Constraint != null)
                .Select(association => association.Constraint)
                .ToList();

            var statements = new List<string>();
            var indexes = new List<string>();
            foreach (EntitySet entitySet in entitySets)
            {
                string table = TableName(entitySet);
                EntityType entityType = entitySet.ElementType;
                List<EdmProperty> keys = entityType.KeyProperties.ToList();
                bool rowIdKey = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity;

                var lines = new List<string>();
                foreach (EdmProperty property in entityType.Properties)
                {
                    if (rowIdKey && property == keys[0])
                    {
                        // An INTEGER PRIMARY KEY column is SQLite's row id: it numbers the new rows.
                        lines.Add(string.Format("[{0}] INTEGER PRIMARY KEY", property.Name));
                    }
                    else
                    {
                        lines.Add(string.Format("[{0}] {1}{2}", property.Name, property.TypeName, property.Nullable ? string.Empty : " NOT NULL"));
                    }
                }

                if (!rowIdKey && keys.Count > 0)
                {
                    lines.Add(string.Format("PRIMARY KEY ({0})", ColumnList(keys)));
                }

                foreach (ReferentialConstraint constraint in constraints)
                {
                    if (constraint.ToRole.GetEntityType() != entityType)
                    {
                        continue;
                    }

                    EntitySet principal = entitySets.First(set => set.ElementType == constraint.FromRole.GetEntityType());
                    lines.Add(string.Format(
                        "FOREIGN KEY ({0}) REFERENCES [{1}] ({2}){3}",
                        ColumnList(constraint.ToProperties),
                        TableName(principal),
                        ColumnList(constraint.FromProperties),
                        constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : string.Empty));

                    if (!constraint.ToProperties.SequenceEqual(keys))
                    {
                        indexes.Add(string.Format(
                            "CREATE INDEX [IX_{0}_{1}] ON [{0}] ({2})",
                            table,
                            string.Join("_", constraint.ToProperties.Select(property => property.Name)),
                            ColumnList(constraint.ToProperties)));
                    }
                }

                var sql = new StringBuilder();
                sql.AppendFormat("CREATE TABLE [{0}] (", table);
                sql.Append(string.Join(", ", lines));
                sql.Append(")");
                statements.Add(sql.ToString());
            }

            statements.AddRange(indexes);
            return statements;
        }

        private static string TableName(EntitySet entitySet)
        {
            return entitySet.Table ?? entitySet.Name;
        }

        private static string ColumnList(IEnumerable<EdmProperty> properties)
        {
            return string.Join(", ", properties.Select(property => "[" + property.Name + "]"));
        }
    }
}
