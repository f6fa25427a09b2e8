// Part of the System.Data.SqlClient stand-in: rewrites the T-SQL forms that this project and NHibernate's SQL Server
// dialect send into PostgreSQL. Only those forms: [name] quoting, count(*) as int, the SQL Server column types and
// drop statements of the dialect's DDL (and drop index ... on table), sys.databases looked up without regard to case, create login,
// sp_addrolemember 'db_owner', sp_MsForEachDB ... AUTO_CLOSE OFF (PostgreSQL's own behaviour), and drop database
// past the pooled connections.
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        private const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex bracketName = new Regex(@"\[([^\]]*)\]");
        private static readonly Regex countAll = new Regex(@"\bcount\(\*\)", IC);
        private static readonly Regex ifExistsDrop = new Regex(@"^\s*if\s+exists\s*\(.*\)\s*(alter\s+table\s+(?<table>\S+)\s+drop\s+constraint\s+(?<constraint>\S+)|drop\s+table\s+(?<drop>\S+))\s*;?\s*$", IC);
        private static readonly Regex ddl = new Regex(@"^\s*(create|alter)\s+table\b", IC);
        private static readonly Regex createLogin = new Regex(@"^\s*create\s+login\s+(""[^""]*""|\S+)\s+from\s+windows\s*$", IC);
        private static readonly Regex addRoleMember = new Regex(@"^\s*exec\s+sp_addrolemember\s+'db_owner'\s*,\s*'((?:[^']|'')*)'\s*$", IC);
        private static readonly Regex autoClose = new Regex(@"^\s*exec\s+sp_MsForEachDB\s+'.*AUTO_CLOSE\s+OFF\s*'\s*$", IC);
        private static readonly Regex dropIndexOn = new Regex(@"^\s*drop\s+index\s+if\s+exists\s+(\S+)\s+on\s+\S+\s*$", IC);
        private static readonly Regex dropDatabase = new Regex(@"^\s*drop\s+database\s+(""[^""]*""|\S+)\s*$", IC);
        private static readonly Regex forcedDrop = new Regex(@"^\s*drop\s+database\s+(""[^""]*""|\S+)\s+with\s+\(force\)\s*$", IC);
        private static readonly Regex sysDatabasesName = new Regex(@"(""name""|\bname)\s*=\s*(@\w+)", IC);
        private static readonly Regex[] types =
        {
            new Regex(@"\bUNIQUEIDENTIFIER\b", IC), new Regex(@"\bN?VARCHAR\(MAX\)", IC), new Regex(@"\bNVARCHAR\b", IC),
            new Regex(@"\bNTEXT\b", IC), new Regex(@"\bBIT\b", IC), new Regex(@"\bDATETIME2?\b", IC),
            new Regex(@"\bTINYINT\b", IC), new Regex(@"\bVARBINARY\(\w+\)", IC), new Regex(@"\bIMAGE\b", IC),
            new Regex(@"\bFLOAT\b", IC)
        };
        private static readonly string[] pgTypes =
        {
            "uuid", "text", "varchar", "text", "boolean", "timestamp", "smallint", "bytea", "bytea", "double precision"
        };

        /// <summary>The PostgreSQL text of a T-SQL command, run in the given database</summary>
        public static string Translate(string sql, string database)
        {
            // The real SqlClient sends command text to SQL Server unchanged, but here it is
            // rewritten first. A bracketed name is lowercased and double-quoted, so [Device]
            // becomes "device" and matches PostgreSQL's lowercase folding of unquoted names.
            string text = bracketName.Replace(sql, m => "\"" + m.Groups[1].Value.Replace("\"", "\"\"").ToLowerInvariant() + "\"");
            // PostgreSQL's count(*) returns bigint where SQL Server's returns int, so the cast
            // keeps readers that call GetInt32 working.
            text = countAll.Replace(text, "cast(count(*) as int)");

            Match ifExists = ifExistsDrop.Match(text);
            if (ifExists.Success)
            {
                return ifExists.Groups["drop"].Success
                    ? "drop table if exists " + ifExists.Groups["drop"].Value + " cascade"
                    : "alter table if exists " + ifExists.Groups["table"].Value + " drop constraint if exists " + ifExists.Groups["constraint"].Value;
            }
            if (ddl.IsMatch(text))
            {
                // The order matters. VARCHAR(MAX) is replaced before NVARCHAR, so NVARCHAR(MAX)
                // becomes text, not varchar(MAX).
                for (int i = 0; i < types.Length; i++)
                {
                    text = types[i].Replace(text, pgTypes[i]);
                }
                return text;
            }
            Match login = createLogin.Match(text);
            if (login.Success)
            {
                string role = Literal(Unquote(login.Groups[1].Value));
                return "do $$ begin if not exists (select 1 from pg_roles where rolname = " + role + ") then " +
                    "execute format('create role %I login', " + role + "); end if; end $$";
            }
            Match member = addRoleMember.Match(text);
            if (member.Success)
            {
                string role = Literal(member.Groups[1].Value.Replace("''", "'").ToLowerInvariant());
                return "do $$ begin execute format('alter database %I owner to %I', " +
                    Literal(SqlConnection.PostgreSqlDatabase(database)) + ", " + role + "); end $$";
            }
            if (autoClose.IsMatch(text))
            {
                return "select 1";
            }
            Match dropIndex = dropIndexOn.Match(text);
            if (dropIndex.Success)
            {
                return "drop index if exists " + dropIndex.Groups[1].Value;
            }
            Match drop = dropDatabase.Match(text);
            if (drop.Success)
            {
                return "drop database " + drop.Groups[1].Value + " with (force)";
            }
            if (text.IndexOf("sys.databases", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                text = sysDatabasesName.Replace(text, "lower($1) = lower($2)");
            }
            return text;
        }

        /// <summary>The name of the database the (translated) command drops, or null</summary>
        public static string DroppedDatabase(string sql)
        {
            Match drop = forcedDrop.Match(sql ?? String.Empty);
            return drop.Success ? Unquote(drop.Groups[1].Value).ToLowerInvariant() : null;
        }

        private static string Unquote(string name)
        {
            return name.StartsWith("\"") ? name.Substring(1, name.Length - 2).Replace("\"\"", "\"") : name.ToLowerInvariant();
        }

        private static string Literal(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
