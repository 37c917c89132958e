/*
 * Answers schema questions and applies schema changes through an open IDbConnection, choosing on
 * each call between a SqlClient path, an OLE DB path and a VistaDB path. The read-only checks
 * (tables, columns, indexes, primary key names, views and procedures) scan the provider's
 * GetSchema collections, or hand VistaDB connections to VistaDBSupport. The changing methods build
 * DDL text and run it through ExecuteQuery, treating a result of -2 as failure. DeleteTable builds
 * on IsTableDefined, and IsIndexDefined builds on GetIndexes. Every method except
 * DetermineDatabaseType throws ArgumentException for a connection of no recognised kind, and
 * IsViewDefined and IsStoredProcedureDefined accept only a SqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using Evtalor.Common;
using Evtalor.DataAccessShared.Enumerations;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// The class holds no state; each method works only through the connection passed in, so every
    /// call reads the live schema and nothing is cached between calls.
    /// </summary>
    public static class ConnectionExtensions
    {
        /// <summary>
        /// These are compared with OleDbConnection.Provider ordinally, ignoring case. Both Access
        /// providers map to the same DatabaseType, and SQLOLEDB maps to SQLServer even though such
        /// a connection is not a SqlConnection.
        /// </summary>
        private const string PROVIDER_ACCESS_2003 = "Microsoft.Jet.OLEDB.4.0";
        private const string PROVIDER_ACCESS_2007 = "Microsoft.ACE.OLEDB.12.0";
        private const string PROVIDER_SQL_SERVER  = "SQLOLEDB";

        /// <summary>
        /// Classifies a connection by its runtime type first and its provider string second. A
        /// SqlConnection is SQLServer, and an OleDbConnection is classified only by its Provider.
        /// VistaDB and Oracle are tested only for connections that are neither. The other methods
        /// here do not call this one; they branch on the concrete connection type themselves.
        /// </summary>
        public static DatabaseType DetermineDatabaseType( this IDbConnection connection )
        {
            var dbType = DatabaseType.Unknown;

            if ( connection as SqlConnection != null )
            {
                dbType = DatabaseType.SQLServer;
            }
            else
            {
                var adoConnection = connection as OleDbConnection;
                // An OleDbConnection whose provider matches none of the three constants stays
                // Unknown; it is not passed on to the VistaDB or Oracle checks.
                if ( adoConnection != null )
                {
                    if ( string.Equals( adoConnection.Provider, PROVIDER_ACCESS_2003, StringComparison.OrdinalIgnoreCase ) )
                    {
                        dbType = DatabaseType.Access;
                    }
                    else if ( string.Equals( adoConnection.Provider, PROVIDER_ACCESS_2007, StringComparison.OrdinalIgnoreCase ) )
                    {
                        dbType = DatabaseType.Access;
                    }
                    else if ( string.Equals( adoConnection.Provider, PROVIDER_SQL_SERVER, StringComparison.OrdinalIgnoreCase ) )
                    {
                        // Such a connection is reported as SQLServer, but the schema methods below
                        // still take their OleDbConnection branch for it, with unqualified names
                        // and the OLE DB schema collections.
                        dbType = DatabaseType.SQLServer;
                    }
                }
                else if ( connection.IsVistaDBConnection() )
                {
                    dbType = DatabaseType.VistaDB;
                }
                else if ( connection.IsOracleConnection() )
                {
                    dbType = DatabaseType.Oracle;
                }
            }

            return dbType;
        }

        /// <summary>
        /// Returns true when a schema row names the table, matched ordinally and ignoring case.
        /// SqlClient and OLE DB read the "Tables" collection, VistaDB defers to VistaDBSupport, and
        /// any other connection throws. A null schema table leaves the result false.
        /// </summary>
        public static bool IsTableDefined( this IDbConnection connection, string tableName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );

            bool retVal = false;

                var sqlConnection = connection as SqlConnection;
                if ( sqlConnection != null )
                {
                    // GetSchema needs the connection to be open, so callers must open it before
                    // using any method here that reads schema.
                    DataTable tableSchema = sqlConnection.GetSchema("Tables");
                    if (tableSchema != null)
                    {
                        // The loop stops at the first match. Only the name and type are tested,
                        // not the owning schema, so a base table of that name under any schema
                        // counts.
                        foreach( DataRow row in tableSchema.Rows )
                        {
                            // TABLE_NAME in the "Tables" collection also lists views for
                            // SqlClient, so TABLE_TYPE is checked to count base tables only.
                            string name = Convert.ToString(row["TABLE_NAME"]);
                            string type = Convert.ToString(row["TABLE_TYPE"]);
                            if (tableName.Equals(name, StringComparison.OrdinalIgnoreCase) && "BASE TABLE".Equals(type, StringComparison.OrdinalIgnoreCase))
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    var oleDbConnection = connection as OleDbConnection;
                    if (oleDbConnection != null)
                    {
                        DataTable tableSchema = oleDbConnection.GetSchema("Tables");
                        if (tableSchema != null)
                        {
                            foreach( DataRow row in tableSchema.Rows )
                            {
                                // No TABLE_TYPE test is made on this branch, so any row of the OLE
                                // DB "Tables" collection that carries the name counts, whatever
                                // its type.
                                string name = Convert.ToString(row["TABLE_NAME"]);
                                if (tableName.Equals(name, StringComparison.OrdinalIgnoreCase))
                                {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }
                    else 
                    {
                        // VistaDB is tried only after both concrete-type tests fail, so a
                        // SqlConnection or OleDbConnection is never routed here.
                        if ( connection.IsVistaDBConnection() )
                        {
                            retVal = VistaDBSupport.IsTableDefined( connection, tableName );
                        }
                        else
                        {
                            throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                        }
                    }
                }

            return retVal;
        } // IsTableDefined

        /// <summary>
        /// Drops the table only when IsTableDefined finds it. Because of that, the supported-type
        /// check inside IsTableDefined runs first and throws for an unknown connection before any
        /// statement is built.
        /// </summary>
        public static bool DeleteTable( this IDbConnection connection, string tableName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );

            bool retVal = false;

            // Dropping a table that does not exist returns true, so callers can use this as
            // "ensure absent".
            if ( IsTableDefined( connection, tableName ) )
            {
                // SQL Server statements always qualify names with the dbo schema; OLE DB and
                // VistaDB statements use the bare bracketed name.
                if ( connection as SqlConnection != null )
                {
                    string sqlQuery = "DROP TABLE [dbo].[" + tableName + "]";
                    // ExecuteQuery's result is compared only with -2. A result of -2 counts as
                    // failure and any other value counts as success; every DDL method below closes
                    // with the same test. Example: tableName Orders gives DROP TABLE
                    // [dbo].[Orders].
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 ); 
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    // OLE DB and VistaDB share one statement shape, so one string serves both,
                    // e.g. DROP TABLE [Orders].
                    string sqlQuery = "DROP TABLE [" + tableName + "]";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 ); 
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }
            }
            else
            {
                retVal = true;
            }               

            return retVal;
        } // DeleteTable

        /// <summary>
        /// Scans the "Columns" schema collection for a row whose TABLE_NAME and COLUMN_NAME both
        /// match, each ordinally and ignoring case. VistaDB defers to VistaDBSupport and other
        /// connections throw. A missing table and a missing column both give false, since the
        /// table's existence is not checked on its own.
        /// </summary>
        public static bool IsFieldDefined( this IDbConnection connection, string tableName, string fieldName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            Guard.NotNullEmptyOrWhitespace( nameof( fieldName ), fieldName );

            bool retVal = false;

                var sqlConnection = connection as SqlConnection;
                if ( sqlConnection != null )
                {
                    DataTable tableSchema = sqlConnection.GetSchema("Columns");
                    if (tableSchema != null)
                    {
                        foreach( DataRow row in tableSchema.Rows )
                        {
                            string table = Convert.ToString(row["TABLE_NAME"]);
                            string name = Convert.ToString(row["COLUMN_NAME"]);
                            // The table test comes first and the column test is nested inside it,
                            // so a column of the same name in another table does not count.
                            if (tableName.Equals(table, StringComparison.OrdinalIgnoreCase))
                            {
                                if (fieldName.Equals(name, StringComparison.OrdinalIgnoreCase))
                                {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    var oleDbConnection = connection as OleDbConnection;
                    if (oleDbConnection != null)
                    {
                        DataTable tableSchema = oleDbConnection.GetSchema("Columns");
                        if (tableSchema != null)
                        {
                            foreach( DataRow row in tableSchema.Rows )
                            {
                                string table = Convert.ToString(row["TABLE_NAME"]);
                                string name = Convert.ToString(row["COLUMN_NAME"]);
                                if (tableName.Equals(table, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (fieldName.Equals(name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        retVal = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else 
                    {
                        if ( connection.IsVistaDBConnection() )
                        {
                            retVal = VistaDBSupport.IsFieldDefined( connection, tableName, fieldName );
                        }
                        else
                        {
                            throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                        }
                    }
                }

            return retVal;
        } // IsFieldDefined

        /// <summary>
        /// Adds one column with ALTER TABLE. The type string is concatenated as SQL text, so it
        /// must already be in the target engine's syntax, e.g. int or nvarchar(50). Example on SQL
        /// Server: Orders, Qty, int, canBeNull false and defaultValue 0 give ALTER TABLE
        /// [dbo].[Orders] ADD [Qty] int NOT NULL DEFAULT 0.
        /// </summary>
        public static bool AddNewField( 
            this IDbConnection connection, 
            string tableName,
            string fieldName,
            string type,
            bool canBeNull,
            object defaultValue = null )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            Guard.NotNullEmptyOrWhitespace( nameof( fieldName ), fieldName );
            Guard.NotNullEmptyOrWhitespace( nameof( type ), type );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    // SQL Server always gets an explicit NULL or NOT NULL. The OLE DB and VistaDB
                    // branch writes only NOT NULL and leaves a nullable column to the engine's
                    // default.
                    string extra = canBeNull ? " NULL" : " NOT NULL";
                    string sqlQuery = "ALTER TABLE [dbo].[" + tableName + "] ADD [" + fieldName + "] " + type + extra;
                    // A null defaultValue adds no DEFAULT clause at all. On SQL Server a DateTime
                    // default is written with a literal T between date and time, because T is not
                    // a format specifier and is copied as is.
                    if (defaultValue != null)
                        sqlQuery += " DEFAULT " + FormatDefaultValue( defaultValue, "yyyy-MM-ddTHH:mm:ss" );
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    string extra = canBeNull ? string.Empty : " NOT NULL";
                    string sqlQuery = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + fieldName + "] " + type + extra;
                    // Here a DateTime default has a space between date and time instead of the T
                    // used on SQL Server.
                    if (defaultValue != null)
                        sqlQuery += " DEFAULT " + FormatDefaultValue( defaultValue, "yyyy-MM-dd HH:mm:ss" );
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // AddNewField

        /// <summary>
        /// A DEFAULT in ALTER TABLE takes no parameter, so the value is written as a literal: text
        /// quoted with its single quotes doubled, a date quoted in dateFormat, a boolean as 1 or 0
        /// and a number in the invariant culture, e.g. 1.5 rather than 1,5.
        /// </summary>
        private static string FormatDefaultValue( object value, string dateFormat )
        {
            // The type tests run before the general fallback because Convert.ToString would render
            // a bool as True or False and a DateTime without quotes, and neither is a usable
            // literal. Callers check for null before calling, so a null value never arrives here.
            if ( value is string text )
                return "'" + QueryUtilities.EscapeSQL( text ) + "'";
            if ( value is DateTime date )
                return "'" + date.ToString( dateFormat, CultureInfo.InvariantCulture ) + "'";
            if ( value is bool flag )
                return flag ? "1" : "0";
            // Every other type, such as int, decimal or double, falls through here unquoted: 1.5m
            // gives 1.5 and -3 gives -3.
            return Convert.ToString( value, CultureInfo.InvariantCulture );
        } // FormatDefaultValue

        /// <summary>
        /// Rewrites one column's type and nullability with ALTER TABLE ... ALTER COLUMN,
        /// concatenating newType verbatim. Unlike AddNewField it takes no default value. On SQL
        /// Server nullability is always stated, so canBeNull true emits NULL and false emits NOT
        /// NULL.
        /// </summary>
        public static bool ChangeFieldType(
            this IDbConnection connection, 
            string tableName,
            string fieldName,
            string newType,
            bool canBeNull )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            Guard.NotNullEmptyOrWhitespace( nameof( fieldName ), fieldName );
            Guard.NotNullEmptyOrWhitespace( nameof( newType ), newType );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    string extra = canBeNull ? " NULL" : " NOT NULL";
                    string sqlQuery = "ALTER TABLE [dbo].[" + tableName + "] ALTER COLUMN [" + fieldName + "] " + newType + extra;
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    // On this branch canBeNull true emits no nullability clause, so the result
                    // depends on how the engine treats ALTER COLUMN without one.
                    string extra = canBeNull ? string.Empty : " NOT NULL";
                    string sqlQuery = "ALTER TABLE [" + tableName + "] ALTER COLUMN [" + fieldName + "] " + newType + extra;
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // ChangeFieldType

        /// <summary>
        /// Returns the name of the table's primary key, or null when none is found. SQL Server
        /// queries sys.indexes joined to sys.all_objects, OLE DB scans the "Indexes" collection for
        /// the first matching row flagged PRIMARY_KEY, and VistaDB defers to VistaDBSupport. The
        /// name returned is what DeletePrimaryKey expects as keyName.
        /// </summary>
        public static string GetPrimaryKeyName( this IDbConnection connection, string tableName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );

            string retVal = null;

            if ( connection as SqlConnection != null )
            {
                string sql = "SELECT\ti.name FROM    sys.indexes AS i INNER JOIN sys.all_objects AS o ON o.object_id = i.object_id WHERE   i.is_primary_key = 1   AND   o.name LIKE @p1";
                // The query text refers to @p1, and tableName is passed alongside it to
                // ExecuteQueryScalar. The match is on o.name alone, so the object is not limited
                // to one schema.
                retVal = connection.ExecuteQueryScalar<string>( sql, tableName );
            }
            else 
            {
                var adoConnection = connection as OleDbConnection;
                if ( adoConnection != null )
                {
                    DataTable tableSchema = adoConnection.GetSchema("Indexes");
                    if (tableSchema != null)
                    {
                        foreach( DataRow row in tableSchema.Rows )
                        {
                            string table = Convert.ToString(row["TABLE_NAME"]);
                            if (tableName.Equals(table, StringComparison.OrdinalIgnoreCase))
                            {
                                // Index rows for other tables are skipped by the name test before
                                // PRIMARY_KEY is read. The loop stops at the first primary row, so
                                // a key over several columns still yields its name once.
                                bool isPrimary = Convert.ToBoolean(row["PRIMARY_KEY"]);
                                if ( isPrimary )
                                {
                                    retVal = Convert.ToString(row["INDEX_NAME"]);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if ( connection.IsVistaDBConnection() )
                    {
                        retVal = VistaDBSupport.GetPrimaryKeyName( connection, tableName );
                    }
                    else
                    {
                        throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                    }
                }
            }

            return retVal;
        } // GetPrimaryKeyName

        /// <summary>
        /// Adds a single-column primary key constraint named keyName. SQL Server declares it
        /// CLUSTERED, while OLE DB and VistaDB get a plain PRIMARY KEY. Example: Orders, PK_Orders
        /// and Id give ALTER TABLE [dbo].[Orders] ADD CONSTRAINT [PK_Orders] PRIMARY KEY CLUSTERED
        /// ([Id]).
        /// </summary>
        public static bool CreatePrimaryKey( 
            this IDbConnection connection, 
            string tableName,
            string keyName,
            string fieldName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            Guard.NotNullEmptyOrWhitespace( nameof( keyName ), keyName );
            Guard.NotNullEmptyOrWhitespace( nameof( fieldName ), fieldName );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    string sqlQuery = "ALTER TABLE [dbo].[" + tableName + "] ADD CONSTRAINT [" + keyName + "] PRIMARY KEY CLUSTERED ([" + fieldName + "])";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    string sqlQuery = "ALTER TABLE [" + tableName + "] ADD CONSTRAINT [" + keyName + "] PRIMARY KEY ([" + fieldName + "])";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // CreatePrimaryKey

        /// <summary>
        /// Drops a constraint by name with ALTER TABLE ... DROP CONSTRAINT. keyName is not checked
        /// to be a primary key, so any constraint name on the table is accepted; GetPrimaryKeyName
        /// can supply the name first.
        /// </summary>
        public static bool DeletePrimaryKey( 
            this IDbConnection connection, 
            string tableName,
            string keyName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            Guard.NotNullEmptyOrWhitespace( nameof( keyName ), keyName );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    string sqlQuery = "ALTER TABLE [dbo].[" + tableName + "] DROP CONSTRAINT [" + keyName + "]";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    string sqlQuery = "ALTER TABLE [" + tableName + "] DROP CONSTRAINT [" + keyName + "]";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // DeletePrimaryKey

        /// <summary>
        /// Collects every index name listed for the table, matched ordinally and ignoring case.
        /// SqlClient and OLE DB read the "Indexes" schema collection, VistaDB defers to
        /// VistaDBSupport and other connections throw. The list is empty when the table has no
        /// indexes but stays null when GetSchema returns null.
        /// </summary>
        public static List<string> GetIndexes( this IDbConnection connection, string tableName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );

            List<string> retVal = null;

                var sqlConnection = connection as SqlConnection;
                if ( sqlConnection != null )
                {
                    DataTable tableSchema = sqlConnection.GetSchema("Indexes");
                    if (tableSchema != null)
                    {
                        retVal = new List<string>();
                        foreach( DataRow row in tableSchema.Rows )
                        {
                            string table = Convert.ToString(row["TABLE_NAME"]);
                            if (tableName.Equals(table, StringComparison.OrdinalIgnoreCase))
                            {
                                string indexName = Convert.ToString(row["INDEX_NAME"]);
                                // A name is added for each matching schema row with no
                                // de-duplication, so the list mirrors whatever rows the provider
                                // returns.
                                retVal.Add(indexName);
                            }
                        }
                    }
                }
                else
                {
                    var oleDbConnection = connection as OleDbConnection;
                    if (oleDbConnection != null)
                    {
                        DataTable tableSchema = oleDbConnection.GetSchema("Indexes");
                        if (tableSchema != null)
                        {
                            retVal = new List<string>();
                            foreach( DataRow row in tableSchema.Rows )
                            {
                                string table = Convert.ToString(row["TABLE_NAME"]);
                                if (tableName.Equals(table, StringComparison.OrdinalIgnoreCase))
                                {
                                    string indexName = Convert.ToString(row["INDEX_NAME"]);
                                    // OLE DB lists one index row per indexed column, so the name
                                    // of an index over several columns can appear more than once
                                    // here.
                                    retVal.Add(indexName);
                                }
                            }
                        }
                    }
                    else 
                    {
                        if ( connection.IsVistaDBConnection() )
                        {
                            retVal = VistaDBSupport.GetIndexes( connection, tableName );
                        }
                        else
                        {
                            throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                        }
                    }
                }

            return retVal;
        } // GetIndexes

        /// <summary>
        /// Relies on GetIndexes and looks for a case-insensitive match on the name. Duplicates in
        /// that list do not matter, because Find stops at the first hit.
        /// </summary>
        public static bool IsIndexDefined( this IDbConnection connection, string tableName, string indexName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            // A null or blank indexName is rejected here.
            Guard.NotNullEmptyOrWhitespace( nameof( indexName ), indexName );

            return GetIndexes( connection, tableName ).Find(
                candidate => indexName.Equals( candidate, StringComparison.OrdinalIgnoreCase ) ) != null;
        } // IsIndexDefined

        /// <summary>
        /// Creates a non-unique index on one column. Example: IX_Qty on Orders(Qty) gives CREATE
        /// INDEX [IX_Qty] ON [dbo].[Orders] ([Qty]) on SQL Server, and the same text without [dbo].
        /// elsewhere.
        /// </summary>
        public static bool CreateIndex( 
            this IDbConnection connection, 
            string tableName,
            string indexName,
            string fieldName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            // A null or empty indexName is caught before the statement is built.
            Guard.NotNullEmptyOrWhitespace( nameof( indexName ), indexName );
            Guard.NotNullEmptyOrWhitespace( nameof( fieldName ), fieldName );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    string sqlQuery = "CREATE INDEX [" + indexName + "] ON [dbo].[" + tableName + "] ([" + fieldName + "])";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    string sqlQuery = "CREATE INDEX [" + indexName + "] ON [" + tableName + "] ([" + fieldName + "])";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // CreateIndex

        /// <summary>
        /// Both branches use the DROP INDEX name ON table form, so the table must be named
        /// alongside the index. No existence check is made here; IsIndexDefined can be called
        /// first.
        /// </summary>
        public static bool DeleteIndex( 
            this IDbConnection connection, 
            string tableName,
            string indexName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( tableName ), tableName );
            // A null or empty indexName is caught before the statement is built.
            Guard.NotNullEmptyOrWhitespace( nameof( indexName ), indexName );

            bool retVal = false;

                if ( connection as SqlConnection != null )
                {
                    string sqlQuery = "DROP INDEX [" + indexName + "] ON [dbo].[" + tableName + "]";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else if (connection as OleDbConnection != null || connection.IsVistaDBConnection())
                {
                    string sqlQuery = "DROP INDEX [" + indexName + "] ON [" + tableName + "]";
                    retVal = ( connection.ExecuteQuery( sqlQuery ) != -2 );
                }
                else 
                {
                    throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
                }

            return retVal;
        } // DeleteIndex

        /// <summary>
        /// Accepts only a SqlConnection. Any other connection, including an OLE DB one that
        /// DetermineDatabaseType reports as SQLServer, throws. The name is matched against
        /// TABLE_NAME in the "Views" collection, ignoring case and schema.
        /// </summary>
        public static bool IsViewDefined( this IDbConnection connection, string viewName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( viewName ), viewName );

            bool retVal = false;

            var sqlConnection = connection as SqlConnection;
            if ( sqlConnection != null )
            {
                DataTable tableSchema = sqlConnection.GetSchema("Views");
                if (tableSchema != null)
                {
                    foreach( DataRow row in tableSchema.Rows )
                    {
                        string name = Convert.ToString(row["TABLE_NAME"]);
                        if (viewName.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
            }

            return retVal;
        } // IsViewDefined

        /// <summary>
        /// Follows the same SqlConnection-only rule as IsViewDefined. The name is compared with
        /// SPECIFIC_NAME in the "Procedures" collection, ordinally, ignoring case and without
        /// regard to schema.
        /// </summary>
        public static bool IsStoredProcedureDefined( this IDbConnection connection, string procedureName )
        {
            Guard.NotNull( nameof( connection ), connection );
            Guard.NotNullEmptyOrWhitespace( nameof( procedureName ), procedureName );

            bool retVal = false;

            var sqlConnection = connection as SqlConnection;
            if ( sqlConnection != null )
            {
                DataTable tableSchema = sqlConnection.GetSchema("Procedures");
                if (tableSchema != null)
                {
                    foreach( DataRow row in tableSchema.Rows )
                    {
                        string name = Convert.ToString(row["SPECIFIC_NAME"]);
                        if (procedureName.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentException( "Unsupported connection type", nameof( connection ) );
            }

            return retVal;
        } // IsStoredProcedureDefined
    } // public static class ConnectionExtensions
} // namespace Evtalor.DataAccessShared
