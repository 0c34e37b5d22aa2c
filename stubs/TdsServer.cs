// Stand-in for Microsoft SQL Server, which can't be had on these machines.
// It speaks the part of the TDS protocol that Mono's System.Data.SqlClient uses (pre-login, login,
// SQL batches, sp_executesql) on 127.0.0.1 and hands every statement, as written, to a SQLite file.
// Usage: mono TdsServer.exe PORT SQLITE_FILE SCHEMA_FILE (the file is made from the schema when missing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

class TdsServer
{
    static string connStr;
    static readonly Encoding Gbk = Encoding.GetEncoding(936);

    static void Main(string[] args)
    {
        bool fresh = !File.Exists(args[1]);
        connStr = "Data Source=" + args[1];
        if (fresh)
            using (SqliteConnection db = new SqliteConnection(connStr))
            {
                db.Open();
                new SqliteCommand(File.ReadAllText(args[2]), db).ExecuteNonQuery();
            }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + ", data in " + args[1]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream net = client.GetStream())
        using (SqliteConnection db = new SqliteConnection(connStr))
        {
            db.Open();
            try
            {
                int type;
                byte[] msg;
                while ((msg = ReadMessage(net, out type)) != null)
                {
                    MemoryStream reply = new MemoryStream();
                    if (type == 0x12) PreLogin(reply);
                    else if (type == 0x10) Login(reply);
                    else if (type == 0x01) Run(reply, db, Encoding.Unicode.GetString(msg, Skip(msg), msg.Length - Skip(msg)), null);
                    else if (type == 0x03) Rpc(reply, db, msg);
                    else Done(reply, 0xFD, 0x20, 0, 0);
                    WriteMessage(net, reply.ToArray());
                }
            }
            catch (IOException) { }
        }
    }

    // A message is one or more packets: type, status (0x01 = last), big-endian length, spid, id, window.
    static byte[] ReadMessage(Stream net, out int type)
    {
        MemoryStream msg = new MemoryStream();
        byte[] head = new byte[8];
        type = 0;
        do
        {
            if (!ReadFull(net, head, 8)) return null;
            type = head[0];
            byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!ReadFull(net, body, body.Length)) return null;
            msg.Write(body, 0, body.Length);
        } while ((head[1] & 0x01) == 0);
        return msg.ToArray();
    }

    static bool ReadFull(Stream net, byte[] buf, int count)
    {
        for (int got = 0, n; got < count; got += n)
            if ((n = net.Read(buf, got, count - got)) <= 0) return false;
        return true;
    }

    static void WriteMessage(Stream net, byte[] data)
    {
        int pos = 0;
        do
        {
            int len = Math.Min(4088, data.Length - pos);
            bool last = pos + len == data.Length;
            net.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, 1, 0 }, 0, 8);
            net.Write(data, pos, len);
            pos += len;
        } while (pos < data.Length);
    }

    // SQL batches and RPC requests start with ALL_HEADERS, whose first DWORD is its length.
    static int Skip(byte[] msg) { return BitConverter.ToInt32(msg, 0); }

    static void PreLogin(MemoryStream r)
    {
        // VERSION (6 bytes) at offset 11, ENCRYPTION (1 byte: 0x02, not supported) at offset 17, terminator.
        r.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 }, 0, 18);
    }

    /// <summary>
    /// Any login is accepted without reading the user name or password, whereas SQL Server rejects
    /// unknown credentials.
    /// </summary>
    static void Login(MemoryStream r)
    {
        MemoryStream ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0, 0, 4 }, 0, 4);
        BVarChar(ack, "SQLite stand-in");
        ack.Write(new byte[] { 11, 0, 0, 0 }, 0, 4);
        Token(r, 0xAD, ack.ToArray());
        // SQL collation: LCID 0x0804 (code page 936), sort id 0; old value empty.
        Token(r, 0xE3, new byte[] { 7, 5, 0x04, 0x08, 0, 0, 0, 0 });
        Done(r, 0xFD, 0, 0, 0);
    }

    // sp_executesql: statement and declarations come unnamed, the rest bind by name.
    static void Rpc(MemoryStream r, SqliteConnection db, byte[] msg)
    {
        // Every RPC is run as sp_executesql without looking at the procedure it names, whereas SQL
        // Server runs the named procedure.
        int p = Skip(msg) + 6; // 0xFFFF, proc id 10, option flags
        string sql = null;
        List<SqliteParameter> args = new List<SqliteParameter>();
        for (int i = 0; p < msg.Length; i++)
        {
            string name = Encoding.Unicode.GetString(msg, p + 1, msg[p] * 2);
            p += 1 + msg[p] * 2 + 1;
            object value = ReadValue(msg, ref p);
            if (i == 0) sql = (string)value;
            else if (i > 1) args.Add(new SqliteParameter(name, value));
        }
        Run(r, db, sql, args);
    }

    static object ReadValue(byte[] msg, ref int p)
    {
        byte type = msg[p];
        if (type == 0x26)
        {
            int len = msg[p + 2];
            p += 3 + len;
            if (len == 0) return DBNull.Value;
            long v = 0;
            for (int k = len - 1; k >= 0; k--) v = v << 8 | msg[p - len + k];
            return len == 1 ? v : len == 2 ? (short)v : len == 4 ? (int)v : v;
        }
        if (type == 0xE7 || type == 0xA7)
        {
            int len = BitConverter.ToUInt16(msg, p + 8);
            p += 10;
            if (len == 0xFFFF) return DBNull.Value;
            p += len;
            return (type == 0xE7 ? Encoding.Unicode : Gbk).GetString(msg, p - len, len);
        }
        // Only integer and text parameters are read here and any other type throws, whereas SQL
        // Server accepts all of its parameter types.
        throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
    }

    static void Run(MemoryStream r, SqliteConnection db, string sql, List<SqliteParameter> args)
    {
        try
        {
            SqliteCommand cmd = new SqliteCommand(sql, db);
            if (args != null) foreach (SqliteParameter a in args) cmd.Parameters.Add(a);
            using (SqliteDataReader dr = cmd.ExecuteReader())
            {
                if (dr.FieldCount == 0)
                {
                    Done(r, 0xFD, 0x10, 0, Math.Max(dr.RecordsAffected, 0));
                    return;
                }
                MemoryStream meta = new MemoryStream();
                meta.Write(BitConverter.GetBytes((ushort)dr.FieldCount), 0, 2);
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    // user type 0, flags nullable, NVARCHAR(4000) with the login collation, then the name.
                    meta.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 0x04, 0x08, 0, 0, 0 }, 0, 14);
                    BVarChar(meta, dr.GetName(i));
                }
                r.WriteByte(0x81);
                meta.WriteTo(r);
                long rows = 0;
                for (; dr.Read(); rows++)
                {
                    r.WriteByte(0xD1);
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        if (dr.IsDBNull(i)) { r.WriteByte(0xFF); r.WriteByte(0xFF); continue; }
                        // Every value goes out as invariant-culture text, whereas SQL Server sends
                        // each value in its column's own type.
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(dr.GetValue(i), CultureInfo.InvariantCulture));
                        r.Write(BitConverter.GetBytes((ushort)text.Length), 0, 2);
                        r.Write(text, 0, text.Length);
                    }
                }
                Done(r, 0xFD, 0x10, 0xC1, rows);
            }
        }
        catch (SqliteException e)
        {
            MemoryStream err = new MemoryStream();
            // Every SQLite error is sent under one fixed number and severity with SQLite's
            // message, whereas SQL Server gives each error its own number.
            err.Write(BitConverter.GetBytes(50000), 0, 4);
            err.WriteByte(1);
            err.WriteByte(16);
            err.Write(BitConverter.GetBytes((ushort)e.Message.Length), 0, 2);
            err.Write(Encoding.Unicode.GetBytes(e.Message), 0, e.Message.Length * 2);
            BVarChar(err, "");
            BVarChar(err, "");
            err.Write(BitConverter.GetBytes(1), 0, 4);
            Token(r, 0xAA, err.ToArray());
            Done(r, 0xFD, 0x02, 0, 0);
        }
    }

    static void Token(MemoryStream r, byte token, byte[] data)
    {
        r.WriteByte(token);
        r.Write(BitConverter.GetBytes((ushort)data.Length), 0, 2);
        r.Write(data, 0, data.Length);
    }

    static void BVarChar(MemoryStream s, string text)
    {
        s.WriteByte((byte)text.Length);
        s.Write(Encoding.Unicode.GetBytes(text), 0, text.Length * 2);
    }

    static void Done(MemoryStream r, byte token, int status, int command, long count)
    {
        r.WriteByte(token);
        r.Write(BitConverter.GetBytes((ushort)status), 0, 2);
        r.Write(BitConverter.GetBytes((ushort)command), 0, 2);
        r.Write(BitConverter.GetBytes(count), 0, 8);
    }
}
