// Stands in for Microsoft SQL Server, which this machine lacks: a small TDS 7.4 listener on 127.0.0.1 that
// System.Data.SqlClient logs in to (prelogin without encryption, login7 of any user), and that hands every call on
// to MariaDB through MySqlConnector, one MariaDB connection per client connection.
//   mono SqlServerStandIn.exe [port, default 1433] [MySqlConnector connection string]
// The connection string may also come from SQLSERVER_STANDIN_MYSQL; by default it is the MariaDB unix socket
// (else 127.0.0.1), user root, database zenreno; the login's Initial Catalog, if given, names the database.
// - RPC to a stored procedure: a "dbo." prefix is dropped; the call becomes CALL name(...), the parameters matched by
//   name (without '@') against the procedure's own (information_schema), NULL for those not sent. OUT/INOUT
//   parameters come back as output parameters; the return status is the session variable @ReturnValue as the
//   procedure leaves it (0 when it sets none).
// - sp_executesql and plain SQL batches run their text on MariaDB as it is; a batch naming a procedure
//   ("dbo.X 12", "EXEC X 1") calls it.
// - Transactions of SqlTransaction (TM requests) map to START TRANSACTION / COMMIT / ROLLBACK.
// - Errors come back as SQL error tokens (number = MariaDB's error number), so SqlException carries MariaDB's message.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    static class Program
    {
        internal static string MySql;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            MySql = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_MYSQL")
                ?? (File.Exists("/run/mysqld/mysqld.sock") ? "Server=/run/mysqld/mysqld.sock;Protocol=Unix" : "Server=127.0.0.1")
                + ";User ID=root;Database=zenreno";
            // Binds to the loopback address only, so clients on other machines cannot connect,
            // unlike SQL Server, which can listen on every network interface.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>A TDS data type: the TYPE_INFO of a column or parameter.</summary>
    class TType
    {
        public byte T, Prec, Scale;
        public int Len;
        public bool Plp => T == 0xF1 || Len == 0xFFFF && (T == 0xE7 || T == 0xEF || T == 0xA7 || T == 0xAF || T == 0xA5 || T == 0xAD);
        public bool Short => T == 0xE7 || T == 0xEF || T == 0xA7 || T == 0xAF || T == 0xA5 || T == 0xAD;
        public bool Chars => T == 0xE7 || T == 0xEF || T == 0xA7 || T == 0xAF || T == 0x63 || T == 0x23;
        public bool Long => T == 0x63 || T == 0x23 || T == 0x22;
        public TType(byte t, int len, byte scale = 0) { T = t; Len = len; Scale = scale; Prec = 38; }
    }

    class Session
    {
        /// <summary>
        /// Every character column, and the collation change sent at login, report this one fixed
        /// collation, whatever collation the MariaDB column or database has; SQL Server reports
        /// each column's own.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly TcpClient client;
        readonly Stream net;
        MySqlConnection db;
        readonly MemoryStream outBuf = new MemoryStream();
        readonly BinaryWriter w;
        byte packetId;
        long tranId;
        byte[] msg;
        int pos;

        public Session(TcpClient c) { client = c; net = c.GetStream(); w = new BinaryWriter(outBuf, Encoding.Unicode); }

        public void Run()
        {
            try
            {
                byte type;
                while ((type = ReadMessage()) != 0)
                {
                    pos = 0;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(); break;
                        case 0x01: SkipHeaders(); Execute(new MySqlCommand(Batch(Encoding.Unicode.GetString(msg, pos, msg.Length - pos)), db), null, null, false); break;
                        case 0x03: SkipHeaders(); Rpc(); break;
                        case 0x0E: SkipHeaders(); Transaction(); break;
                        // A cancel request is only acknowledged with an attention done token. Each
                        // command has already run to completion before the next message is read,
                        // so nothing is cancelled, whereas SQL Server stops the running batch.
                        case 0x06: Done(0xFD, 0x20, 0, 0); break;
                        default: throw new NotSupportedException("TDS packet type " + type);
                    }
                    Send();
                }
            }
            catch (Exception e) { Console.WriteLine("connection ended: " + e.Message); }
            finally { db?.Dispose(); client.Close(); }
        }

        // ---- packets ----
        byte ReadMessage()
        {
            var data = new MemoryStream();
            byte[] h = new byte[8];
            do
            {
                if (!ReadFull(h, 8)) return 0;
                byte[] body = new byte[((h[2] << 8) | h[3]) - 8];
                if (!ReadFull(body, body.Length)) return 0;
                data.Write(body, 0, body.Length);
            } while ((h[1] & 1) == 0);
            msg = data.ToArray();
            return h[0];
        }

        bool ReadFull(byte[] b, int n)
        {
            for (int got = 0, k; got < n; got += k)
                if ((k = net.Read(b, got, n - got)) <= 0) return false;
            return true;
        }

        void Send()
        {
            byte[] all = outBuf.ToArray();
            outBuf.SetLength(0);
            int at = 0;
            do
            {
                // Responses are split into packets of at most 4088 payload bytes plus the 8-byte
                // header, whatever packet size the login negotiated and the environment change
                // reports back; SQL Server uses the negotiated size.
                int n = Math.Min(4088, all.Length - at);
                byte[] p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(at + n == all.Length ? 1 : 0);
                // Every session puts the same server process id in its packet headers, whereas SQL
                // Server gives each session its own.
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[5] = 0x34; p[6] = ++packetId;
                Buffer.BlockCopy(all, at, p, 8, n);
                net.Write(p, 0, p.Length);
                at += n;
            } while (at < all.Length);
        }

        // ---- reading the client's message ----
        byte U8() => msg[pos++];
        ushort U16() { pos += 2; return BitConverter.ToUInt16(msg, pos - 2); }
        int I32() { pos += 4; return BitConverter.ToInt32(msg, pos - 4); }
        byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(msg, pos, b, 0, n); pos += n; return b; }
        string Uni(int chars) { pos += chars * 2; return Encoding.Unicode.GetString(msg, pos - chars * 2, chars * 2); }
        void SkipHeaders() { pos = BitConverter.ToInt32(msg, 0); }

        TType ReadType()
        {
            var t = new TType(U8(), 0);
            switch (t.T)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Len = U8(); break;
                case 0x6A: case 0x6C: t.Len = U8(); t.Prec = U8(); t.Scale = U8(); break;
                case 0xF1: if (U8() != 0) { Uni(U8()); Uni(U8()); Uni(U16()); } break;
                default:
                    if (t.Short) t.Len = U16();
                    else if (t.Long) t.Len = I32();
                    else throw new NotSupportedException("TDS parameter type 0x" + t.T.ToString("X2"));
                    if (t.Chars) pos += 5;
                    break;
            }
            return t;
        }

        object ReadValue(TType t)
        {
            byte[] b;
            if (t.Plp)
            {
                pos += 8;
                if (BitConverter.ToInt64(msg, pos - 8) == -1) return DBNull.Value;
                var m = new MemoryStream();
                for (int n; (n = I32()) != 0; pos += n) m.Write(msg, pos, n);
                b = m.ToArray();
            }
            else if (t.Short) { int n = U16(); if (n == 0xFFFF) return DBNull.Value; b = Bytes(n); }
            else if (t.Long) { int n = I32(); if (n == -1) return DBNull.Value; b = Bytes(n); }
            else
            {
                int n = U8();
                if (n == 0) return DBNull.Value;
                b = Bytes(n);
                switch (t.T)
                {
                    case 0x26: return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                    case 0x68: return b[0] != 0;
                    case 0x6D: return n == 4 ? BitConverter.ToSingle(b, 0) : (object)BitConverter.ToDouble(b, 0);
                    case 0x6E: return (n == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                    case 0x6F: return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddTicks(BitConverter.ToUInt32(b, 4) * 10000000L / 300);
                    case 0x24: return new Guid(b);
                    default: return new decimal(BitConverter.ToInt32(b, 1), n > 5 ? BitConverter.ToInt32(b, 5) : 0, n > 9 ? BitConverter.ToInt32(b, 9) : 0, b[0] == 0, t.Scale);
                }
            }
            if (t.T == 0xA5 || t.T == 0xAD || t.T == 0x22) return b;
            return (t.T == 0xA7 || t.T == 0xAF || t.T == 0x23 ? Ansi.GetString(b) : Encoding.Unicode.GetString(b)).TrimStart('\uFEFF');
        }

        // ---- writing tokens ----
        void BVarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        void Env(byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            w.Write(type); BVarChar(newValue); BVarChar(oldValue);
        }

        void EnvBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + newValue.Length + oldValue.Length));
            w.Write(type); w.Write((byte)newValue.Length); w.Write(newValue); w.Write((byte)oldValue.Length); w.Write(oldValue);
        }

        void Done(byte token, int status, int cmd, long rows)
        {
            w.Write(token); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(rows);
        }

        void Error(int number, string text, string proc)
        {
            w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 2 * 7 + 1 + 2 * proc.Length + 4));
            // Each error is sent with state 1 and severity 16, followed by server name "standin"
            // and line number 1, whatever MariaDB reported; SQL Server sends the real state,
            // severity and line.
            w.Write(number); w.Write((byte)1); w.Write((byte)16);
            w.Write((ushort)text.Length); w.Write(Encoding.Unicode.GetBytes(text));
            BVarChar("standin"); BVarChar(proc); w.Write(1);
        }

        void WriteType(TType t)
        {
            w.Write(t.T);
            if (t.T == 0x6A || t.T == 0x6C) { w.Write((byte)t.Len); w.Write(t.Prec); w.Write(t.Scale); }
            else if (t.T == 0xF1) w.Write((byte)0);
            else if (t.Short) w.Write((ushort)t.Len);
            else if (t.Long) w.Write(t.Len);
            else w.Write((byte)t.Len);
            if (t.Chars) w.Write(Collation);
        }

        void WriteValue(TType t, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (t.Plp || t.Short || t.Long)
            {
                byte[] b = isNull ? null : v is byte[] bytes ? bytes : t.T == 0xA5 || t.T == 0xAD || t.T == 0x22 ? Encoding.UTF8.GetBytes(Str(v))
                    : (t.T == 0xA7 || t.T == 0xAF || t.T == 0x23 ? Ansi : Encoding.Unicode).GetBytes(Str(v));
                if (t.Plp)
                {
                    w.Write(isNull ? -1L : b.Length);
                    if (isNull) return;
                    if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                    w.Write(0);
                }
                else if (t.Short) { w.Write((ushort)(isNull ? 0xFFFF : b.Length)); if (!isNull) w.Write(b); }
                else { w.Write(isNull ? -1 : b.Length); if (!isNull) w.Write(b); }
                return;
            }
            if (isNull) { w.Write((byte)0); return; }
            w.Write((byte)(t.T == 0x6A || t.T == 0x6C ? 17 : t.Len));
            switch (t.T)
            {
                case 0x26:
                    if (t.Len == 1) w.Write(Convert.ToByte(v, Inv)); else if (t.Len == 2) w.Write(Convert.ToInt16(v, Inv));
                    else if (t.Len == 4) w.Write(Convert.ToInt32(v, Inv)); else w.Write(Convert.ToInt64(v, Inv));
                    break;
                case 0x68: w.Write(v is string s ? s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, Inv)); break;
                case 0x6D: if (t.Len == 4) w.Write(Convert.ToSingle(v, Inv)); else w.Write(Convert.ToDouble(v, Inv)); break;
                case 0x6E:
                    long money = (long)decimal.Round(Convert.ToDecimal(v, Inv) * 10000m);
                    if (t.Len == 4) w.Write((int)money); else { w.Write((int)(money >> 32)); w.Write((int)money); }
                    break;
                case 0x6F:
                    DateTime d = v is DateTime dt ? dt : DateTime.Parse(Str(v), Inv);
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    if (t.Len == 4) { w.Write((ushort)days); w.Write((ushort)d.TimeOfDay.TotalMinutes); break; }
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / 10000000);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    w.Write(days); w.Write((uint)ticks);
                    break;
                case 0x24: w.Write((v is Guid g ? g : v is byte[] r ? Uuid(r) : new Guid(Str(v))).ToByteArray()); break;
                default:
                    decimal m = Math.Abs(decimal.Round(Convert.ToDecimal(v, Inv), t.Scale));
                    for (int k = 0; k < t.Scale; k++) m *= 10;
                    int[] bits = decimal.GetBits(decimal.Truncate(m));
                    w.Write((byte)(Convert.ToDecimal(v, Inv) < 0 ? 0 : 1)); w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    break;
            }
        }

        static string Str(object v) => v is byte[] b ? Encoding.UTF8.GetString(b) : Convert.ToString(v, Inv);
        static Guid Uuid(byte[] b) => new Guid(BitConverter.ToString(b).Replace("-", ""));

        // ---- login ----
        void PreLogin()
        {
            // VERSION 11.0.2100, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0, THREADID (empty), MARS = off
            byte[] r = { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                         11, 0, 0x08, 0x34, 0, 0, 2, 0, 0 };
            w.Write(r);
        }

        void Login()
        {
            int packetSize = BitConverter.ToInt32(msg, 8);
            pos = BitConverter.ToUInt16(msg, 68);
            string database = Uni(BitConverter.ToUInt16(msg, 70));
            // The login's user name and password are never read. The MariaDB connection uses the
            // credentials in the configured connection string, whereas SQL Server checks the
            // login's credentials.
            var cs = new MySqlConnectionStringBuilder(Program.MySql) { AllowUserVariables = true, ConvertZeroDateTime = true };
            if (database.Length > 0) cs.Database = database;
            try
            {
                db = new MySqlConnection(cs.ConnectionString);
                db.Open();
            }
            catch (Exception e)
            {
                Error(4060, "Cannot open database \"" + cs.Database + "\" requested by the login. " + e.Message, "");
                Done(0xFD, 2, 0, 0);
                return;
            }
            Env(1, cs.Database, "master");
            EnvBytes(7, Collation, new byte[0]);
            string prog = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4));
            w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(prog); w.Write(new byte[] { 11, 0, 0x08, 0x34 });
            Env(4, packetSize.ToString(Inv), "4096");
            Done(0xFD, 0, 0, 0);
        }

        // ---- transactions (TM request) ----
        void Transaction()
        {
            int request = U16();
            byte[] id = BitConverter.GetBytes(request == 5 ? ++tranId : tranId), none = new byte[0];
            try
            {
                // Only the request type is read, so the isolation level and transaction name that
                // a begin request carries are ignored and MariaDB's session default applies. Save
                // points and any other request type end in an error token.
                new MySqlCommand(request == 5 ? "START TRANSACTION" : request == 7 ? "COMMIT" : request == 8 ? "ROLLBACK"
                    : throw new NotSupportedException("transaction request " + request), db).ExecuteNonQuery();
                if (request == 5) EnvBytes(8, id, none); else EnvBytes((byte)(request == 7 ? 9 : 10), none, id);
                Done(0xFD, 0, 0, 0);
            }
            catch (Exception e) { Error(e is MySqlException me ? me.Number : 50000, e.Message, ""); Done(0xFD, 2, 0, 0); }
        }

        // ---- RPC: stored procedures and sp_executesql ----
        class Param { public string Name; public bool Output; public TType Type; public object Value; public string Var; }

        void Rpc()
        {
            int nameLen = U16();
            // Of the procedures a client can name by number, only sp_executesql is recognised, and
            // the option flags that follow the name are skipped. SQL Server also runs the other
            // numbered procedures, such as sp_prepare and sp_execute.
            string name = nameLen == 0xFFFF ? (U16() == 10 ? "sp_executesql" : "?") : Uni(nameLen);
            U16();
            var ps = new List<Param>();
            while (pos < msg.Length)
            {
                var p = new Param { Name = Uni(U8()), Output = (U8() & 1) != 0 };
                p.Type = ReadType();
                p.Value = ReadValue(p.Type);
                ps.Add(p);
            }
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var cmd = new MySqlCommand(Str(ps[0].Value), db);
                foreach (var p in ps.Skip(2)) cmd.Parameters.AddWithValue(p.Name, p.Value);
                // Output parameters of sp_executesql come back with the values the client sent,
                // because session variables are read back only for procedure calls; SQL Server
                // returns the values the statement assigned.
                Execute(cmd, name, ps.Skip(2).ToList(), false);
                return;
            }
            string proc = name.Replace("[", "").Replace("]", "");
            if (proc.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) proc = proc.Substring(4);
            var declared = new List<string[]>();
            try
            {
                var q = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE, DATA_TYPE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE()"
                    + " AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", db);
                q.Parameters.AddWithValue("@n", proc);
                using (var r = q.ExecuteReader())
                    while (r.Read()) declared.Add(new[] { r.GetString(0), r.GetString(1), r.GetString(2) });
                // This check applies only when the procedure declares parameters. Arguments sent
                // to a procedure with no parameters, or to one that does not exist, go on to the
                // CALL and fail there with MariaDB's own error, whereas SQL Server rejects them at
                // this point.
                var extra = ps.FirstOrDefault(p => declared.Count > 0 && !declared.Any(d => Same(d[0], p.Name)));
                if (extra != null)
                    throw new InvalidOperationException("Procedure or function '" + name + "' has too many arguments specified (" + extra.Name + ").");
            }
            catch (Exception e)
            {
                Error(e is MySqlException me ? me.Number : 8144, e.Message, name);
                Done(0xFE, 2, 0, 0);
                return;
            }
            var call = new MySqlCommand { Connection = db };
            var args = new List<string>();
            string set = "SET @ReturnValue = NULL";
            for (int k = 0; k < (declared.Count > 0 ? declared.Count : ps.Count); k++)
            {
                // A declared parameter that the client did not send gets NULL, even where SQL
                // Server would apply the parameter's default or report it as missing.
                Param p = declared.Count == 0 ? ps[k] : ps.FirstOrDefault(x => Same(declared[k][0], x.Name));
                object v = p?.Value ?? DBNull.Value;
                string arg = "@i" + k;
                // a uniqueidentifier kept as BINARY(16) in MariaDB: the bytes in the order the GUID's text shows
                call.Parameters.AddWithValue(arg, declared.Count > 0 && declared[k][2] == "binary" && v is Guid g
                    ? Enumerable.Range(0, 16).Select(i => Convert.ToByte(g.ToString("N").Substring(2 * i, 2), 16)).ToArray() : v);
                if (declared.Count > 0 && declared[k][1] != "IN")
                {
                    set += ", @_tds" + k + " = " + arg;
                    arg = "@_tds" + k;
                    if (p != null) p.Var = arg;
                }
                args.Add(arg);
            }
            var outs = ps.Where(p => p.Output && p.Var != null).ToList();
            call.CommandText = set + "; CALL " + string.Join(".", proc.Split('.').Select(s => "`" + s + "`")) + "(" + string.Join(", ", args)
                + "); SELECT @ReturnValue" + string.Concat(outs.Select(p => ", " + p.Var));
            Execute(call, name, ps, true);
        }

        // A batch that names a procedure ("dbo.X 12", "EXEC X 1, 'a'") executes it, as on SQL Server.
        static string Batch(string sql)
        {
            var m = Regex.Match(sql, @"^\s*(?:EXEC(?:UTE)?\s+(?:dbo\.)?|dbo\.)(\w+)\s*(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return m.Success ? "CALL `" + m.Groups[1].Value + "`(" + m.Groups[2].Value + ")" : sql;
        }

        static bool Same(string declared, string sent) => string.Equals(declared, sent.TrimStart('@'), StringComparison.OrdinalIgnoreCase);

        // ---- running a command on MariaDB and writing its results ----
        void Execute(MySqlCommand cmd, string proc, List<Param> ps, bool call)
        {
            long mark = outBuf.Length;
            try
            {
                List<object[]> status = null;
                int affected;
                using (cmd)
                using (var r = cmd.ExecuteReader())
                {
                    List<object[]> rows = null; TType[] types = null; string[] names = null;
                    do
                    {
                        if (r.FieldCount == 0) continue;
                        if (rows != null) WriteResult(names, types, rows, proc != null);
                        rows = new List<object[]>();
                        // Every row of a result set is read into memory, and the whole response is
                        // buffered, before anything is sent, whereas SQL Server streams rows as it
                        // produces them.
                        while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
                        names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                        types = Types(r, rows);
                    } while (r.NextResult());
                    if (call) status = rows; else if (rows != null) WriteResult(names, types, rows, proc != null);
                    affected = r.RecordsAffected;
                }
                if (proc == null) { Done(0xFD, affected >= 0 ? 0x10 : 0, 0xC3, Math.Max(affected, 0)); return; }
                if (affected >= 0) Done(0xFF, 0x11, 0xC3, affected);
                object[] st = status?.FirstOrDefault();
                w.Write((byte)0x79); w.Write(st == null || st[0] is DBNull ? 0 : Convert.ToInt32(st[0], Inv));
                var outs = ps.Where(p => p.Output && p.Var != null).ToList();
                for (int i = 0; i < ps.Count; i++)
                {
                    Param p = ps[i];
                    if (!p.Output) continue;
                    w.Write((byte)0xAC); w.Write((ushort)i); BVarChar(p.Name); w.Write((byte)1); w.Write(0); w.Write((ushort)0);
                    WriteType(p.Type);
                    WriteValue(p.Type, p.Var != null && st != null ? st[1 + outs.IndexOf(p)] : p.Value);
                }
                Done(0xFE, 0, 0, 0);
            }
            catch (Exception e)
            {
                // all or nothing: what was written of this call's results gives way to the error
                outBuf.SetLength(mark);
                Console.WriteLine((proc ?? "batch") + ": " + e.Message);
                Error(e is MySqlException me ? me.Number : 50000, e.Message, proc ?? "");
                Done(proc == null ? (byte)0xFD : (byte)0xFE, 2, 0, 0);
            }
        }

        TType[] Types(MySqlDataReader r, List<object[]> rows)
        {
            DataTable schema = r.GetSchemaTable();
            var types = new TType[r.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                DataRow c = schema.Rows[i];
                Type ft = r.GetFieldType(i);
                long size = c["ColumnSize"] is DBNull ? 0 : Convert.ToInt64(c["ColumnSize"]);
                int provider = Convert.ToInt32(c["ProviderType"]);
                bool computed = string.IsNullOrEmpty(c["BaseTableName"] as string);
                if (ft == typeof(bool) || ft == typeof(ulong) && provider == (int)MySqlDbType.Bit && size == 1) types[i] = new TType(0x68, 1);
                else if (ft == typeof(byte) || ft == typeof(sbyte) || ft == typeof(short) || ft == typeof(ushort) || ft == typeof(int)) types[i] = new TType(0x26, 4);
                else if (ft == typeof(uint) || ft == typeof(long) || ft == typeof(ulong))
                    // SQL Server gives int for counts and literals; MariaDB gives BIGINT for every computed integer.
                    types[i] = new TType(0x26, computed && rows.All(row => row[i] is DBNull || Convert.ToDecimal(row[i]) >= int.MinValue && Convert.ToDecimal(row[i]) <= int.MaxValue) ? 4 : 8);
                else if (ft == typeof(float)) types[i] = new TType(0x6D, 4);
                else if (ft == typeof(double)) types[i] = new TType(0x6D, 8);
                else if (ft == typeof(decimal)) types[i] = new TType(0x6A, 17, (byte)Math.Min(38, c["NumericScale"] is DBNull ? 0 : Convert.ToInt32(c["NumericScale"])));
                else if (ft == typeof(DateTime)) types[i] = new TType(0x6F, 8);
                else if (ft == typeof(Guid) || ft == typeof(byte[]) && provider == (int)MySqlDbType.Binary && size == 16) types[i] = new TType(0x24, 16);
                else if (ft == typeof(byte[])) types[i] = new TType(0xA5, size > 0 && size <= 8000 ? 8000 : 0xFFFF);
                else types[i] = new TType(0xE7, size > 0 && size <= 4000 ? 8000 : 0xFFFF);
            }
            return types;
        }

        void WriteResult(string[] names, TType[] types, List<object[]> rows, bool inProc)
        {
            w.Write((byte)0x81); w.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++) { w.Write(0); w.Write((ushort)1); WriteType(types[i]); BVarChar(names[i]); }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++) WriteValue(types[i], row[i]);
            }
            Done(inProc ? (byte)0xFF : (byte)0xFD, 0x11, 0xC1, rows.Count);
        }
    }
}
